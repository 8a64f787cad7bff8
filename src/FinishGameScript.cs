/*
 * Runs the level-complete panel through the states Idle, Enter, ShowStars and Exit. restart fills
 * in the header, step count and time, resets the three stars, turns off the button colliders and
 * starts the slide in. When the slide ends, Update switches to ShowStars and calls
 * showStarFinished. Each call to showStarFinished reveals the next star. The fourth call ends the
 * reveal and either sends the player to another selection screen or turns the buttons on. The
 * slide uses the same counter-and-curve scheme as the failed panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishGameScript : MonoBehaviour
{
	
	private enum ElementState
	{
		Idle,
		Enter,
		ShowStars,
		Exit
	};
	private ElementState state = ElementState.Idle;
	private float stateCounter = 0.0f;
	
	private PlayByOrder manager;
	public SoundManager mSoundManagerScript;
	private float screenWidth;
	public float speed = 1.4f;

	private int starToShow;
	private GameStarScript[] mStarsScript;
	private ButtonPopup mNextButtonScript;
	private ButtonPopup mRetryButtonScript;
	private ButtonPopup mLevelsButtonScript;

	private GameObject stepsTextGameObject;
	private GameObject timeTextGameObject;
	// Use this for initialization
	void Start () 
	{
		manager = FindObjectOfType<PlayByOrder>();
		mSoundManagerScript = Camera.main.GetComponent<SoundManager>();

		screenWidth = SetResolution.width/100.0f;
	
		// GameObject.Find searches the whole scene by name and only finds active objects, so these
		// objects must be active when Start runs.
		mStarsScript = new GameStarScript[3];
		mStarsScript[0] = GameObject.Find("GameStar1").GetComponent<GameStarScript>();
		mStarsScript[1] = GameObject.Find("GameStar2").GetComponent<GameStarScript>();
		mStarsScript[2] = GameObject.Find("GameStar3").GetComponent<GameStarScript>();
		mNextButtonScript = GameObject.Find("FinishScreenNextButton").GetComponent<ButtonPopup>();
		mRetryButtonScript = GameObject.Find("FinishScreenRetryButton").GetComponent<ButtonPopup>();
		mLevelsButtonScript = GameObject.Find("FinishScreenLevelsButton").GetComponent<ButtonPopup>();
			
		
		// Parks the panel 1.5 screenWidths to the right until restart slides it in.
		float xPos = screenWidth * 1.5f;
		transform.localPosition = new Vector2(xPos, transform.localPosition.y);

	    stepsTextGameObject = GameObject.Find("Steps");
		timeTextGameObject = GameObject.Find("Timer");
	    
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		if (state == ElementState.Idle)
		{
			return;
		}
		
		if ((state == ElementState.Enter) || (state == ElementState.Exit))
		{
			stateCounter = stateCounter + Time.deltaTime * speed;
			if (stateCounter > 1.0f)
			{
				stateCounter = 1.0f;
			}
			
			float eased;
			if (state == ElementState.Enter)
			{
				eased = Transitions.transitionEaseOutBack(stateCounter);
			}
			else
			{
				eased = Transitions.transitionEaseOutBack(1 - stateCounter);
			}

			float xPos = (1.0f - eased) * screenWidth * 1.5f;
			
			transform.localPosition = new Vector2(xPos, transform.localPosition.y);
			
			
			// An Exit slide just stops. An Enter slide starts the star reveal, and starToShow
			// begins at -1 so the first call raises it to star 0.
			if (stateCounter == 1.0f)
			{
				if (state == ElementState.Exit)
				{
					state = ElementState.Idle;
				}
				else
				{
					starToShow = -1;
					state = ElementState.ShowStars;
					showStarFinished();
				}
				
			}
	
		}
		
	}
	
	/// <summary>
	/// Unlike restart and the reveal, hide also turns off the Next button's collider.
	/// </summary>
	public void hide()
	{
		mNextButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
		mRetryButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
		mLevelsButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
		
		this.stateCounter = 0.0f;
		this.state = ElementState.Exit;
	}
	
	/// <summary>
	/// Uses manager, the stars and the buttons without null checks, so Start must have run before
	/// this is called.
	/// </summary>
	public void restart()
	{
		GameObject textObject = GameObject.Find("FinishGameHeader");
		Text header = textObject.GetComponentInChildren<Text>();
		
		header.text = LangScript.getString("general__level") + "  " + (manager.mCurrentLevelData.levelIndex + 1).ToString();
	
		
		mStarsScript[0].reset();
		mStarsScript[1].reset();
		mStarsScript[2].reset();
		
		mNextButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
		mRetryButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
		mLevelsButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;

		// For levelIndex 8 the Next renderer is left as it is; for every other level it is made
		// visible.
		if (manager.mCurrentLevelData.levelIndex == 8)
		{
		}
		else
		{
			mNextButtonScript.GetComponent<Renderer>().enabled = true;
		}

		
		string timeText = GameData.getTimeText(manager.mCurrentLevelData.numOfSeconds);
		
		int steps = manager.mCurrentLevelData.numOfSteps;
		Text textGUI = stepsTextGameObject.GetComponentInChildren<Text>();
		// Caps the count at 999 and pads it to two digits: 5 becomes "05" and 1200 becomes "999".
		if (steps > 999)
		{
			steps = 999;
		}
		if (steps < 10)
		{
			textGUI.text = "0" + steps.ToString();
		}
		else
		{
			textGUI.text = steps.ToString();
		}
		
		
		textGUI = timeTextGameObject.GetComponentInChildren<Text>();		
		textGUI.text = timeText;
		
		
		// With no stars earned, Next is drawn at half opacity, and its collider also stays off
		// when the reveal ends.
		if (manager.mCurrentLevelData.numOfStarsOfLastLevel > 0)
		{
			mNextButtonScript.setTransparency(1.0f);
		}
		else
		{
			mNextButtonScript.setTransparency(0.5f);
		}
		
		this.stateCounter = 0.0f;
		this.state = ElementState.Enter;
	}
	
	public void showStarFinished()
	{
		starToShow++;
		if (starToShow < 3)
		{
			// Star i is lit when i is less than the stars earned; with 2 stars, stars 0 and 1
			// light and star 2 does not.
			bool show = starToShow < manager.mCurrentLevelData.numOfStarsOfLastLevel;

			// Each star gets a reference to this panel before it is shown.
			mStarsScript[starToShow].finishGameScript = this;
			mStarsScript[starToShow].ShowStar(show);
			
			if (starToShow == 0)
			{
				if (show)
				{
					mSoundManagerScript.playSound(mSoundManagerScript.sound_acheivement_1);
				}
			}
			else if (starToShow == 1)
			{
				if (show)
				{
					mSoundManagerScript.playSound(mSoundManagerScript.sound_acheivement_2);
				}
			}
			else if (starToShow == 2)
			{
				if (show)
				{
					mSoundManagerScript.playSound(mSoundManagerScript.sound_acheivement_3);
				}
			}
			
			// An unlit star plays the click sound instead of an achievement sound.
			if (! show)
			{
				mSoundManagerScript.playSound(mSoundManagerScript.sound_buttonClickSound);
			}
		}
		else
		{
			// Reached on the fourth call, after all three stars are handled.
			state = ElementState.Idle;

			bool staysOnThisScreen = true;
			
			// If the world is finished, a locked next world sends the player to world selection.
			// If there is no next world, the player goes to difficulty selection. For example,
			// worldIndex 5 gives 6, which is not less than 6, so the player goes to difficulty
			// selection.
			if (GameData.HasUserFinishedThisWorld(GameData.playerData.currentDifficaulty,
			                                      manager.mCurrentWorldData.worldIndex))
			{
				if ((manager.mCurrentWorldData.worldIndex + 1) < 6)
				{
					if (GameData.playerData.worldsData[GameData.playerData.currentDifficaulty][manager.mCurrentWorldData.worldIndex + 1].isLocked)
					{
						manager.goToWorldsSelection();
						staysOnThisScreen = false;
					}
				}
				else
				{
					manager.goToDifficultySelection();
					staysOnThisScreen = false;
				}
				
			}

			if (staysOnThisScreen)
			{
				// Retry and Levels always become usable here; Next only does when at least one
				// star was earned.
				if (manager.mCurrentLevelData.numOfStarsOfLastLevel > 0)
				{
					mNextButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = true;
				}
				mRetryButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = true;
				mLevelsButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = true;
			}
		}
	}
}
