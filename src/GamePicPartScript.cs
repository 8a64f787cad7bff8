/*
 * Drives one tile on a grid board through a small state machine that Update advances each frame. A
 * tile moves one cell in one of two ways: code calls moveCube and the tile eases toward its
 * target, or the user drags it along the single axis the board allows and releases it, after which
 * it slides to whichever end is nearer. Both ways end in Idle and report the move to
 * mGameBoxScript.moveFinished, passing true for a user move and false for a coded one. A slide
 * back to the start reports nothing. showOpenEffect fades the tile in, and updateCube keeps the
 * renderer's visibility and the number label in step with isOpen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePicPartScript : MonoBehaviour {

	/// <summary>
	/// Idle is the only state that accepts a new press. Draging follows the pointer, progress times
	/// Moving and FadeIn, and transitionIndex times the two UserSlide states.
	/// </summary>
	enum CubeState{
		Idle,
		Draging,
		Moving,
		UserSlideToOriginalPosition,
		UserSlideToNewPosition,
		FadeIn
	};

	CubeState state = CubeState.Idle;
	public GameBoxScript mGameBoxScript;
	public SoundManager mSoundManagerScript;

	public int originalXIndex;
	public int originalYIndex;

	public int currentXIndex;
	public int currentYIndex;

	/// <summary>
	/// Target and start of a coded move; moveCube sets both pairs together and Update interpolates
	/// between them.
	/// </summary>
	private float newXPosition;
	private float newYPosition;

	private float originalXPosition;
	private float originalYPosition;

	/// <summary>
	/// Gap between the tile and the pointer at the press, added back while dragging so the tile
	/// keeps the point where it was grabbed instead of jumping to the pointer.
	/// </summary>
	private Vector3 offset;

	/// <summary>
	/// Drag limits for the current press: one axis spans from the tile's start to one cell away,
	/// and on the other axis min equals max, which locks the tile to a single line.
	/// </summary>
	private float dragXMin;
	private float dragXMax;
	private float dragYMin;
	private float dragYMax;

	/// <summary>
	/// Linear 0 to 1 progress of the slide after release; unlike progress, it is not eased.
	/// </summary>
	private float transitionIndex;

	GameBoxScript.MoveCubeDetails moveCubeDetails;

	private float transitionStartX;
	private float transitionStartY;
	private float transitionEndX;
	private float transitionEndY;
	
	/// <summary>
	/// Shared by Moving and FadeIn; moveCube and showOpenEffect each reset it to 0 before switching
	/// state.
	/// </summary>
	private	float progress = 1;
    /// <summary>
    /// Both speeds are progress per second, so a slide lasts about 1/6 s and a fade about 1 s.
    /// </summary>
    private float slideSpeed = 6;
    private float fadeSpeed = 1;
	
	public  bool isOpen;
	public int cubeIndex;
	private Text mLevelNumberText;
	/// <summary>
	/// Holds label text that updateCube produced before Start looked up the Text child; Start then
	/// applies it.
	/// </summary>
	private string mPendingText = string.Empty;
		
		// Use this for initialization
	void Start () {
		mSoundManagerScript = Camera.main.GetComponent<SoundManager>();

		// Finds the label in a child, applies any buffered text and takes the font size for the
		// player's current difficulty.
		mLevelNumberText =  gameObject.GetComponentInChildren<Text>();
		mLevelNumberText.text = mPendingText;
		mLevelNumberText.fontSize = AppConfigurationScript.numbersFontSize[GameData.playerData.currentDifficaulty];
	}
	
	// Update is called once per frame
	void Update () {
		if (state == CubeState.FadeIn) {
						if (progress < 1) {
								progress += Time.deltaTime * fadeSpeed;

                                // Clamping makes the last drawn frame use exactly ease(1); the
                                // next frame sees progress at 1 and only switches to Idle.
                                if (progress > 1)
                                    progress = 1;

								float gradient = Transitions.transitionEaseOut (progress);
								Color cubeColor = gameObject.GetComponent<Renderer>().material.color;
                                cubeColor.a = gradient;
								gameObject.GetComponent<Renderer>().material.color = cubeColor;

						} else {
								state = CubeState.Idle;
						}
				} else if (state == CubeState.Moving) {
						if (progress < 1) {
								// Speed comes from the player's userControl.scrumbleSpeed; at its
								// default of 18 a move lasts about 1/18 s, roughly 56 ms.
								progress += Time.deltaTime * GameData.playerData.userControl.scrumbleSpeed;

                                if (progress > 1)
                                    progress = 1;

								float gradient = Transitions.transitionEaseOut (progress);
								// Eased interpolation: for example, start 2, target 3 and gradient
								// 0.5 give x = 2.5.
								float xPos = (newXPosition - originalXPosition) * gradient + originalXPosition;
								float yPos = (newYPosition - originalYPosition) * gradient + originalYPosition;
								Vector3 cubePos = new Vector3 (xPos, yPos, 0);
								gameObject.transform.localPosition = cubePos;
						} else {
								// Completion runs one frame after the tile reached its target, so
								// the board and the sound hear of the move only once the position
								// is final.
								state = CubeState.Idle;
								mGameBoxScript.moveFinished (this, moveCubeDetails.moveDirection, false);
								mSoundManagerScript.playSound (mSoundManagerScript.sound_cubeInPlace);
						}
				} else if (state == CubeState.UserSlideToOriginalPosition || state == CubeState.UserSlideToNewPosition) {
						// Unlike the branches above, reaching the end switches state in the same
						// frame, and the position below is still written with transitionIndex
						// clamped to 1, so the tile lands exactly on its end point.
						transitionIndex += Time.deltaTime * slideSpeed;
						if (transitionIndex > 1 || transitionIndex == 1) {
								transitionIndex = 1;
								// Only a slide to the new cell counts as a move; a slide back to
								// the start just returns to Idle silently.
								if (state == CubeState.UserSlideToNewPosition) {
										mGameBoxScript.moveFinished (this, moveCubeDetails.moveDirection, true);
										mSoundManagerScript.playSound (mSoundManagerScript.sound_cubeInPlace);
								}
								state = CubeState.Idle;
						}
						float x = (transitionEndX - transitionStartX) * transitionIndex + transitionStartX;
						float y = (transitionEndY - transitionStartY) * transitionIndex + transitionStartY;
						gameObject.transform.localPosition = new Vector3 (x, y, 0);
				}


	}
	
	
	/// <summary>
	/// Only prepares a coded one-cell move, and Update animates and reports it. The step is the
	/// renderer's bounds size divided by 0.99, so a tile 0.99 wide moves 1.0 unit.
	/// </summary>
	public void moveCube(GameBoxScript.MoveDirection direction)
	{
		moveCubeDetails = new GameBoxScript.MoveCubeDetails ();
		moveCubeDetails.moveDirection = direction;
		
		switch (direction) {
		case GameBoxScript.MoveDirection.Right:
			newXPosition = gameObject.transform.localPosition.x + gameObject.GetComponent<Renderer>().bounds.size.x / 0.99f;
			newYPosition  = gameObject.transform.localPosition.y;
			break;
		case GameBoxScript.MoveDirection.Left:
			newXPosition = gameObject.transform.localPosition.x - gameObject.GetComponent<Renderer>().bounds.size.x / 0.99f;
			newYPosition  = gameObject.transform.localPosition.y;
			break;
		case GameBoxScript.MoveDirection.Up:
			newXPosition = gameObject.transform.localPosition.x;
			newYPosition  = gameObject.transform.localPosition.y + gameObject.GetComponent<Renderer>().bounds.size.y / 0.99f;
			break;
		case GameBoxScript.MoveDirection.Down:
			newXPosition = gameObject.transform.localPosition.x;
			newYPosition  = gameObject.transform.localPosition.y - gameObject.GetComponent<Renderer>().bounds.size.y / 0.99f;
			break;
		}
		
		originalXPosition = gameObject.transform.localPosition.x;
		originalYPosition = gameObject.transform.localPosition.y;
		// progress and state are set last, so the next Update starts the eased move from its
		// beginning.
		progress = 0;
		state = CubeState.Moving;
	}

	void OnMouseDown() {
		if(state == CubeState.Idle){
			// Asks the board, through GameData.gameBoxScript rather than the mGameBoxScript field,
			// whether this tile can leave its current cell. None leaves the tile Idle and ignores
			// the press.
			moveCubeDetails = GameData.gameBoxScript.getMoveDirection( currentXIndex, currentYIndex);
			Debug. Log("Move Direction: " + moveCubeDetails.moveDirection + ", Cube Index: " + cubeIndex + ", cx: " + currentXIndex + ", cy: " + currentYIndex + ", ocx: " + originalXIndex + ", ocy: " + originalYIndex);
			if(moveCubeDetails.moveDirection != GameBoxScript.MoveDirection.None){
				// ScreenToWorldPoint gets z 0 here and in OnMouseDrag, so the stored offset and
				// the later pointer positions are measured alike.
				offset = gameObject.transform.localPosition - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
				switch (moveCubeDetails.moveDirection) {
					// Each case puts the tile's own position at one end of the drag range and one
					// cell step, the same size / 0.99 as in moveCube, at the other.
					case GameBoxScript.MoveDirection.Right:
						dragXMin = gameObject.transform.localPosition.x;
						dragXMax = gameObject.transform.localPosition.x + gameObject.GetComponent<Renderer>().bounds.size.x / 0.99f;
						dragYMin = dragYMax = gameObject.transform.localPosition.y;
						break;
				
					case GameBoxScript.MoveDirection.Left:
						dragXMax = gameObject.transform.localPosition.x;
						dragXMin = gameObject.transform.localPosition.x - gameObject.GetComponent<Renderer>().bounds.size.x / 0.99f;
						dragYMin = dragYMax = gameObject.transform.localPosition.y;
						break;
				
					case GameBoxScript.MoveDirection.Up:
						dragYMin = gameObject.transform.localPosition.y;
						dragYMax = gameObject.transform.localPosition.y + gameObject.GetComponent<Renderer>().bounds.size.y / 0.99f;
						dragXMin = dragXMax = gameObject.transform.localPosition.x;
						break;
				
					case GameBoxScript.MoveDirection.Down:
						dragYMin = gameObject.transform.localPosition.y - gameObject.GetComponent<Renderer>().bounds.size.y / 0.99f;
						dragYMax = gameObject.transform.localPosition.y;
						dragXMin = dragXMax = gameObject.transform.localPosition.x;
						break;
				}
				state = CubeState.Draging;
			}
		}
	}
	
	void OnMouseDrag() {
		if(state == CubeState.Draging){
			Vector3 curScreenPoint = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0);
			Vector3 curPosition = Camera.main.ScreenToWorldPoint (curScreenPoint) + offset;
			// Clamps into the drag range: for Right with a range of x 2 to 3, a pointer at 3.4
			// gives 3, and y stays fixed at its start.
			float cubeX = Mathf.Max(dragXMin, curPosition.x);
            cubeX = Mathf.Min(dragXMax, cubeX);
			float cubeY = Mathf.Max(dragYMin, curPosition.y);
			cubeY = Mathf.Min(dragYMax, cubeY);
			curPosition = new Vector3(cubeX, cubeY, curPosition.z);
			transform.localPosition = curPosition;
		}
	}
	
	void OnMouseUp() {
		if(state == CubeState.Draging){
			CubeState newState = CubeState.Idle;
			// newState starts as Idle, so a direction outside the four cases leaves the tile Idle
			// where it was dropped.
			state = CubeState.Idle;
			// The midpoint of the drag range decides the outcome: with a range of 2 to 3, a Right
			// drag released at 2.6 slides on to 3, while 2.4, or exactly 2.5, slides back to 2.
			float middleX = (dragXMax - dragXMin) / 2 + dragXMin;
			float middleY = (dragYMax - dragYMin) / 2 + dragYMin;
			
			transitionStartX = gameObject.transform.localPosition.x;
			transitionStartY = gameObject.transform.localPosition.y;
			
			switch (moveCubeDetails.moveDirection) {
			case GameBoxScript.MoveDirection.Right:
				if(transitionStartX > middleX){
					transitionEndX = dragXMax;
					newState = CubeState.UserSlideToNewPosition;
				}
				else{
					transitionEndX = dragXMin;
					newState = CubeState.UserSlideToOriginalPosition;
				}
				transitionEndY = transitionStartY;
				break;
			case GameBoxScript.MoveDirection.Left:
				if(transitionStartX < middleX){
					transitionEndX = dragXMin;
					newState = CubeState.UserSlideToNewPosition;
				}
				else{
					transitionEndX = dragXMax;
					newState = CubeState.UserSlideToOriginalPosition;
				}
				transitionEndY = transitionStartY;
				break;
			case GameBoxScript.MoveDirection.Up:
				if(transitionStartY > middleY){
					transitionEndY = dragYMax;
					newState = CubeState.UserSlideToNewPosition;
				}
				else{
					transitionEndY = dragYMin;
					newState = CubeState.UserSlideToOriginalPosition;
				}
				transitionEndX = transitionStartX;
				break;
			case GameBoxScript.MoveDirection.Down:
				if(transitionStartY < middleY){
					transitionEndY = dragYMin;
					newState = CubeState.UserSlideToNewPosition;
				}
				else{
					transitionEndY = dragYMax;
					newState = CubeState.UserSlideToOriginalPosition;
				}
				transitionEndX = transitionStartX;
				break;
			}
			// The slide starts wherever the drag left the tile, but its rate is fixed, so a short
			// remaining gap takes the same 1/6 s as a long one.
			transitionIndex = 0;
			state = newState;
		}
	}
	
	/// <summary>
	/// Starts a fade from fully transparent. isOpen and the renderer are set here, but the number
	/// label stays as it was until updateCube runs.
	/// </summary>
	public void showOpenEffect()
	{
        isOpen = true;
		Color cubeColor = gameObject.GetComponent<Renderer>().material.color;
		cubeColor.a = 0;
		gameObject.GetComponent<Renderer>().material.color = cubeColor;
		gameObject.GetComponent<Renderer>().enabled = true;
		progress = 0;
		state = CubeState.FadeIn;
	}

	//if not open, the number on cube is hidden, and this cube doesn't exist anymore
	public void setCubeEnabled(bool bEnable)
	{
		isOpen = bEnable;
		updateCube ();
	}
	/// <summary>
	/// The renderer's visibility follows isOpen, and the label shows cubeIndex only when the tile
	/// is open and the player has numbers enabled; otherwise the label is blanked. Text produced
	/// before Start is buffered in mPendingText.
	/// </summary>
	public void updateCube()
	{
		string showText = string.Empty;
		gameObject.GetComponent<Renderer>().enabled = isOpen;

		if( isOpen && GameData.playerData.NumbersEnabled)
		{
			showText = cubeIndex.ToString ();
		}
		else 
		{
			showText = string.Empty;
		}

		if(mLevelNumberText != null){
			mLevelNumberText.text = showText;
			mLevelNumberText.fontSize = AppConfigurationScript.numbersFontSize[GameData.playerData.currentDifficaulty];
		}else
		{
			mPendingText = showText;
		}
	}
	
	
}
