/*
 * Clue whose animator is set to status 1 when a linked clue calls StartOtherClueAnim.
 */
using UnityEngine;

public class FencesClue : BaseClue {
	public override void StartOtherClueAnim()
	{
		if (_animator)
		{
			_animator.SetInteger("ClueStatus", 1);
		}
	}
}
