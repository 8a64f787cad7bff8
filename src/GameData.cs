using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// The player's progress and the state the screens share. The progress is saved as XML in
/// Application.persistentDataPath.
/// </summary>
public class GameData {
	public const string DefaultLanguage = "English";
	private const string SaveFileName = "playerData.xml";

	public static PlayerData playerData;
	public static GameObject[,] picParts;
	public static GameBoxScript gameBoxScript;
	public static EnergySystemUtilsScript energySystemScript;
	public static string currentGameGUID;
	public static bool hintTutorialHasBeenShown;

	public static string[] worldBkImagesName = {"WorldBackgrounds/world1", "WorldBackgrounds/world2", "WorldBackgrounds/world3",
		"WorldBackgrounds/world4", "WorldBackgrounds/world5", "WorldBackgrounds/world6"};

	[Serializable]
	public class LevelData {
		public int levelIndex;
		public bool isLocked;
		public bool finished;
		public int numOfStars;
		public int numOfStarsOfLastLevel;
		public bool lastGameWon;
		public int numOfSteps;
		public int numOfSeconds;
		public int movesLimit;
		public int timeLimit;
		public int scrumbleNum;
	}

	[Serializable]
	public class WorldData {
		public int worldIndex;
		public bool isLocked;
		public int minStars;
		public LevelData[] levels = new LevelData[9];

		public int getNumOfStars() {
			int stars = 0;
			for(int i=0; i < levels.Length; i++) {
				stars += levels[i].numOfStars;
			}
			return stars;
		}
	}

	private static string savePath() {
		return Path.Combine(Application.persistentDataPath, SaveFileName);
	}

	/// <summary>
	/// Reads the saved progress, or starts fresh when nothing was saved yet.
	/// </summary>
	public static void LoadData() {
		if(File.Exists(savePath())) {
			using(FileStream file = File.OpenRead(savePath())) {
				playerData = (PlayerData)new XmlSerializer(typeof(PlayerData)).Deserialize(file);
			}
		}
		else {
			ResetData();
		}
	}

	public static void SaveData() {
		using(FileStream file = File.Create(savePath())) {
			new XmlSerializer(typeof(PlayerData)).Serialize(file, playerData);
		}
	}

	/// <summary>
	/// Fresh progress: the first world of each difficulty and the first level of every world are
	/// open, and each world needs the stars the GameWorldsData resource gives it.
	/// </summary>
	public static void ResetData() {
		playerData = new PlayerData();
		playerData.SoundEnabled = true;
		playerData.worldsData = new WorldData[4][];
		for(int d=0; d < 4; d++) {
			playerData.worldsData[d] = new WorldData[6];
			for(int w=0; w < 6; w++) {
				WorldData world = new WorldData();
				world.worldIndex = w;
				world.isLocked = w > 0;
				for(int l=0; l < 9; l++) {
					world.levels[l] = new LevelData();
					world.levels[l].levelIndex = l;
					world.levels[l].isLocked = l > 0;
				}
				playerData.worldsData[d][w] = world;
			}
		}

		TextAsset worldsXml = (TextAsset)Resources.Load("GameWorldsData", typeof(TextAsset));
		GameWorldsData worldsParams = (GameWorldsData)new XmlSerializer(typeof(GameWorldsData)).Deserialize(new StringReader(worldsXml.text));
		foreach(WorldParams worldParams in worldsParams.Worlds) {
			playerData.worldsData[worldParams.difficulty][worldParams.world].minStars = worldParams.minStars;
		}
	}

	public static string getTimeText(int seconds) {
		return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
	}

	public static string getWorldName(int worldIndex) {
		return LangScript.getString("world_name_" + (worldIndex + 1));
	}

	/// <summary>
	/// World and level are counted from 1.
	/// </summary>
	public static string getLevelPictureName(int world, int level) {
		return "LevelPictures/world" + world + "_level" + level;
	}

	public static bool HasUserFinishedThisWorld(int difficulty, int world) {
		WorldData worldData = playerData.worldsData[difficulty][world];
		return worldData.getNumOfStars() >= worldData.minStars;
	}

	public static string getInstallerName() {
		return Application.installerName;
	}

	/// <summary>
	/// Scramble moves grow with the level, the world and the difficulty; a moves or time limit is set
	/// only from level mp1/tp1 on, and only in the worlds that the offset and skip factors pick.
	/// </summary>
	public static void SetLevelParams(LevelData levelData, int difficulty, int world) {
		LevelsFormulaConfig c = playerData.levelsFormulaConfig;
		int level = levelData.levelIndex;
		levelData.scrumbleNum = (int)((c.sp1 + c.sp4 * difficulty) * (level + c.sp2) + c.sp3 * world);

		if(level >= c.mp1 && world >= c.offsetWorldMovesFactor && (world - c.offsetWorldMovesFactor) % c.skipWorldMovesFactor == 0) {
			levelData.movesLimit = (int)((int)(levelData.scrumbleNum * c.mp4 * c.mp3) + c.mp2 + c.mp5 * world);
		}
		else {
			levelData.movesLimit = 0;
		}

		if(level >= c.tp1 && world >= c.offsetWorldTimeFactor && (world - c.offsetWorldTimeFactor) % c.skipWorldTimeFactor == 0) {
			levelData.timeLimit = (int)((int)(levelData.scrumbleNum * c.tp4 * c.tp3) + c.tp2 + c.tp5 * world);
		}
		else {
			levelData.timeLimit = 0;
		}
	}
}
