/*
 * Fills a world-selection tile from WorldData: the lock overlay, background sprite, world name and
 * star count. showWorldUnlockedEffect redraws the tile as locked, then switches state. Update then
 * waits, plays the unlock sound and fades the overlay out. setWorldData must run first, because it
 * sets lockedSprite. showPressEffect dims the tile briefly through a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class WorldSelectionBoxScript : MonoBehaviour {
	enum ElementState {Idle, UnlockWorld};
	
	private GameData.WorldData worldData;
	private GameObject lockedSprite;
	private ElementState state;
	
	/// <summary>
	/// This counter runs from 0 to 2. The first unit is a pause and the second drives the fade. At
	/// fadeSpeed 0.8 each unit takes 1.25 seconds.
	/// </summary>
	float showEffectCounter = 0;
	bool bOpenSoundPlayed = false;
	float fadeSpeed = 0.8f;
	
	public SoundManager mSoundManagerScript;
	
	// Use this for initialization
	void Start () {
		mSoundManagerScript = Camera.main.GetComponent<SoundManager>();
	}
	
	// Update is called once per frame
	void Update () {
		if (state == ElementState.UnlockWorld) {
			if (showEffectCounter < 2.0f) {
				showEffectCounter += Time.deltaTime * fadeSpeed;
				if (showEffectCounter > 2.0f) {
					showEffectCounter = 2.0f;
				}
				
				if (showEffectCounter >= 1.0f) {
					if (bOpenSoundPlayed == false) {
						mSoundManagerScript.playSound(mSoundManagerScript.sound_openNewWorld);
						bOpenSoundPlayed = true;
					}
					// At a counter of 1.5 the eased value is 0.875, so the alpha is 0.125.
					float unlockTransitionPercent = Transitions.transitionEaseOut(showEffectCounter - 1.0f);
					Color c = lockedSprite.GetComponent<Renderer>().material.color;
					c.a = 1.0f - unlockTransitionPercent;
					lockedSprite.GetComponent<Renderer>().material.color = c;
				}
			} else {
				// Idle is restored on the frame after the counter reaches 2.
				state = ElementState.Idle;
			}
		}
	}
	
	
	public void setWorldData(GameData.WorldData aWorldData) {
		worldData = aWorldData;
		// The index order follows the child hierarchy: texts[0] is the star count and texts[1] the
		// name, so at least two Text children are required.
		Text[] texts = this.gameObject.GetComponentsInChildren<Text>();

		lockedSprite = gameObject.transform.Find("LockWorld").gameObject;
		lockedSprite.SetActive(worldData.isLocked);

		// The alpha is reset to opaque, so an earlier fade cannot leave a locked world's overlay
		// invisible.
		Color c = lockedSprite.GetComponent<Renderer>().material.color;
		c.a = 1.0f;
		lockedSprite.GetComponent<Renderer>().material.color = c;
		
		gameObject.transform.Find("WorldSelectionStar").gameObject.SetActive(true);

		string filename = GameData.worldBkImagesName[worldData.worldIndex];
		Sprite newSprite = Resources.Load<Sprite>(filename);
		GameObject illustration = gameObject.transform.Find("BackgroundPic").gameObject;
		illustration.GetComponent<SpriteRenderer>().sprite = newSprite;

		texts[1].text = GameData.getWorldName(aWorldData.worldIndex);


		int starAchieved = worldData.getNumOfStars();
		Debug.Log ("starAchieved: " + starAchieved + ", world index: " + worldData.worldIndex);
		// Shows achieved stars over the minimum, e.g. "5/12".
		texts[0].text = starAchieved.ToString() + "/" + worldData.minStars.ToString();
	}
	
	public void showWorldUnlockedEffect() {
		// The world is marked locked only for this redraw, so the overlay shows fully opaque. The
		// data then stays unlocked while Update fades the overlay out.
		worldData.isLocked = true;
		setWorldData(worldData);
		worldData.isLocked = false;
		
		showEffectCounter = 0;
		state = ElementState.UnlockWorld;
		
		// Reset so the sound plays once per unlock effect.
		bOpenSoundPlayed = false;
	}
	
	
	
	public void showPressEffect() {
		Color transparentColor = GetComponent<Renderer>().material.color;
		// Dims the tile to 0.8 alpha; the coroutine restores full alpha after 0.1 seconds.
		transparentColor.a = 0.8f;
		GetComponent<Renderer>().material.color = transparentColor;
		StartCoroutine(unshowPressEffect());
	}
	
	IEnumerator unshowPressEffect() {
		yield return new WaitForSeconds (0.1f);
		Color transparentColor = GetComponent<Renderer>().material.color;
		transparentColor.a = 1.0f;
		GetComponent<Renderer>().material.color = transparentColor;
	}
}
