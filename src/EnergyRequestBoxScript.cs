/*
 * Popup that asks the player about energy, in one of four modes held in screenType. Start finds
 * the sound manager, the shared black overlay, its child Text array and the No, Next and Yes
 * buttons by name. updateText then fills the two text lines and picks the visible buttons for the
 * mode. While enabled, the popup listens for the energy-system change event, so waiting times and
 * counts refresh whenever the energy loop fires it; setType and restart also redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class EnergyRequestBoxScript : ButtonPopup {
	public enum ScreenType {AddEvergy, OutOfEnergy, SkippedAdd, ErrorShowingAdd};
	public ScreenType screenType = ScreenType.OutOfEnergy;	
	public Sprite yesUpSprite;
	public Sprite yesDownSprite;
	public Sprite movieUpSprite;
	public Sprite movieDownSprite;
	
	private UnityAction eventsListener;
	/// <summary>
	/// Relies on child order: index 0 is the title line and index 1 the detail line.
	/// </summary>
	private Text[] mBlockText;
	private ButtonPopup noButton;
	private ButtonPopup nextButton;
	private ButtonPopup yesButton;
	private SpriteRenderer mBlackOverlaySpriteRenderer;
	private SoundManager mSoundManagerScript;
	private PlayByOrder mManager;

	// Use this for initialization
	void Start () {
		mSoundManagerScript = Camera.main.GetComponent<SoundManager>();
		mManager = FindObjectOfType<PlayByOrder>();
		mBlackOverlaySpriteRenderer = GameObject.Find("BlackOverlayGameObject").GetComponentInChildren<SpriteRenderer>();		
		mBlockText = gameObject.GetComponentsInChildren<Text>();
		
		// Only children named NoButton, NextButton and YesButton are kept; other ButtonPopup
		// children are ignored.
		ButtonPopup[] buttons = gameObject.GetComponentsInChildren<ButtonPopup>();		
		for(int i=0; i < buttons.Length; i++) {
			if(buttons[i].name == "NoButton") {
				noButton = buttons[i];
			}
			else if(buttons[i].name == "NextButton") {
				nextButton = buttons[i];
			}
			else if(buttons[i].name == "YesButton") {
				yesButton = buttons[i];
			}
		}
		updateText();
	}

	/// <summary>
	/// Redraws after the base restart, so counts or timers that changed while the popup was hidden
	/// are current when it reappears.
	/// </summary>
	void restart() {
		mSoundManagerScript.playSound(mSoundManagerScript.sound_swosh);
		base.restart();
		updateText();
	}
 
	void updateText() {		
		// Does nothing until Start has filled mBlockText, so a setType before Start only stores
		// the type.
		if(mBlockText!=null) {
			// Whole minutes, truncated: 150 seconds gives 2, and anything under 60 gives 0.
			uint numOfSecondsToNextGrant = (uint)(EnergySystemUtilsScript.getNumOfSecondsToNextGrant()/60); //minutes
			if(screenType.Equals(ScreenType.AddEvergy)) {
				mBlockText[0].text = LangScript.getString("energy_request__add_energy");
				mBlockText[1].text = LangScript.getString("energy_request__watch_to_get") + GameData.playerData.energySystem.energySystemVideoReward;
				nextButton.gameObject.SetActive(false);
				noButton.gameObject.SetActive(true);			
				// Every mode puts the movie sprites on the Yes button, setting both press states
				// and the sprite shown now so the change is visible at once.
				yesButton.buttonUp = movieUpSprite;
				yesButton.buttonDown = movieDownSprite;
				yesButton.GetComponent<SpriteRenderer>().sprite = movieUpSprite;
				hideBlackOverlay();
			}
			else if(screenType.Equals(ScreenType.OutOfEnergy)) {
				mBlockText[0].text = LangScript.getString("energy_request__out_of_energy");
				yesButton.buttonUp = movieUpSprite;
				yesButton.buttonDown = movieDownSprite;
				yesButton.GetComponent<SpriteRenderer>().sprite = movieUpSprite;
				// If energy came back while the popup was open, Next replaces No; otherwise the
				// player is told how long to wait.
				if(GameData.playerData.energySystem.currentCount > 0) {
					mBlockText[1].text = LangScript.getString("energy_request__now_you_have_enought");
					nextButton.gameObject.SetActive(true);
					noButton.gameObject.SetActive(false);
				}
				else {
					nextButton.gameObject.SetActive(false);
					noButton.gameObject.SetActive(true);
					// When under a minute remains the truncated value is 0, and the shorter wait
					// text is used instead of a minute count.
					if(numOfSecondsToNextGrant > 0) {
						mBlockText[1].text = LangScript.getString("energy_request__wait") + " " + numOfSecondsToNextGrant + " " + LangScript.getString("energy_request__minutes_to_watch")
							+ GameData.playerData.energySystem.energySystemVideoReward + " " + LangScript.getString("energy_request__energy");
					}
					else {					
						mBlockText[1].text = LangScript.getString("energy_request__wait_for_few_sec") + " " + GameData.playerData.energySystem.energySystemVideoReward;
					}
				}				
				hideBlackOverlay();
			}
			else if(screenType.Equals(ScreenType.SkippedAdd)) {
				mBlockText[0].text = LangScript.getString("energy_request__video_skipped");
				mBlockText[1].text = LangScript.getString("energy_request__watch_to_get") + GameData.playerData.energySystem.energySystemVideoReward;
				nextButton.gameObject.SetActive(false);
				noButton.gameObject.SetActive(true);	
				yesButton.buttonUp = movieUpSprite;
				yesButton.buttonDown = movieDownSprite;
				yesButton.GetComponent<SpriteRenderer>().sprite = movieUpSprite;
				hideBlackOverlay();
			}
			else if(screenType.Equals(ScreenType.ErrorShowingAdd)) {
				mBlockText[0].text = LangScript.getString("energy_request__video_error");
				mBlockText[1].text = LangScript.getString("energy_request__try_again") + GameData.playerData.energySystem.energySystemVideoReward;
				nextButton.gameObject.SetActive(false);
				noButton.gameObject.SetActive(true);
				yesButton.buttonUp = movieUpSprite;
				yesButton.buttonDown = movieDownSprite;
				yesButton.GetComponent<SpriteRenderer>().sprite = movieUpSprite;
				hideBlackOverlay();
			}
		}
	}

	private void hideBlackOverlay() {
		Color c = mBlackOverlaySpriteRenderer.material.color;
		c.a = 0;
		mBlackOverlaySpriteRenderer.material.color = c;
	}

	private void showBlackOverlay() {
		Color c = mBlackOverlaySpriteRenderer.material.color;
		c.a = 1;
		mBlackOverlaySpriteRenderer.material.color = c;
	}

	public void setType(ScreenType type) {
		screenType = type;
		updateText();
	}

	public ScreenType getScreenType() {
		return screenType;
	}

	/// <summary>
	/// Subscribes on every enable and removes the same delegate instance on disable, so events
	/// redraw the popup only while it is active.
	/// </summary>
	void OnEnable()
	{
		eventsListener = new UnityAction(TriggerFunction);
		EventManagerScript.StartListening (EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE, eventsListener);
	}    

	void OnDisable()
	{
		EventManagerScript.StopListening (EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE, eventsListener);
		eventsListener = null;
	}		

	void TriggerFunction()
	{
		updateText();
	}	
}
