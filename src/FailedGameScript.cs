/*
 * Runs the level-failed panel, which waits offscreen to the right and slides in when restart is
 * called and out when hide is called. Update moves a 0..1 counter by speed each frame and places
 * the panel through an ease-out-back curve. restart writes the 1-based level number and a reason
 * chosen from the level's move or time limit, plays the lose sound and starts the slide in. The
 * button colliders stay off while the panel moves, and Update turns them back on when a slide
 * ends. Start caches the manager, texts and buttons by child name, and restart calls it when it
 * has not run yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailedGameScript : MonoBehaviour
{

	private enum ElementState
	{
		Idle,
		Enter,
		Exit
	};

	private ElementState state = ElementState.Idle;
	/// <summary>
	/// Progress of the current slide, from 0 to 1; hide and restart reset it to 0.
	/// </summary>
	private float stateCounter = 0.0f;
	
	private PlayByOrder manager;
	public SoundManager mSoundManagerScript;
	private float screenWidth;
	public float speed = 1.4f;
	
	private ButtonPopup mRetryButtonScript;
	private ButtonPopup mLevelsButtonScript;

	private Text mHeaderText;
	private Text mMessageText;
	


	/// <summary>
	/// Held here because Start copies these in whenever it runs, also after restart has set them.
	/// </summary>
	private string mHeaderPendingText;
	private string mFailReasonPendingText;
	
	// Use this for initialization
	void Start () 
	{
		manager = FindObjectOfType<PlayByOrder>();
        mSoundManagerScript = Camera.main.GetComponent<SoundManager>();

        // Offscreen distances are multiples of this value.
        screenWidth = SetResolution.width / 100.0f;

		Text[] texts = gameObject.GetComponentsInChildren<Text>();
		for (int i = 0; i < texts.Length; ++i)
		{
			if (texts[i].name.Equals("HeaderText"))
			{
				mHeaderText = texts[i];
				mHeaderText.text = mHeaderPendingText;
			}
			else if (texts[i].name.Equals("MessageText"))
			{
				mMessageText = texts[i];
				mMessageText.text = mFailReasonPendingText;
			}
		}
		
		ButtonPopup[] buttonPopup = gameObject.GetComponentsInChildren<ButtonPopup>();
		for (int i = 0; i < buttonPopup.Length; ++i)
		{
			if (buttonPopup[i].name.Equals("FailedScreenRetryButton"))
			{
				mRetryButtonScript = buttonPopup[i];
			}
			else if (buttonPopup[i].name.Equals("FailedScreenLevelsButton"))
			{
				mLevelsButtonScript = buttonPopup[i];
			}

		}
		
		
		// Parks the panel 1.5 screenWidths to the right until restart slides it in.
		float xPos = screenWidth * 1.5f;
		transform.localPosition = new Vector2(xPos, transform.localPosition.y);
	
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
			// At the default speed of 1.4, a slide takes about 1 / 1.4 ≈ 0.71 seconds.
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
				// Exit feeds the curve 1 - counter, so the panel retraces the enter path
				// backwards.
				eased = Transitions.transitionEaseOutBack(1 - stateCounter);
			}

			// An eased value of 1 puts the panel at x 0, and 0 puts it 1.5 screenWidths out. For
			// example, with eased 0.5 and screenWidth 8, x = 0.5 * 8 * 1.5 = 6.
			float xPos = (1.0f - eased) * screenWidth * 1.5f;
			
			transform.localPosition = new Vector2(xPos, transform.localPosition.y);
			
			
			// The clamp above makes this exact test true on the last frame. The colliders come
			// back on after an exit as well as after an enter.
			if (stateCounter == 1.0f)
			{
				state = ElementState.Idle;
				mRetryButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = true;
				mLevelsButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = true;
			}
	
		}
		
	}

	public void hide()
	{
		// Stops button taps from registering while the panel slides out.
		mRetryButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
		mLevelsButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
	
		this.stateCounter = 0.0f;
		this.state = ElementState.Exit;
	}
	
	public void restart()
	{
		// Start finds the manager, texts and buttons; restart may be called before it has run.
		if (manager == null)
		{
			Start();
		}

		// levelIndex counts from 0, so index 0 shows "Level   1".
		mHeaderPendingText = "Level   " + (manager.mCurrentLevelData.levelIndex + 1).ToString();

		// The move limit is checked before the time limit. If neither limit was reached, the
		// reason text from the previous call stays.
		if (manager.mCurrentLevelData.movesLimit > 0 &&
		    manager.mCurrentLevelData.numOfSteps == manager.mCurrentLevelData.movesLimit)
		{
			mFailReasonPendingText = LangScript.getString("failed_game__ran_out_of_moves");
		}
		else if (manager.mCurrentLevelData.timeLimit > 0 &&
		         manager.mCurrentLevelData.numOfSeconds == manager.mCurrentLevelData.timeLimit)
		{
			mFailReasonPendingText = LangScript.getString("failed_game__ran_out_of_time");
		}
		
		// These are null only when the panel has no such Text.
		if (mHeaderText != null)
		{
			mHeaderText.text = mHeaderPendingText;
			mMessageText.text = mFailReasonPendingText;
		}

		// Both colliders stay off until the slide in finishes in Update.
		mRetryButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
		mLevelsButtonScript.GetComponentInChildren<CircleCollider2D>().enabled = false;
		
		this.stateCounter = 0.0f;
		this.state = ElementState.Enter;
		
		mSoundManagerScript.playSound(mSoundManagerScript.sound_levelLose);
	}
}
