/*
 * Energy counter panel that slides in from above the screen and shows current over maximum energy
 * with a countdown to the next grant. Awake fixes the two slide heights and parks the panel at the
 * top. Start finds the texts and the green plus by name and subscribes TriggerFunction to the
 * energy change event until OnDestroy. Update runs a short scale pop and the Enter/Exit slide
 * independently of each other. TriggerFunction starts the pop when energy rises. Clicks open the
 * buy-energy box through PlayByOrder only while enableClicks allows them.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class EnergySystemBoxScript : MonoBehaviour {
	private enum ModuleState {Hidden, Shown, Enter, Exit};
	private PlayByOrder manager;
	private UnityAction eventsListener;
	private Text mEnergyText;
	private Text mPlus1Text;
	private Text mTimerText;
	/// <summary>
	/// Grows at popEffectSpeed per second; the scale rises until popEffectMaxGrow and falls back
	/// until twice that, so with 2 and 0.1 the whole pop lasts 0.1 s.
	/// </summary>
	private float popEffectCounter;
	private bool isPopEffectOn;
	private float popEffectSpeed = 2f;
	private float popEffectMaxGrow = 0.1f;

	private ModuleState state;	
	private float speed = 2.0f;
	private float progress;
	private float maxHeightPosition;
	private float minHeightPosition;	
	private bool bClicksEnabled = true;
	/// <summary>
	/// Last energy count seen, compared in TriggerFunction to detect a rise.
	/// </summary>
	private uint currentEnergyCount;
	private SpriteRenderer mGreenPlusSpriteRenderer;
	private SoundManager mSoundManagerScript;

	void Awake() {
		manager = FindObjectOfType<PlayByOrder>();
		eventsListener = new UnityAction(() => TriggerFunction());
		
		state = ModuleState.Hidden;

		// With height 1920 and a box 1 tall, max is 10.6 (parked) and min 8.6 (shown).
		maxHeightPosition = (SetResolution.height/200f) + GetComponent<Renderer>().bounds.size.y;
		minHeightPosition = (SetResolution.height/200f) - GetComponent<Renderer>().bounds.size.y;
		transform.position = new Vector3(transform.position.x, maxHeightPosition, 0);

		mSoundManagerScript = Camera.main.GetComponent<SoundManager>();
	}

	void Start () {		
  		Text[] blockText = gameObject.GetComponentsInChildren<Text>();
		for(int i=0; i < blockText.Length; i++) {
			if(blockText[i].name.Equals("EnergyText")) {
				mEnergyText = blockText[i];
			}
			else  if(blockText[i].name.Equals("Time2Text")) {
				mTimerText = blockText[i];
			}
			else  if(blockText[i].name.Equals("Time1Text")) {
				mPlus1Text = blockText[i];
			}
		}
		// When the label still reads "99/99" it is filled through a silent call, so no sound or
		// pop plays.
		if(mEnergyText.text.Equals("99/99")) {
			TriggerFunction(true); //update text in early stages
		}

		SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();			
		for(int i=0; i < renderers.Length; i++) {
			if(renderers[i].name.Equals("green_plus")) {
				mGreenPlusSpriteRenderer = renderers[i];
			}
		}

		// Listens from Start until OnDestroy.
		EventManagerScript.StartListening (EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE, eventsListener);

        // Subscribing happens before this check, so a deactivated box stays registered until it is
        // destroyed.
        if (!GameData.playerData.energySystem.energySystemEnabled) {
			gameObject.SetActive(false); 
		}	

		currentEnergyCount = GameData.playerData.energySystem.currentCount;
	}

	void OnDestroy() {
		EventManagerScript.StopListening (EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE, eventsListener);
	}

	void Update() {
		if(isPopEffectOn) {
			// The pop runs only while the box is fully shown; in any other state the scale snaps
			// back to 1 and the pop is cancelled.
			if(state==ModuleState.Shown) {
				popEffectCounter += Time.deltaTime * popEffectSpeed;				
                                float transFactor;
				if(popEffectCounter < popEffectMaxGrow) {
					transFactor = Transitions.transitionEaseOutBack(popEffectCounter)+1;
					transform.localScale = new Vector3(transFactor, transFactor, 1);
					Debug.Log("--- counter: " + popEffectCounter + ", transition: " + transFactor);
				}
				else if(popEffectCounter < popEffectMaxGrow*2) {
					// Mirrors the growth: feeding 2 * popEffectMaxGrow minus the counter runs the
					// curve back down toward scale 1.
					transFactor = Transitions.transitionEaseOutBack(2*popEffectMaxGrow-popEffectCounter)+1;
					transform.localScale = new Vector3(transFactor, transFactor, 1);
					Debug.Log("--- counter: " + popEffectCounter + ", transition: " + transFactor);
				}				
				else {
					transform.localScale = new Vector3(1, 1, 1);
					isPopEffectOn = false;
				}
			}
			else {
				transform.localScale = new Vector3(1, 1, 1);
				isPopEffectOn = false;
			}
		}		
		
		if(state==ModuleState.Enter || state==ModuleState.Exit) {
			if(progress < 1) {
				// At speed 2 a slide takes 0.5 s; the clamp lands the last frame exactly on the
				// end position.
				progress += Time.deltaTime * speed;
				if(progress > 1) {
					progress = 1;
				}

       	float transFactor;
				if(state==ModuleState.Exit)
					transFactor = Transitions.transitionEaseOutBack(1-progress);
				else
					transFactor = Transitions.transitionEaseOutBack(progress);

				// A curve value of 0 gives maxHeightPosition and 1 gives minHeightPosition. Exit
				// feeds 1 - progress, so the same formula runs back up.
				transform.position = new Vector3(transform.position.x, minHeightPosition+(1-transFactor)*(maxHeightPosition-minHeightPosition), 0);
			}
			else {
				if(state==ModuleState.Exit) {
					changeState(ModuleState.Hidden);
				}
				else if(state==ModuleState.Enter) {
					changeState(ModuleState.Shown);
				}
			}
		}		
	}

	void changeState(ModuleState newState) {
		if(state != newState) {
	 		state = newState;
		}	
	}	

	public void show() {		
		if(GameData.playerData.energySystem.energySystemEnabled == true)
		{

			// Starts only from Hidden or Exit, so a call during Enter or Shown keeps the current
			// slide.
			if(state == ModuleState.Hidden || state == ModuleState.Exit) {
				progress = 0.0f;			
				changeState(ModuleState.Enter);
			}
		}
	}

	public void hide() {		
		// Leaves only from Shown or Enter, so repeated calls do not restart the exit.
		if(state == ModuleState.Shown || state == ModuleState.Enter) {
			progress = 0.0f;		
			changeState(ModuleState.Exit);		
		}
	}	

	void TriggerFunction(bool bSilent = false)
	{
		if ( GameData.playerData.energySystem.energySystemEnabled == true )
		{
			string energyText = "" + GameData.playerData.energySystem.currentCount + "/" + 
				GameData.playerData.energySystem.energySystemMaxCount;
			string timerText;
			string plus1Text;
			// At or above the maximum the timer shows the full-energy text and the +1 label is
			// blanked; otherwise it counts down the seconds from getNumOfSecondsToNextGrant.
			if(GameData.playerData.energySystem.currentCount >= GameData.playerData.energySystem.energySystemMaxCount) {
				timerText = LangScript.getString("energy_system_box__full_eneregy");
				plus1Text = "";
			}
			else {
				timerText = LangScript.getString("energy_system_box__in") + GameData.getTimeText((int)EnergySystemUtilsScript.getNumOfSecondsToNextGrant());
				plus1Text = LangScript.getString("energy_system_box__plus_1");
			}

			if(mEnergyText != null) { //the Energy text is not connected automaticaly to the prefab
				mEnergyText.text = energyText;
				mTimerText.text = timerText;
				mPlus1Text.text = plus1Text;
			}

			if(currentEnergyCount != GameData.playerData.energySystem.currentCount) {
				// A rise plays the sound and starts the pop only when the box is not Hidden and
				// the call is not silent; a drop just records the new count.
				if(currentEnergyCount < GameData.playerData.energySystem.currentCount && state != ModuleState.Hidden && !bSilent) {
					mSoundManagerScript.playSound(mSoundManagerScript.sound_openGotEnergy);					
					popEffectCounter = 0;
					isPopEffectOn = true;
				}
				currentEnergyCount = GameData.playerData.energySystem.currentCount;
			}
		}
		else
		{
			// Receiving the event while the energy system is disabled deactivates the box.
			gameObject.SetActive(false);
		}
	}

	public void enableClicks(bool bEnable) {
		// The green plus and clicks are enabled only while an ad is ready; otherwise an enable
		// request becomes a disable.
		if(bEnable && !AdsManagerScript.instance.isAddReady()) {
			Debug.Log("Not showing the green + because the ad is not ready");
			bEnable = false;
		}
		
		bClicksEnabled = bEnable;	
		mGreenPlusSpriteRenderer.gameObject.SetActive(bEnable);
	}

	/// <summary>
	/// Unity calls this when a mouse press on this object's collider is released.
	/// </summary>
	private void OnMouseUp() {
		if(bClicksEnabled) {			
			manager.showBuyEnergyBox();
		}
	}
}
