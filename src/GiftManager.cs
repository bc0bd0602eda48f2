/*
 * Lazy singleton choosing when a reward button shows and which gift a win page offers.
 */
using System;

public class GiftManager
{
	private static GiftManager instance = null;

	public static GiftManager Instance { 
		get {
			if (instance == null) {
				instance = new GiftManager ();
			}
			return instance;
		} 
	}

	public bool IsShowRewardButton(int level) {
		if (UserStrategy.IsRetentionTestMode () && level <= 10) {
			return false;
		}
		int divide = level % 10;
		// Level 14 ends in 4 and shows the button; 15 does not.
		return divide == 2 || divide == 4 || divide == 7 || divide == 9;
	}

	public GiftType GetWinpageGiftType(int displayLevel) {
		if (displayLevel >= 12) {
			// The integer Range excludes 100, so 0 to 29 (30%) gives SpinReward and the rest Coin.
			int randomNum = UnityEngine.Random.Range (0, 100);
			if (randomNum < 30) {
				return GiftType.SpinReward;
			} else if (randomNum < 100) {
				return GiftType.Coin;
			}
		}
		return GiftType.Coin;
	}
}
