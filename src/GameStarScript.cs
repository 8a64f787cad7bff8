/*
 * Pops a star in by scaling it up from zero along an ease-out-back curve, showing the full or
 * empty sprite chosen in ShowStar, and tells finishGameScript once the animation reaches its end.
 */
using UnityEngine;

public class GameStarScript : MonoBehaviour {
	
	
	public Sprite starEmptySprite;
	public Sprite starFullSprite;
	
	/// <summary>
	/// Progress per second, so the pop lasts about 0.71 s.
	/// </summary>
	public float showSpeed = 1.4f;
	private float showCounter;
	private bool showAnimation;

	private SpriteRenderer mSpriteRenderer;

	public FinishGameScript finishGameScript;
	
	void Start(){
		mSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		transform.localScale = Vector2.zero;

	}
	
	
	
	void Update () {
		if (showAnimation && showCounter < 1) {
			showCounter += Time.deltaTime * showSpeed;
			
			// showAnimation is cleared here, so showStarFinished fires once per ShowStar call.
			if(showCounter > 1 || showCounter == 1){
				showCounter = 1;
				showAnimation = false;
				finishGameScript.showStarFinished();
			}
			
			float x =  Transitions.transitionEaseOutBack(showCounter);
			transform.localScale = new Vector3(x,x,0);
		}
	}
	
	
	public void ShowStar(bool isFull){
		Debug.Log ("GameStarScript, ShowStar. isFull = " + isFull);
		showCounter = 0;
		showAnimation = true;
		mSpriteRenderer.sprite = isFull ? starFullSprite: starEmptySprite;
	}
	
	public void reset(){
		transform.localScale = Vector2.zero;
	}
	
}
