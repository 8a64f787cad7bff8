using UnityEngine;
using System.Collections;

/// <summary>
/// A sprite button that pops in with restart, shows buttonDown while pressed and buttonUp again on
/// release, and then reports itself to PlayByOrder, which acts on its name.
/// </summary>
public class ButtonPopup : MonoBehaviour {
	public Sprite buttonUp;
	public Sprite buttonDown;
	public SoundManager mSoundManagerScript;
	public float popSpeed = 3f;

	private PlayByOrder mManager;

	public void Start () {
		mSoundManagerScript = Camera.main.GetComponent<SoundManager>();
	}

	/// <summary>
	/// The pop-in runs as a coroutine, as some buttons have an Update of their own.
	/// </summary>
	public void restart() {
		StartCoroutine(popIn());
	}

	IEnumerator popIn() {
		float count = 0;
		transform.localScale = Vector3.zero;
		while(count < 1) {
			yield return null;
			count += Time.deltaTime * popSpeed;
			if(count > 1) {
				count = 1;
			}
			float size = Transitions.transitionEaseOutBack(count);
			transform.localScale = new Vector3(size, size, 1);
		}
	}

	public void setTransparency(float alpha) {
		Color c = GetComponent<Renderer>().material.color;
		c.a = alpha;
		GetComponent<Renderer>().material.color = c;
	}

	private void OnMouseDown() {
		if(buttonDown != null) {
			GetComponent<SpriteRenderer>().sprite = buttonDown;
		}
	}

	private void OnMouseUp() {
		if(buttonUp != null) {
			GetComponent<SpriteRenderer>().sprite = buttonUp;
		}
		// Popups hide Start, so the sound manager and PlayByOrder are found here when missing.
		if(mSoundManagerScript == null) {
			mSoundManagerScript = Camera.main.GetComponent<SoundManager>();
		}
		mSoundManagerScript.playSound(mSoundManagerScript.sound_buttonClickSound);
		if(mManager == null) {
			mManager = FindObjectOfType<PlayByOrder>();
		}
		mManager.buttonPressed(this);
	}
}
