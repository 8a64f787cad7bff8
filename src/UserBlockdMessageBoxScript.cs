/*
 * Shows the player's blocked message in the popup's first Text component found.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class UserBlockdMessageBoxScript : ButtonPopup {
	private Text mBlockText;

	// Use this for initialization
	void Start () {
		mBlockText = this.gameObject.GetComponentInChildren<Text>();
		mBlockText.text = GameData.playerData.userControl.blockedMessage;
	}

}
