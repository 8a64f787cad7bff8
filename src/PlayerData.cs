/*
 * Serializable player state and tunable settings, grouped into nested objects whose field
 * initializers give defaults when a PlayerData is constructed. Constructing a PlayerData also
 * constructs a UserControl, whose constructor picks the rating link from the installer name.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData {

	/// <summary>
	/// Jagged array of per-world data, so its rows may differ in length.
	/// </summary>
	public GameData.WorldData[][] worldsData;

	public bool SoundEnabled;
	/// <summary>
	/// Controls whether tiles show their index number in GamePicPartScript.updateCube.
	/// </summary>
	public bool NumbersEnabled;
    public int lastSelectedWorld;
	
	public bool showAds;
	public bool userRatedApp;
	public bool isUserRegisteredToParse;

    /// <summary>
    /// Index into AppConfigurationScript.numbersFontSize, which GamePicPartScript reads for the
    /// label's font size.
    /// </summary>
    public int currentDifficaulty;

	public int protocolVer;

	public bool firstTimeParamsSentToServer;

	public int stolenAppAdsRatio = 3;

	public LevelsFormulaConfig levelsFormulaConfig = new LevelsFormulaConfig();

	public EnergySystem energySystem = new EnergySystem();

	public RateUsSystem rateUsSystem = new RateUsSystem();
	public UserControl userControl = new UserControl();

}



[System.Serializable]
public class RateUsSystem {
	public bool enabled;
	public uint minTimeForShowDays = 1;
	public uint minGamesForShow = 15;

	public long lastTimeShown;
	public int numOfGamesSinceLastShown;

	public bool userPressedYesOnRate;

	public override string ToString(){

		string outString =  "RateUsSystem enabaled: " + enabled;
		
		return outString;
	}

}
	[System.Serializable]
	public class UserControl {


		public UserControl(){
			// Runs on every construction, including the one from PlayerData's field initializer.
			// One exact installer name selects a store-specific link, and any other value selects
			// the web store page.
			string installerName = GameData.getInstallerName ();
			
			if (installerName.Equals ("com.amazon.venezia")) { //Amazon Market
				rateUsLink = "amzn://apps/android?p=com.example.tilegame";
						} else {
				rateUsLink = "https://play.google.com/store/apps/details?id=com.example.tilegame";
			}
		}

		public bool isUserBlocked;
		public string blockedMessage = string.Empty;
		public bool showRateButton = true;
		public string rateUsLink = string.Empty;
		/// <summary>
		/// Progress per second for a coded tile move in GamePicPartScript; 18 makes a move last
		/// about 56 ms.
		/// </summary>
		public float scrumbleSpeed = 18;
		public bool showGameHintButton = true;

		public bool showHintQuestionAgain = true;

		public bool showNumberQuestionAgain = true;

		public string avid = "YOUR_ANDROID_APP_ID";
		public string ivid = "YOUR_IOS_APP_ID";

		public bool enableCB = true;

		public uint cbMinGameInterval = 2;
		public int cbGamesCounter;

		//tutorial
		public bool movesTutorialHasBeenShown;
		public bool timerTutorialHasBeenShown;

	}

[System.Serializable]
public class EnergySystem {

	public long lastGrantTime;

	public bool energySystemEnabled = true;
	public uint energySystemMaxCount = 16;
	public uint energySystemFillRateMin = 5;
	public uint energySystemVideoReward = 7;
	/// <summary>
	/// Starts equal to energySystemMaxCount, so a new player begins at the maximum.
	/// </summary>
	public uint currentCount = 16;
		
	public float numOfMovesForEnergyRate = 0.25f;

	public float numOfTimeForEnergyRate = 0.25f;

	public uint numOfEnergyForHint = 3;
	
	public float hintHelpThreshold = 0.6f;


	public uint energySystemSmallPack = 50;
	public uint energySystemMediumPack = 120;
	public uint energySystemHugePack = 300;

	public override string ToString(){

		string outString =  "energySystemEnabled: " + energySystemEnabled;

		return outString;
	}

}

[System.Serializable]
public class LevelsFormulaConfig {
	
	public float  sp1 = 2.1f;
	public float  sp2 = 3;
	public float  sp3 = 2;
	public float  sp4 = 0.3f;
	
	public uint mp1;
	public uint mp2 = 3;
	public uint mp3 = 5;
	public float mp4 = 1;
	public uint mp5;
	
	public uint tp1;
	public uint tp2;
	public uint tp3 = 5;
	public float tp4 = 1;
	public uint tp5;

	/// <summary>
	/// Factors default to 1 and offsets to 0 when nothing else sets them.
	/// </summary>
	public uint skipWorldMovesFactor = 1;
	public uint skipWorldTimeFactor = 1;
	public uint offsetWorldMovesFactor;
	public uint offsetWorldTimeFactor;

}
