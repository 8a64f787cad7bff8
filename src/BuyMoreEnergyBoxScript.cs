/*
 * Popup that reports the result of an attempt to get more energy. Start finds its two named child
 * texts, the button layer, its canvas and the shared black overlay, writes the video reward line,
 * then applies whatever screenType was set beforehand. setType later swaps the message, with the
 * buttons layer shown only for ShowAll. Each message change also schedules a canvas off-and-on
 * toggle one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyMoreEnergyBoxScript : ButtonPopup {    
	public enum ScreenType {ShowAll, SkippedAdd, PurchaseFailed, AdError};
	public ScreenType screenType;

	private SpriteRenderer mBlackOverlaySpriteRenderer;
	private Text mFailText;
	private Text mWhatAVideoDetailsText;
	private GameObject mButtonsGameObject;
	private PlayByOrder mManager;
	private Canvas mCanvas;

	// Use this for initialization
	void Start () {		
		mManager = FindObjectOfType<PlayByOrder>();
		mCanvas = GetComponentInChildren<Canvas>();
		mBlackOverlaySpriteRenderer = GameObject.Find("BlackOverlayGameObject").GetComponentInChildren<SpriteRenderer>();

		Text[] blockText = gameObject.GetComponentsInChildren<Text>();
		for(int i=0; i < blockText.Length; i++) {
			if(blockText[i].name == "FailText") {
				mFailText = blockText[i];
			}
			else if(blockText[i].name == "WhatAVideoDetailsText") {
				mWhatAVideoDetailsText = blockText[i];
			}
		}

		mButtonsGameObject = GameObject.Find("ButtonsLayer");

		// With a reward of 5 this reads "(+5 " followed by the localized energy word and ")".
		mWhatAVideoDetailsText.text = 
			"(+" + GameData.playerData.energySystem.energySystemVideoReward + " " + LangScript.getString("energy_request__energy2") + ")";

		updateText();
	}	
 
	private void updateText() {		
		// Until Start has found the texts this block is skipped, so a type stored by an early
		// setType is applied when Start calls updateText.
		if(mFailText!=null) {
			if(screenType.Equals(ScreenType.SkippedAdd)) {
				mButtonsGameObject.SetActive(false);
				mFailText.text = "You skipped the ad :-(";
			}
			else if(screenType.Equals(ScreenType.PurchaseFailed)) {
				mButtonsGameObject.SetActive(false);
				mFailText.text = "Purchase failed :-(";
			}
			else if(screenType.Equals(ScreenType.ShowAll)) {
				mButtonsGameObject.SetActive(true);
				mFailText.text = "";
			}
			else if(screenType.Equals(ScreenType.AdError)) {
				mButtonsGameObject.SetActive(false);
				mFailText.text = "Ad show failed";
			}
		}

		Invoke("WalkAroundForCanvasText", 1f);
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
	/// Called by name through Invoke in updateText, so renaming it breaks the delayed call without
	/// any compile error.
	/// </summary>
	private void WalkAroundForCanvasText () {
		mCanvas.enabled = false;
		mCanvas.enabled = true;
	}
}
