/*
 * Text set before Start is held in pending fields and copied in once the child Text components are
 * found. show and hide reset the progress counter and switch state, and Update then moves the box
 * each frame until the counter reaches 1, settling into Shown or Hidden.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Difficulty button that slides down from above the screen to a slot set by show.
/// </summary>
public class DifficultyLevelBoxScript : ButtonPopup {
	private enum ModuleState {Hidden, Shown, Enter, Exit};	
	private float count;
	private ModuleState state;
	/// <summary>
	/// Parked height above the screen: with SetResolution.height 1920 and a box 1.2 tall this is
	/// 9.6 + 1.2 = 10.8.
	/// </summary>
	private float maxHeightPosition;
	private float minHeightPosition;

	private string mDifficultyLevelTextPending = "";
	private string mStarsTextPending = "";

	private Text mDifficultyLevelText;
	private Text mStarsText;

	private float speed = 1.7f;

	private SpriteRenderer mVSpriteRenderer;
	private SpriteRenderer mLockSpriteRenderer;
	
	// Use this for initialization
	void Start () {
		base.Start();

		state = ModuleState.Hidden;

		maxHeightPosition = (SetResolution.height/200f) + GetComponent<Renderer>().bounds.size.y;

		transform.position = new Vector3(0, maxHeightPosition, 0);

		SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
		for(int i=0; i < renderers.Length; i++) {
			if(renderers[i].name.Equals("FinishedMark")) {
				mVSpriteRenderer = renderers[i];
			}
			else if(renderers[i].name.Equals("LockImage")) {
				mLockSpriteRenderer = renderers[i];
			}
		}

		mVSpriteRenderer.enabled = false;
		mLockSpriteRenderer.enabled = true;	

		// Relies on child order: the first Text found takes the level name and the second the star
		// count.
		Text[] texts = gameObject.GetComponentsInChildren<Text>();			
		mDifficultyLevelText = texts[0];
		mStarsText = texts[1];

		// Copies any text set through the setters before Start ran.
		mDifficultyLevelText.text = mDifficultyLevelTextPending;
		mStarsText.text = mStarsTextPending;
	}
	
	// Update is called once per frame
	void Update () {
		if(state == ModuleState.Enter || state == ModuleState.Exit)
		{
			if(count < 1)
			{
				// At speed 1.7 a slide lasts about 0.59 s; the clamp keeps the last frame exactly
				// on the end position.
				count += Time.deltaTime * speed;
				if(count > 1)
				{
					count = 1;
				}
			
				float transFactor;
				if(state == ModuleState.Exit)
					transFactor = Transitions.transitionEaseOutBack(1-count);
				else
					transFactor = Transitions.transitionEaseOutBack(count);
		
				// A curve value of 0 puts the box at maxHeightPosition and 1 at its slot; with min
				// 2.76, max 10.8 and a value of 0.5, y is 2.76 + 0.5 * 8.04 = 6.78. Exit feeds 1 -
				// count, so it runs the same path backwards.
				transform.position = new Vector3(transform.position.x, minHeightPosition+(1-transFactor)*(maxHeightPosition-minHeightPosition), 0);
			}
			else
			{
				if(state == ModuleState.Exit)
				{
					changeState(ModuleState.Hidden);
				}
				else if(state == ModuleState.Enter)
				{
					changeState(ModuleState.Shown);
				}
			}
		}		
	}

	private void changeState(ModuleState newState) {
		if(state != newState)
		{
	 		state = newState;
		}	
	}	

	public void show(float positionInScreen) {
		count = 0f;		
		float spaceBetweenBlocks = SetResolution.height/100f/30f;		
		float blockHeight = GetComponent<Renderer>().bounds.size.y;		
		// Slots are centred on zero: with height 1920 the gap is 0.64, and a box 1.2 tall at slot
		// 1.5 lands at 1.5 * 1.84 = 2.76.
		minHeightPosition = positionInScreen*(spaceBetweenBlocks+blockHeight);
		changeState(ModuleState.Enter);	
		restart();
	}
	
	public void hide() {
		count = 0f;
		changeState(ModuleState.Exit);		
	}

	public void showVMark(bool bShow) {
		mVSpriteRenderer.enabled = bShow;
	}

	public void showLock(bool bShow) {
		mLockSpriteRenderer.enabled = bShow;
	}

	public void setDifficultyLevelText(string text) {
		if(mDifficultyLevelText != null) {
			mDifficultyLevelText.text = text;
		}
		else {
			mDifficultyLevelTextPending = text;
		}
	}

	public void setStarsText(string text) {
		if(mStarsText != null) {
			mStarsText.text = text;
		}
		else {
			mStarsTextPending = text;
		}
	}
}
