/*
 * Static easing curves map progress 0..1 to an eased 0..1. The component itself does nothing per
 * frame.
 */
using UnityEngine;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class Transitions : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public static float transitionEaseOut(float input) {
		// This is a cubic ease-out: an input of 0.5 gives 0.875.
		float t = input -1.0f;
		return t*t*t +1;
	}

	public static float transitionEaseOutBack(float input) {
		// The curve overshoots before settling: an input of 0.8 gives about 1.046.
		float t = input - 1.0f;
		float s = 1.70158f;
		return Mathf.Pow(t,2)*((s+1) * t + s) + 1;
	}
}
