/*
 * Plays one-shot effect clips through the AudioSource on this object and starts or stops
 * background music on the AudioSource of the scene object named "all". Both sources are cached in
 * Start, so calls made before Start has run have no source to use. Playing anything requires the
 * player's SoundEnabled setting.
 */
using UnityEngine;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class SoundManager : MonoBehaviour {
	public AudioClip sound_buttonClickSound;
	public AudioClip sound_successScreenSound;

	public AudioClip sound_heavy_slide;
	public AudioClip sound_cube_slide;
	public AudioClip sound_acheivement_1;
	public AudioClip sound_acheivement_2;
	public AudioClip sound_acheivement_3;
	public AudioClip sound_countdown;
	public AudioClip sound_cubeInPlace;
	public AudioClip sound_openNewWorld;
	public AudioClip sound_openGotEnergy;
	public AudioClip sound_eyeBlinkSound;
	public AudioClip sound_levelLose;
	public AudioClip sound_swosh;
	public AudioClip sound_tick;
	public AudioClip sound_buzzer;

	private AudioSource audioCenter;
	private AudioSource musicCenter;

	// Use this for initialization
	void Start () {
		audioCenter = gameObject.GetComponent<AudioSource>();
		// Needs an object named "all" with an AudioSource in the scene.
		musicCenter = GameObject.Find ("all").GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void playSound(AudioClip sound) {
		if (GameData.playerData.SoundEnabled == true) {
			// PlayOneShot lets clips overlap instead of cutting off one already playing.
			audioCenter.PlayOneShot(sound);
		}
	}

	public void enableBKMusic(bool bEnable) {
		// Disabling stops music whatever the setting, but enabling while sound is off does nothing
		// and leaves the current playback state as it is.
		if ((bEnable == true) && (GameData.playerData.SoundEnabled == true)) {
			musicCenter.Play();
		} else if (bEnable == false) {
			musicCenter.Stop();
		}
	}
}
