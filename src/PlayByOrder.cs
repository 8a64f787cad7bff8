/*
 * Drives the flow between the difficulty, world, level and game screens and the finish and failed
 * panels. Awake loads the saved progress and the language, then picks the current world and level.
 * Start finds the screen scripts and buttons; one frame later a coroutine shows either the blocked
 * message or the difficulty screen. Every button release arrives at buttonPressed, which acts on
 * the button's name, while mScreen records what is shown so that back and the panels know what to
 * hide. At most one popup is open, held in mPopup, and billing and video callbacks act on
 * whichever popup that is.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;

/// <summary>
/// Joins the screens: difficulty, worlds, levels and the game with its finish and failed panels. It
/// answers every ButtonPopup by name and opens the popups from their prefabs, one at a time.
/// </summary>
public class PlayByOrder : MonoBehaviour {
	/// <summary>
	/// Finish and Failed are panels over the game box, so leaving them also hides the box.
	/// </summary>
	private enum GameScreen {Difficulty, Worlds, Levels, Game, Finish, Failed};

	public GameData.WorldData mCurrentWorldData;
	public GameData.LevelData mCurrentLevelData;

	private GameScreen mScreen;
	/// <summary>
	/// Starts false, so the first setOnMenus(true) is not skipped by its equality check.
	/// </summary>
	private bool mOnMenus;
	private GameObject mPopup;
	/// <summary>
	/// Written only by showBuyEnergyBox. The No and Next buttons read it to decide whether the
	/// player goes back to level selection or the game restarts.
	/// </summary>
	private bool mPopupStandsInForGameStart;

	private DifficultyLevelScreenScript mDifficultyScreen;
	private WorldSelectionScript mWorldSelection;
	private LevelSelectionScript mLevelSelection;
	private FinishGameScript mFinishGame;
	private FailedGameScript mFailedGame;
	private EnergySystemBoxScript mEnergySystemBox;
	private removeAdsPlacement mRemoveAds;
	private SoundManager mSoundManagerScript;
	private GameObject[] mButtons;
	private GameObject mBackButton;
	private GameObject mInfoButton;
	private GameObject mHintButton;
	private GameObject mNumbersButton;

	void Awake() {
		// Loading must come first, because the next lines and the screens read
		// GameData.playerData.
		GameData.LoadData();
		// The screens read their texts in Start, so the language is loaded first.
		LangScript.setLanguage(LangScript.getLanguage());
		// Set in Awake so that scripts using GameData.energySystemScript in their Start find it.
		GameData.energySystemScript = GetComponent<EnergySystemUtilsScript>();
		// The current world comes from the saved difficulty and last selected world, and the level
		// defaults to that world's first. For example, difficulty 1 and world 3 give
		// worldsData[1][3].levels[0].
		mCurrentWorldData = GameData.playerData.worldsData[GameData.playerData.currentDifficaulty][GameData.playerData.lastSelectedWorld];
		mCurrentLevelData = mCurrentWorldData.levels[0];
	}

	void Start() {
		mDifficultyScreen = FindObjectOfType<DifficultyLevelScreenScript>();
		mWorldSelection = FindObjectOfType<WorldSelectionScript>();
		mLevelSelection = FindObjectOfType<LevelSelectionScript>();
		mFinishGame = FindObjectOfType<FinishGameScript>();
		mFailedGame = FindObjectOfType<FailedGameScript>();
		mEnergySystemBox = FindObjectOfType<EnergySystemBoxScript>();
		mRemoveAds = FindObjectOfType<removeAdsPlacement>();
		mSoundManagerScript = Camera.main.GetComponent<SoundManager>();
		mBackButton = GameObject.Find("BackButton");
		mInfoButton = GameObject.Find("InfoButton");
		mHintButton = GameObject.Find("HintButton");
		mNumbersButton = GameObject.Find("NumbersButton");
		// mButtons gathers the five bar buttons so that a blocked user can have them all switched
		// off together.
		mButtons = new GameObject[] {mBackButton, mInfoButton, GameObject.Find("SoundButton"), mHintButton, mNumbersButton};
		// The hint and numbers buttons stay hidden outside a game, and the back button is hidden
		// on the first screen.
		showGameButtons(false);
		mBackButton.SetActive(false);
		StartCoroutine(showFirstScreen());
	}

	/// <summary>
	/// Waits one frame so that every other Start has run.
	/// </summary>
	IEnumerator showFirstScreen() {
		yield return null;
		// A blocked user sees only the blocked message: the bar buttons go away, and the energy
		// system is never initialised.
		if(GameData.playerData.userControl.isUserBlocked) {
			for(int i=0; i < mButtons.Length; i++) {
				mButtons[i].SetActive(false);
			}
			openPopup("UserBlockdMessageBox");
			yield break;
		}
		// Energy is initialised before its box is shown.
		GameData.energySystemScript.initialize();
		mEnergySystemBox.show();
		mSoundManagerScript.enableBKMusic(true);
		showDifficultySelection();
	}

	private void setOnMenus(bool onMenus) {
		// Skipping an unchanged state keeps the energy box and the remove-ads button from being
		// toggled again on every screen change.
		if(mOnMenus == onMenus) {
			return;
		}
		mOnMenus = onMenus;
		mEnergySystemBox.enableClicks(onMenus);
		if(mRemoveAds == null) {
			return;
		}
		// On menus, the remove-ads button shows only if BillingManager reports that ads were not
		// removed.
		if(!onMenus) {
			mRemoveAds.hide();
		}
		else if(!BillingManager.instance.hasUserRemovedAds) {
			mRemoveAds.show();
		}
	}

	private void showDifficultySelection() {
		mScreen = GameScreen.Difficulty;
		mDifficultyScreen.show();
		mBackButton.SetActive(false);
		mInfoButton.SetActive(true);
		setOnMenus(true);
	}

	private void showWorldSelection() {
		mScreen = GameScreen.Worlds;
		mWorldSelection.restart();
		mBackButton.SetActive(true);
		mInfoButton.SetActive(false);
		setOnMenus(true);
	}

	private void showLevelSelection() {
		mScreen = GameScreen.Levels;
		mLevelSelection.restart();
		mBackButton.SetActive(true);
		setOnMenus(true);
	}

	/// <summary>
	/// Leaving the menus disables energy box clicks and hides remove-ads before the board restarts.
	/// </summary>
	private void startGame() {
		mScreen = GameScreen.Game;
		setOnMenus(false);
		GameData.gameBoxScript.restart();
	}

	/// <summary>
	/// Does nothing unless a finish or failed panel is the current screen.
	/// </summary>
	private void hidePanel() {
		if(mScreen == GameScreen.Finish) {
			mFinishGame.hide();
		}
		else if(mScreen == GameScreen.Failed) {
			mFailedGame.hide();
		}
	}

	private GameObject openPopup(string prefabName) {
		// Any open popup is destroyed first, so at most one exists. Resources.Load returns the
		// prefab registered under the same name, and a ButtonPopup on it gets its pop-in.
		closePopup();
		mPopup = (GameObject)Instantiate(Resources.Load(prefabName));
		ButtonPopup popup = mPopup.GetComponent<ButtonPopup>();
		if(popup != null) {
			popup.restart();
		}
		return mPopup;
	}

	private void closePopup() {
		if(mPopup != null) {
			Destroy(mPopup);
		}
		// mPopup is cleared even when it was already null, so callers can rely on it afterwards.
		mPopup = null;
	}

	private T openPopupScript<T>() where T : Component {
		// Returns null both when no popup is open and when the open one lacks T, which is how
		// callers tell which popup is showing.
		return mPopup == null ? null : mPopup.GetComponent<T>();
	}

	public void worldSelected(GameData.WorldData worldData) {
		mCurrentWorldData = worldData;
		mWorldSelection.hide();
		showLevelSelection();
	}

	public void levelSelected(GameData.LevelData levelData) {
		mCurrentLevelData = levelData;
		GameData.gameBoxScript.currentLevelData = levelData;
		mLevelSelection.hide();
		startGame();
	}

	public void gameFinished(bool won) {
		// Progress is saved before either panel appears.
		GameData.SaveData();
		if(won) {
			mScreen = GameScreen.Finish;
			mFinishGame.restart();
		}
		else {
			mScreen = GameScreen.Failed;
			mFailedGame.restart();
		}
	}

	public void goToWorldsSelection() {
		// Unlocks the world after the current one in the current difficulty and saves, then opens
		// world selection on it. From world index 2, this unlocks worldsData[d][3].
		int nextWorld = mCurrentWorldData.worldIndex + 1;
		GameData.playerData.worldsData[GameData.playerData.currentDifficaulty][nextWorld].isLocked = false;
		GameData.SaveData();
		hidePanel();
		GameData.gameBoxScript.hide();
		mWorldSelection.restartOnWorld(nextWorld, true);
		mScreen = GameScreen.Worlds;
		setOnMenus(true);
	}

	public void goToDifficultySelection() {
		hidePanel();
		GameData.gameBoxScript.hide();
		showDifficultySelection();
	}

	public void showGameButtons(bool show) {
		// The hint button shows only in a game, and only while userControl allows it.
		mHintButton.SetActive(show && GameData.playerData.userControl.showGameHintButton);
		mNumbersButton.SetActive(show);
	}

	public void showGameHintButton() {
		mHintButton.SetActive(true);
	}

	public void GameMovesLimitReached() {
		// screenType is set on the new instance after openPopup returns it.
		openPopup("OutOfTimeMovesRequestBox").GetComponent<OutOfTimeMovesRequestBox>().screenType = OutOfTimeMovesRequestBox.ScreenType.AskForMoves;
	}

	public void GameTimeLimitReached() {
		openPopup("OutOfTimeMovesRequestBox").GetComponent<OutOfTimeMovesRequestBox>().screenType = OutOfTimeMovesRequestBox.ScreenType.AskForTime;
	}

	/// <summary>
	/// With no energy the player is asked to wait or watch a video; with some, more is offered. A
	/// popup opened while a game was being started stands in for that game.
	/// </summary>
	public void showBuyEnergyBox() {
		// True when the game screen is current but the board is not playing.
		bool standsInForGameStart = mScreen == GameScreen.Game && !GameData.gameBoxScript.isPlaying();
		// Zero energy opens the request box; any energy above zero opens the buy box with every
		// offer.
		if(GameData.playerData.energySystem.currentCount == 0) {
			openPopup("EnergyRequestBox").GetComponent<EnergyRequestBoxScript>().screenType = EnergyRequestBoxScript.ScreenType.OutOfEnergy;
		}
		else {
			openPopup("BuyMoreEnergyBox").GetComponent<BuyMoreEnergyBoxScript>().screenType = BuyMoreEnergyBoxScript.ScreenType.ShowAll;
		}
		mPopupStandsInForGameStart = standsInForGameStart;
	}

	public void showRateRequest() {
		// Stores the time with DateTime.ToBinary and restarts the game count. Both are saved
		// before the box opens.
		GameData.playerData.rateUsSystem.lastTimeShown = DateTime.Now.ToBinary();
		GameData.playerData.rateUsSystem.numOfGamesSinceLastShown = 0;
		GameData.SaveData();
		openPopup("RateRequestBox");
	}

	public void GoToRateLink() {
		Application.OpenURL(GameData.playerData.userControl.rateUsLink);
		GameData.playerData.userRatedApp = true;
		GameData.SaveData();
	}

	public void clearDataRequest() {
		// Progress is reset and saved, and the current world and level return to the first of
		// difficulty 0. The info box then closes, and the energy change event lets listeners
		// redraw before the difficulty screen returns.
		GameData.ResetData();
		GameData.SaveData();
		mCurrentWorldData = GameData.playerData.worldsData[0][0];
		mCurrentLevelData = mCurrentWorldData.levels[0];
		closeInfoBox();
		EventManagerScript.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE);
		showDifficultySelection();
	}

	/// <summary>
	/// The info box slides out and destroys itself; until then it stays the open popup.
	/// </summary>
	private void closeInfoBox() {
		openPopupScript<InfoBoxScript>().hide(true);
	}

	public void onTransactionsRestored(bool result) {
		if(mScreen == GameScreen.Difficulty) {
			mDifficultyScreen.show();
		}
	}

	/// <summary>
	/// A failed purchase marks whichever is open, the buy box or the moves and time box. A
	/// successful one is handled by its product id.
	/// </summary>
	public void billingResult(bool success, Product product) {
		string id = product.definition.id;
		EnergySystem energy = GameData.playerData.energySystem;
		if(!success) {
			BuyMoreEnergyBoxScript buyMoreEnergy = openPopupScript<BuyMoreEnergyBoxScript>();
			OutOfTimeMovesRequestBox moreMovesOrTime = openPopupScript<OutOfTimeMovesRequestBox>();
			if(buyMoreEnergy != null) {
				buyMoreEnergy.setType(BuyMoreEnergyBoxScript.ScreenType.PurchaseFailed);
			}
			else if(moreMovesOrTime != null) {
				moreMovesOrTime.setType(OutOfTimeMovesRequestBox.ScreenType.PurchaseFailed);
			}
		}
		else if(id == AppConfigurationScript.IN_APP__MEDIUM_LEVEL || id == AppConfigurationScript.IN_APP__HARD_LEVEL || id == AppConfigurationScript.IN_APP__EXTREME_LEVEL) {
			if(mScreen == GameScreen.Difficulty) {
				mDifficultyScreen.show();
			}
		}
		else if(id == AppConfigurationScript.IN_APP__REMOVE_ADS) {
			if(mRemoveAds != null) {
				mRemoveAds.hide();
			}
		}
		else if(id == AppConfigurationScript.IN_APP__EXTRA_MOVES || id == AppConfigurationScript.IN_APP__EXTRA_TIME) {
			addExtraAndResume(id == AppConfigurationScript.IN_APP__EXTRA_MOVES);
		}
		else {
			// This branch takes every id not matched above: anything other than the small or
			// medium pack id adds the huge pack.
			uint pack = id == AppConfigurationScript.IN_APP__SMALL_ENERGY_PACK ? energy.energySystemSmallPack :
				id == AppConfigurationScript.IN_APP__MEDIUM_ENERGY_PACK ? energy.energySystemMediumPack : energy.energySystemHugePack;
			GameData.energySystemScript.increaseLives(pack);
			closePopup();
		}
	}

	private void addExtraAndResume(bool moves) {
		if(moves) {
			// The extra is a share of the level's limit, truncated by the int cast. A moves limit
			// of 40 at a rate of 0.25 adds 10 moves.
			GameData.gameBoxScript.addMoves((int)(mCurrentLevelData.movesLimit * GameData.playerData.energySystem.numOfMovesForEnergyRate));
		}
		else {
			GameData.gameBoxScript.addTime((int)(mCurrentLevelData.timeLimit * GameData.playerData.energySystem.numOfTimeForEnergyRate));
		}
		closePopup();
		// The popup is closed before the game resumes.
		GameData.gameBoxScript.resumeGame();
	}

	private void playVideo() {
		// The ad result comes back through videoResult.
		AdsManagerScript.instance.showVideoAd(videoResult);
	}

	/// <summary>
	/// A watched video grants energy. The energy request box then stays open, where its Next button
	/// takes over from No; the buy box closes.
	/// </summary>
	private void videoResult(ShowResult result) {
		EnergyRequestBoxScript energyRequest = openPopupScript<EnergyRequestBoxScript>();
		BuyMoreEnergyBoxScript buyMoreEnergy = openPopupScript<BuyMoreEnergyBoxScript>();
		if(result == ShowResult.Finished) {
			if(energyRequest != null) {
				energyRequest.setType(EnergyRequestBoxScript.ScreenType.OutOfEnergy);
			}
			else {
				closePopup();
			}
			// The reward is granted after the popup has been updated or closed.
			GameData.energySystemScript.increaseLives(GameData.playerData.energySystem.energySystemVideoReward);
		}
		else if(energyRequest != null) {
			// A skipped video and any other unfinished result show different messages. With
			// neither popup open, nothing happens.
			energyRequest.setType(result == ShowResult.Skipped ? EnergyRequestBoxScript.ScreenType.SkippedAdd : EnergyRequestBoxScript.ScreenType.ErrorShowingAdd);
		}
		else if(buyMoreEnergy != null) {
			buyMoreEnergy.setType(result == ShowResult.Skipped ? BuyMoreEnergyBoxScript.ScreenType.SkippedAdd : BuyMoreEnergyBoxScript.ScreenType.AdError);
		}
	}

	private void difficultySelected(ButtonPopup box, int difficulty, string productId) {
		// A visible lock image means the difficulty is not bought, so billing starts with the
		// box's product id and the screen stays. The easy box passes an empty id.
		if(box.transform.Find("LockImage").GetComponent<SpriteRenderer>().enabled) {
			BillingManager.instance.startBilling(productId);
			return;
		}
		GameData.playerData.currentDifficaulty = difficulty;
		mDifficultyScreen.hide();
		showWorldSelection();
	}

	/// <summary>
	/// Worlds go back to difficulty, and levels go back to worlds. Any other screen, such as the
	/// game or its panels, closes the board and returns to level selection.
	/// </summary>
	private void backPressed() {
		if(mScreen == GameScreen.Worlds) {
			mWorldSelection.hide();
			showDifficultySelection();
		}
		else if(mScreen == GameScreen.Levels) {
			mLevelSelection.hide();
			showWorldSelection();
		}
		else {
			hidePanel();
			GameData.gameBoxScript.hide();
			showGameButtons(false);
			showLevelSelection();
		}
	}

	private void hintPressed() {
		GameBoxScript gameBox = GameData.gameBoxScript;
		// Does nothing unless the board is playing and no hint has been applied yet.
		if(!gameBox.isPlaying() || gameBox.userAlreadyAppliedHint()) {
			return;
		}
		// The hint costs numOfEnergyForHint, and the game pauses before the hint is applied.
		// Without enough energy, the buy box opens instead.
		if(GameData.playerData.energySystem.currentCount >= GameData.playerData.energySystem.numOfEnergyForHint) {
			GameData.energySystemScript.decreaseLives(GameData.playerData.energySystem.numOfEnergyForHint);
			gameBox.pauseGame();
			gameBox.applyHintAndResumeGame();
		}
		else {
			showBuyEnergyBox();
		}
	}

	private void numbersPressed() {
		// The setting is saved, then every piece in GameData.picParts redraws, so this needs a
		// built board.
		GameData.playerData.NumbersEnabled = !GameData.playerData.NumbersEnabled;
		GameData.SaveData();
		foreach(GameObject picPart in GameData.picParts) {
			picPart.GetComponent<GamePicPartScript>().updateCube();
		}
	}

	private void soundPressed() {
		GameData.playerData.SoundEnabled = !GameData.playerData.SoundEnabled;
		GameData.SaveData();
		mSoundManagerScript.enableBKMusic(GameData.playerData.SoundEnabled);
	}

	/// <summary>
	/// Every ButtonPopup reports its release here. While a popup is open only its own buttons act.
	/// </summary>
	public void buttonPressed(ButtonPopup button) {
		// IsChildOf is also true for the popup's own transform. While a popup is open, buttons
		// outside it are ignored.
		if(mPopup != null && !button.transform.IsChildOf(mPopup.transform)) {
			return;
		}
		GameBoxScript gameBox = GameData.gameBoxScript;
		switch(button.name) {
		case "DifficultyLevelBoxEasy":
			difficultySelected(button, 0, "");
			break;
		case "DifficultyLevelBoxMedium":
			difficultySelected(button, 1, AppConfigurationScript.IN_APP__MEDIUM_LEVEL);
			break;
		case "DifficultyLevelBoxHard":
			difficultySelected(button, 2, AppConfigurationScript.IN_APP__HARD_LEVEL);
			break;
		case "DifficultyLevelBoxExtreme":
			difficultySelected(button, 3, AppConfigurationScript.IN_APP__EXTREME_LEVEL);
			break;
		case "BackButton":
			backPressed();
			break;
		case "InfoButton":
			openPopup("InfoBox").GetComponent<InfoBoxScript>().restart();
			break;
		case "SoundButton":
			soundPressed();
			break;
		case "HintButton":
			hintPressed();
			break;
		case "NumbersButton":
			numbersPressed();
			break;
		case "TutorialYesButton":
			gameBox.yesIsPressed();
			break;
		case "FinishScreenNextButton":
			hidePanel();
			// A world has levels 0 to 8, so below index 8 the next level starts. After index 8,
			// the player returns to level selection.
			if(mCurrentLevelData.levelIndex < 8) {
				mCurrentLevelData = mCurrentWorldData.levels[mCurrentLevelData.levelIndex + 1];
				gameBox.currentLevelData = mCurrentLevelData;
				mScreen = GameScreen.Game;
				gameBox.hideToRestart();
			}
			else {
				gameBox.hide();
				showLevelSelection();
			}
			break;
		case "FinishScreenRetryButton":
		case "FailedScreenRetryButton":
			hidePanel();
			// mScreen is set to Game before the board restarts.
			mScreen = GameScreen.Game;
			gameBox.hideToRestart();
			break;
		case "FinishScreenLevelsButton":
		case "FailedScreenLevelsButton":
			hidePanel();
			gameBox.hide();
			showLevelSelection();
			break;
		// Both buttons start a video ad, and the result arrives in videoResult.
		case "YesButton":
		case "VideoButton":
			playVideo();
			break;
		case "NoButton":
			closePopup();
			// If the popup stood in for a game start, declining returns to level selection.
			if(mPopupStandsInForGameStart) {
				showLevelSelection();
			}
			break;
		case "NextButton":
			closePopup();
			if(mPopupStandsInForGameStart) {
				gameBox.restart();
			}
			break;
		case "SmallPackButton":
			BillingManager.instance.startBilling(AppConfigurationScript.IN_APP__SMALL_ENERGY_PACK);
			break;
		case "MediumPackButton":
			BillingManager.instance.startBilling(AppConfigurationScript.IN_APP__MEDIUM_ENERGY_PACK);
			break;
		case "HugePackButton":
			BillingManager.instance.startBilling(AppConfigurationScript.IN_APP__HUGE_ENERGY_PACK);
			break;
		case "EnergyBuyButton":
			// One energy buys the extra, and the open popup's screen type picks moves or time.
			GameData.energySystemScript.decreaseLives(1);
			addExtraAndResume(openPopupScript<OutOfTimeMovesRequestBox>().getScreenType() == OutOfTimeMovesRequestBox.ScreenType.AskForMoves);
			break;
		case "PurchaseButton":
			// The open popup's screen type picks the product, and billingResult applies it once
			// the purchase succeeds.
			BillingManager.instance.startBilling(openPopupScript<OutOfTimeMovesRequestBox>().getScreenType() == OutOfTimeMovesRequestBox.ScreenType.AskForMoves ?
				AppConfigurationScript.IN_APP__EXTRA_MOVES : AppConfigurationScript.IN_APP__EXTRA_TIME);
			break;
		case "ResetGameDataButton":
			openPopupScript<InfoBoxScript>().clearData();
			break;
		case "RateUsButton":
			openPopupScript<InfoBoxScript>().rateUs();
			break;
		case "RestorePurchaseButton":
			openPopupScript<InfoBoxScript>().restorePurchase();
			break;
		case "RateYesButton":
			// The flag is set before GoToRateLink, which saves it.
			GameData.playerData.rateUsSystem.userPressedYesOnRate = true;
			GoToRateLink();
			break;
		case "CloseButton":
			closePressed();
			break;
		}
	}

	private void closePressed() {
		// The info box closes by its own slide-out and stays mPopup until then.
		if(openPopupScript<InfoBoxScript>() != null) {
			closeInfoBox();
			return;
		}
		// Both checks read the popup before closePopup destroys it. Closing the moves or time box
		// fails the game; closing the rate request restarts it.
		bool outOfMoves = openPopupScript<OutOfTimeMovesRequestBox>() != null;
		bool rateRequest = mPopup.name.StartsWith("RateRequestBox");
		closePopup();
		if(outOfMoves) {
			GameData.gameBoxScript.gameFailed();
		}
		else if(rateRequest) {
			GameData.gameBoxScript.restart();
		}
	}
}
