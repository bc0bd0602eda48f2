/*
 * Clue that another clue's click starts animating, by setting ClueStatus to 1.
 */
using UnityEngine;

public class FreakClue: BaseClue
{
	public override void StartOtherClueAnim()
	{
		if (_animator)
		{
			_animator.SetInteger("ClueStatus", 1);
		}
	}
}
