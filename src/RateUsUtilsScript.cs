using UnityEngine;
using System;

public class RateUsUtilsScript {

	/// <summary>
	/// The rate request shows when it is enabled, the player has not rated nor said yes, and enough
	/// games and days have passed since it was last shown. lastTimeShown is a DateTime binary value.
	/// </summary>
	public static bool needToShowRateBox() {
		RateUsSystem rateUs = GameData.playerData.rateUsSystem;
		if(!rateUs.enabled || GameData.playerData.userRatedApp || rateUs.userPressedYesOnRate) {
			return false;
		}
		double daysSinceShown = DateTime.Now.Subtract(DateTime.FromBinary(rateUs.lastTimeShown)).TotalDays;
		return rateUs.numOfGamesSinceLastShown >= rateUs.minGamesForShow && daysSinceShown >= rateUs.minTimeForShowDays;
	}
}
