/*
 * Clue driven by its linked clue: StartOtherClueAnim sets ClueStatus to 1 if an Animator exists.
 */
using UnityEngine;

public class TreeTargetClue : BaseClue
{
	public override void StartOtherClueAnim()
	{
		if (_animator)
		{
			_animator.SetInteger("ClueStatus", 1);
		}
	}
}
