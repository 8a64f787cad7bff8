/*
 * Runs one round of a sliding-picture puzzle. restart cuts the level picture into a cubeSize by
 * cubeSize grid of pieces and stores them in the shared GameData.picParts array, indexed by each
 * piece's current cell; one piece acts as the gap. Update drives a state machine: the board slides
 * in, a countdown runs from 3, at most one feature tutorial is shown, and then the board is
 * scrambled by chaining random moves through moveFinished until scrumbleNum moves are done, after
 * which the player moves pieces. Each finished move swaps two grid slots, goes onto a history that
 * hints undo, and is checked against the solved layout and the move and time limits. Pause time
 * and added time are taken out of the elapsed time, and results go to the PlayByOrder manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Needs a child Text named TutorialText, a child PuzzleSpaceFrame sprite and a child
/// ParticleSystem, plus scene objects named TutorialBKPlate, TutorialGameObject, CounterObj,
/// TimeCounter, MovesCounter and GameHeader.
/// </summary>
public class GameBoxScript : MonoBehaviour
{
    /// <summary>
    /// Pop-in animation for the time counter. The counter runs from 1 down to 0 at
    /// timeCounterAnimationSpeed per second, so it lasts about a third of a second at 3, and the
    /// scale is (max size - 1) * eased + 1.
    /// </summary>
    bool timeCounterAnimationEnabled = false;
    float timeCounterAnimationSpeed = 3;
    float timeCounterAnimationCounter;
    float timeCounterAnimationCounterMaxSize = 5;

    /// <summary>
    /// Same pop-in animation for the moves counter. It has its own progress value, so both counters
    /// can animate at once.
    /// </summary>
    bool moveCounterAnimationEnabled = false;
    float moveCounterAnimationSpeed = 3;
    float moveCounterAnimationCounter;
    float moveCounterAnimationCounterMaxSize = 5;

    public GameData.LevelData currentLevelData;
    PlayByOrder manager;

    /// <summary>
    /// Progress from 0 to 1 of the current Enter, Exit or countdown step. It is reset to 0 before
    /// each step starts.
    /// </summary>
    float stateCounter;
    enum ElementState { Enter, StartScrumble, ShowCountDown, Exit, Playing, Win, Pause, End, ApplyHint, MovesFeatureTutorial, TimeFeatureTutorial, HintFeatureTutorial }
    /// <summary>
    /// Starts in Pause, so Update only runs the counter animations until restart switches to Enter.
    /// </summary>
    ElementState state = ElementState.Pause;
    /// <summary>
    /// Enter/Exit progress per second. At 1.4 the slide takes about 0.7 seconds.
    /// </summary>
    public float speed = 1.4f;
    /// <summary>
    /// Each countdown digit grows over 1 / countDownSpeed seconds, then spends one frame at zero
    /// scale.
    /// </summary>
    float countDownSpeed = 1;

    /// <summary>
    /// Counts the scramble moves already started. restart sets it to 1 because MoveRandomCube(null)
    /// starts the first move without going through the counter.
    /// </summary>
    int currentScrumbleIndex;
    Text timeText;
    Text movesText;

    ServerUtilsScript serverUtilsScript;

    /// <summary>
    /// History of CubeMoveHistory entries, newest last. Scramble moves and player moves are added
    /// to it; moves replayed by a hint are not.
    /// </summary>
    ArrayList mMovesQueue;

    /// <summary>
    /// Only accumulated by addMoves and reset by restart; added moves take effect by lowering
    /// numOfSteps.
    /// </summary>
    int mNumberOfMovesAdded;
    /// <summary>
    /// Seconds subtracted from the elapsed time in updateTimeText, so each added second lengthens
    /// the remaining time by one second.
    /// </summary>
    int mNumberOfTimeAdded;

    float startGameTime;
    float totalPauseTime;
    float startPauseTime;
    int countDownValue;
    /// <summary>
    /// Screen width in world units: the pixel width divided by 100.
    /// </summary>
    float screenWidth;
    Text[] counterTexts;
    GameObject counterObj;
    ParticleSystem endGameParticalSystem;
    public SoundManager mSoundManagerScript;
    GameObject timeCounterObject;
    GameObject movesCounterObject;
    /// <summary>
    /// Side length of the grid, stored as a float and set to difficulty + 3 in restart. Before the
    /// first restart it is 0, so the grid loops in pauseGame, resumeGame and changeState run zero
    /// times.
    /// </summary>
    float cubeSize;
    GameObject mTutorialGameObject;
    GameObject mTutorialBKPlate;
    Text mTutorialText;

    void Start()
    {
        mMovesQueue = new ArrayList();
        serverUtilsScript = FindObjectOfType<ServerUtilsScript>();
        manager = FindObjectOfType<PlayByOrder>();
        mSoundManagerScript = Camera.main.GetComponent<SoundManager>();

        // Takes the first Text child named TutorialText; if there is none, mTutorialText stays
        // null.
        Text[] textsArray = gameObject.GetComponentsInChildren<Text>();
        for(int i = 0; i < textsArray.Length; i++){
            if(textsArray[i].name.Equals("TutorialText")){
                mTutorialText = textsArray[i];
                break;
            }
        }
        mTutorialBKPlate = GameObject.Find("TutorialBKPlate");

        // GameObject.Find only returns active objects, so TutorialGameObject must be active when
        // the scene loads. It is hidden here and shown only while a tutorial is up.
        mTutorialGameObject = GameObject.Find("TutorialGameObject");
        mTutorialGameObject.SetActive(false);
        // Parks the board 1.5 screen widths to the right, the same point the Enter slide starts
        // from.
        screenWidth = SetResolution.width / 100f;
        float targetX = screenWidth * 1.5f;
        transform.localPosition = new Vector2(targetX, transform.localPosition.y);

        counterObj = GameObject.Find("CounterObj");
        endGameParticalSystem = gameObject.GetComponentInChildren<ParticleSystem>();
        // The win particles stay paused until ShowWinEffect plays them.
        endGameParticalSystem.Pause();
        // Registers this instance on GameData so other scripts can reach it.
        GameData.gameBoxScript = this;

        timeCounterObject = GameObject.Find ("TimeCounter");
        timeText = timeCounterObject.GetComponentInChildren<Text>();

        movesCounterObject = GameObject.Find ("MovesCounter");
        movesText = movesCounterObject.GetComponentInChildren<Text>();


        // The countdown code writes to elements 0 and 1, so CounterObj needs at least two Text
        // children. Both get the same digit and alpha.
        counterTexts = counterObj.GetComponentsInChildren<Text>();
    }
    /// <summary>
    /// Setting the counter to 1 restarts the pop-in. Alpha is 1 - eased, so the counter starts
    /// large and transparent and ends at normal size and fully opaque.
    /// </summary>
    void startTimeCounterAnimation(){
        timeCounterAnimationCounter = 1;
        timeCounterAnimationEnabled = true;
        mSoundManagerScript.playSound(mSoundManagerScript.sound_heavy_slide);
    }
    void startMovesCounterAnimation(){
        moveCounterAnimationCounter = 1;
        moveCounterAnimationEnabled = true;
        mSoundManagerScript.playSound(mSoundManagerScript.sound_heavy_slide);
    }


    void Update()
    {

        //Animate timer object if needed
        if (timeCounterAnimationEnabled)
        {
            // When progress drops below 0 it is clamped and the animation stops. The rest of the
            // block still runs this frame, so the final scale and alpha for progress 0 are
            // applied.
            timeCounterAnimationCounter -= Time.deltaTime * timeCounterAnimationSpeed;
            if(timeCounterAnimationCounter < 0){
                timeCounterAnimationCounter = 0;
                timeCounterAnimationEnabled = false;
                // One second after the pop-in ends, WalkAroundForCanvasText toggles the counter's
                // canvas.
                StartCoroutine(WalkAroundForCanvasText(timeCounterObject.GetComponentInChildren<Canvas>()));
            }
            float animationState = Transitions.transitionEaseOut(timeCounterAnimationCounter);
            // Example: with max size 5 and an eased value of 0.5, the scale is 4 * 0.5 + 1 = 3 and
            // the alpha is 0.5.
            float scaleSize = (timeCounterAnimationCounterMaxSize - 1.00f) * animationState + 1.00f;
            timeCounterObject.transform.localScale = new Vector3(scaleSize, scaleSize, 0);

            //Set opacity
            Color tempColor = timeCounterObject.GetComponent<Renderer>().material.color;
            tempColor.a = (1-animationState);
            timeCounterObject.GetComponent<Renderer>().material.color = tempColor;

        }

        //Animate moves object if needed
        if (moveCounterAnimationEnabled)
        {
            moveCounterAnimationCounter -= Time.deltaTime * moveCounterAnimationSpeed;
            if(moveCounterAnimationCounter < 0){
                moveCounterAnimationCounter = 0;
                moveCounterAnimationEnabled = false;
                StartCoroutine(WalkAroundForCanvasText(movesCounterObject.GetComponentInChildren<Canvas>()));
            }
            float animationState = Transitions.transitionEaseOut(moveCounterAnimationCounter);
            float scaleSize = (moveCounterAnimationCounterMaxSize - 1.00f) * animationState + 1.00f;
            movesCounterObject.transform.localScale = new Vector3(scaleSize, scaleSize, 0);

            //Set opacity
            Color tempColor = movesCounterObject.GetComponent<Renderer>().material.color;
            tempColor.a = (1-animationState);
            movesCounterObject.GetComponent<Renderer>().material.color = tempColor;
            
        }

        // Countdown: each digit scales and fades in from 0 to full over one stateCounter pass.
        if (state == ElementState.ShowCountDown)
        {
            if (stateCounter < 1)
            {
                stateCounter += Time.deltaTime * countDownSpeed;
                // Clamping to exactly 1 means the next frame skips this branch and takes the else
                // branch that advances the digit.
                if (stateCounter > 1)
                {
                    stateCounter = 1;
                }
                float size = Transitions.transitionEaseOut(stateCounter);
                counterObj.transform.localScale = new Vector3(size, size, 0);
                Color color0 = counterTexts[0].color;
                color0.a = size;

                Color color1 = counterTexts[1].color;
                color1.a = size;
                counterTexts[0].color = color0;
                counterTexts[1].color = color1;
            }

            else
            {
                // Hides the digit for one frame, then shows the next lower digit and restarts its
                // growth. Starting from 3, the player sees 3, 2 and 1, and the round continues
                // once 1 has finished.
                counterObj.transform.localScale = Vector2.zero;
                if (countDownValue > 1)
                {
                    countDownValue--;
                    string countDownValueStr = countDownValue.ToString();
                    counterTexts[1].text = countDownValueStr;
                    counterTexts[0].text = countDownValueStr;
                    stateCounter = 0;
                }
                else
                {
                    // A counter pops in only when its limit is active. restart already left it at
                    // zero scale or inactive.
                    if(currentLevelData.movesLimit > 0){
                        startMovesCounterAnimation();
                    }
                    if(currentLevelData.timeLimit > 0){
                        startTimeCounterAnimation();
                    }
                    // At most one tutorial is shown per countdown, in the order moves, time, hint.
                    // A tutorial not shown now still has its flag unset and can appear on a later
                    // start. The hint flag lives on GameData, not on playerData.userControl.
                    bool showMoveTutorial = (currentLevelData.movesLimit > 0  && 
                                            !GameData.playerData.userControl.movesTutorialHasBeenShown);
                    bool showTimeTutorial = (currentLevelData.timeLimit > 0 && 
                                            !GameData.playerData.userControl.timerTutorialHasBeenShown);
                    bool showHintTutorial = (currentLevelData.levelIndex == AppConfigurationScript.LEVEL_TO_SHOW_HINT &&
                                            !GameData.hintTutorialHasBeenShown);
                    if(showMoveTutorial){
                        changeState(ElementState.MovesFeatureTutorial);
                        mTutorialGameObject.SetActive(true);
                    }else if(showTimeTutorial){
                        changeState(ElementState.TimeFeatureTutorial);
                        mTutorialGameObject.SetActive(true);
                    }else if(showHintTutorial){
                        changeState(ElementState.HintFeatureTutorial);
                        mTutorialGameObject.SetActive(true);
                    }else{
                        // Without a tutorial, timing starts here, so the slide-in and countdown
                        // are not counted. The scramble time does count as elapsed time.
                        startGameTime = Time.time;
                        updateTimeText(false);
                        changeState(ElementState.StartScrumble);
                        MoveRandomCube(null);
                    }
                }
            }
        }

        // Enter and Exit share one progress value; only the direction of the easing differs.
        if (state == ElementState.Enter || state == ElementState.Exit )
        {
            stateCounter += Time.deltaTime * speed;
            if (stateCounter > 1)
            {
                stateCounter = 1;
            }
            float eased;
            if (state == ElementState.Enter)
            {
                eased = Transitions.transitionEaseOutBack(stateCounter);
            }
            else
            {
                eased = Transitions.transitionEaseOutBack(1f - stateCounter);
            }
            // eased goes 0 to 1 on Enter and 1 to 0 on Exit, moving the board between 1.5 screen
            // widths right and its resting position; the ease-out-back curve overshoots slightly.
            float targetX = (1 - eased) * screenWidth * 1.5f;
            transform.localPosition = new Vector2(targetX, transform.localPosition.y);

            // The clamp above makes stateCounter exactly 1 on the final frame, so this equality
            // test fires once per slide.
            if (stateCounter == 1)
            {
                if (state == ElementState.Enter)
                {
                    // The countdown always starts at 3, and its sound plays once for the whole
                    // countdown.
                    countDownValue = 3;
                    string countDownValueStr = "3";

                    counterTexts[1].text = countDownValueStr;
                    counterTexts[0].text = countDownValueStr;

                    stateCounter = 0;
                    changeState(ElementState.ShowCountDown);
                    mSoundManagerScript.playSound(mSoundManagerScript.sound_countdown);
                }
                else if (state == ElementState.Exit)
                {
                    // After sliding out, hideToRestart builds a new round; a plain hide leaves the
                    // board in End, where Update only runs counter animations.
                    if (bNeedToRestart)
                    {
                        bNeedToRestart = false;
                        restart();
                    }
                    else
                    {
                        changeState(ElementState.End);
                    }
                }
            }
        }
        if (state == ElementState.Playing)
        {
            // Called every frame, but updateTimeText only rewrites the text when the whole-second
            // count changes.
            updateTimeText();
        }
    }
    /// <summary>
    /// Slides the board out from whatever state it is in. Exit must start from progress 0, so the
    /// counter is reset first.
    /// </summary>
    public void hide()
    {
        stateCounter = 0;
        changeState(ElementState.Exit);
    }
    bool bNeedToRestart;
    /// <summary>
    /// Sets the flag that the Exit branch of Update checks once the slide-out finishes.
    /// </summary>
    public void hideToRestart()
    {
        bNeedToRestart = true;
        hide();
    }
    /// <summary>
    /// Shows the buy-energy box when the energy system is on and no energy is left, which takes
    /// precedence. Otherwise it shows the rate request, or else builds a new round. In the first
    /// two cases nothing is reset and the state stays as it was.
    /// </summary>
    public void restart()
    {
        bool needToShowRate = RateUsUtilsScript.needToShowRateBox();
        bool shouldShowBuyEnergy = GameData.playerData.energySystem.energySystemEnabled && 
                                    GameData.playerData.energySystem.currentCount == 0;
        if(shouldShowBuyEnergy){
            manager.showBuyEnergyBox();
        }else if(needToShowRate){
            manager.showRateRequest();
        }else{
            // The level parameters are set for the current difficulty and world before any limit
            // is read below.
            GameData.SetLevelParams(currentLevelData, GameData.playerData.currentDifficaulty, manager.mCurrentWorldData.worldIndex);                                                      
            mMovesQueue.Clear();
            currentScrumbleIndex = 1;
            totalPauseTime = 0;
            stateCounter = 0;
            currentLevelData.numOfSteps = 0;
            currentLevelData.numOfSeconds = 0;
            currentLevelData.lastGameWon = false;
            startGameTime = Time.time;
            mNumberOfMovesAdded = 0;
            mNumberOfTimeAdded = 0;
            timeText.color = Color.white;
            mbHintUsed = false;

            // The counter is shown at zero scale and grows later through the pop-in animation at
            // the end of the countdown.
            if(currentLevelData.movesLimit > 0){
                movesCounterObject.SetActive(true);
                movesCounterObject.transform.localScale = Vector3.zero;
                updateMovesCounter();
            }else{
                movesCounterObject.SetActive(false);
            }

            if (currentLevelData.timeLimit > 0)
            {
                timeCounterObject.SetActive (true);
                timeCounterObject.transform.localScale = Vector3.zero;
                updateTimeText(true);
            }else{
                timeCounterObject.SetActive (false);
            }

            // The old pieces are destroyed using the old cubeSize before it is recomputed below,
            // because the new grid can be a different size.
            if (GameData.picParts != null)
            {
                for (int x = 0; x < cubeSize; x++)
                {
                    for (int y = 0; y < cubeSize; y++)
                    {
                        GameObject.Destroy(GameData.picParts[x, y]);
                    }
                }
            }

            // Example: difficulty 0 gives a 3x3 grid and difficulty 2 a 5x5 grid.
            cubeSize = GameData.playerData.currentDifficaulty + 3;

            GameData.picParts = new GameObject[(int)cubeSize, (int)cubeSize];

            Guid guid = Guid.NewGuid();
            GameData.currentGameGUID = guid.ToString();
            // Every round that gets built costs one life, gets a new GUID and counts toward the
            // rate-us prompt.
            GameData.energySystemScript.decreaseLives(1);
            GameData.playerData.rateUsSystem.numOfGamesSinceLastShown++;
            updateTimeText(false);
            endGameParticalSystem.Stop();
            GameObject gameHeaderGameObject = GameObject.Find("GameHeader");
            Text currentLevelText = gameHeaderGameObject.GetComponentInChildren<Text>();
            currentLevelText.text = LangScript.getString("general__level") + "  " + (manager.mCurrentLevelData.levelIndex + 1);

            GameObject puzzlePlate = gameObject.transform.Find("PuzzleSpaceFrame").gameObject;
            SpriteRenderer puzzlePlateRenderer = puzzlePlate.GetComponent<SpriteRenderer>();

            // Plate size in world units: the sprite's pixel size plus 2%, divided by 100.
            float boxWidth = puzzlePlateRenderer.sprite.rect.width * 1.02f / 100;
            float boxHeight = puzzlePlateRenderer.sprite.rect.height * 1.02f / 100;

            GameObject prefab = (GameObject)Resources.Load("GmaePicPart");
            string imageName = GameData.getLevelPictureName(manager.mCurrentWorldData.worldIndex + 1, manager.mCurrentLevelData.levelIndex + 1);
            Texture2D image = Resources.Load<Texture2D>(imageName);
            float imageWidth = image.width;
            float imageHeight = image.height;

            for (int x = 0; x < cubeSize; x++)
            {
                for (int y = 0; y < cubeSize; y++)
                {
                    GameData.picParts[x, y] = Instantiate(prefab);
                    GameData.picParts[x, y].transform.parent = gameObject.transform;
                    // Slices the texture into equal cells; texture y grows upward. Example: a
                    // 300x300 image with cubeSize 3 gives, for x = 1 and y = 2, the rect (100,
                    // 200, 100, 100), which is the top-middle cell.
                    Rect rect = new Rect(x * imageWidth / cubeSize, y * imageHeight / cubeSize, imageWidth / cubeSize, imageHeight / cubeSize);

                    GameData.picParts[x, y].GetComponent<SpriteRenderer>().sprite = Sprite.Create(image, rect, Vector2.zero);
                    // With a zero pivot, each piece's position is its bottom-left corner. The grid
                    // starts half a plate width and half a plate height below and left of the
                    // plate's centre.
                    GameData.picParts[x, y].transform.localPosition = new Vector2(puzzlePlateRenderer.transform.localPosition.x + x * boxWidth / cubeSize - boxWidth / 2,
                        puzzlePlateRenderer.transform.localPosition.y + y * boxHeight / cubeSize - boxHeight / 2);

                    // Sprite.Create's default of 100 pixels per unit makes each slice (imageWidth
                    // / cubeSize) / 100 units wide. This scale brings it to boxWidth * 0.99 /
                    // cubeSize, just under one cell, so thin gaps appear between pieces. Example:
                    // boxWidth 5.1 and cubeSize 3 give a 1.7-unit cell and a 1.683-unit piece.
                    GameData.picParts[x, y].transform.localScale = new Vector2(boxWidth * 0.99f / imageWidth * 100, boxHeight * 0.99f / imageHeight * 100);

                    GamePicPartScript gamePicPartScript = GameData.picParts[x, y].GetComponent<GamePicPartScript>();

                    // Numbers the cells row by row from the top-left, starting at 1. In a 3x3
                    // grid, (0, 2) is 1, (0, 0) is 7 and (2, 0) is 9.
                    gamePicPartScript.cubeIndex = x + 1 + (int)cubeSize * ((int)cubeSize - 1 - y);

                    // Original indices never change after this; current indices follow the moves.
                    // The puzzle is solved when each slot holds the piece whose original indices
                    // match it.
                    gamePicPartScript.originalXIndex = gamePicPartScript.currentXIndex = x;
                    gamePicPartScript.originalYIndex = gamePicPartScript.currentYIndex = y;
                    gamePicPartScript.mGameBoxScript = this;

                    // Colliders start disabled; changeState(Playing) and resumeGame enable them
                    // only on open pieces.
                    GameData.picParts[x, y].AddComponent<BoxCollider2D>();
                    BoxCollider2D boxCollider = GameData.picParts[x, y].GetComponent<BoxCollider2D>();

                    // The bottom-right cell (last x, lowest y) gets setCubeEnabled(false). The
                    // rest of this class treats the piece whose isOpen is false as the gap.
                    if (x == cubeSize - 1 && y == 0)
                    {
                        gamePicPartScript.setCubeEnabled(false);
                    }
                    else
                    {
                        gamePicPartScript.setCubeEnabled(true);
                    }

                    boxCollider.enabled = false;
                }
            }
            changeState(ElementState.Enter);
        }
    }
    /// <summary>
    /// Shows the remaining moves padded to two digits: 7 becomes "07" and 12 stays "12". The
    /// warning threshold is checked before the pre-warning threshold, and white is used otherwise.
    /// </summary>
    void updateMovesCounter(){
        int movesCount = currentLevelData.movesLimit - currentLevelData.numOfSteps;
        if(movesCount < 10){
            movesText.text = "0" + movesCount;
        }else{
            movesText.text = "" + movesCount;
        }

        if(movesCount < AppConfigurationScript.MOVES_FOR_WARNING){
            movesText.color = AppConfigurationScript.MOVES_WARNING_COLOR;
        }
        else if(movesCount < AppConfigurationScript.MOVES_FOR_PRE_WARNING){
            movesText.color = AppConfigurationScript.MOVES_PRE_WARNING_COLOR;
        }
        else
        {
            movesText.color = Color.white;
        }


    }
    void updateTimeText(bool forceUpdate = false)
    {
        // Elapsed play time. Example: started at 10 s, now 50 s, 5 s paused and 10 s added gives
        // 25 s; with a 60 s limit, 35 s remain.
        float currentTime = Time.time - startGameTime - mNumberOfTimeAdded - totalPauseTime;

        // The text, colours and tick sound only change when the whole-second count changes or
        // forceUpdate is set, so the tick sounds at most once per second.
        if (currentLevelData.numOfSeconds != (int)currentTime || forceUpdate)
        {
            currentLevelData.numOfSeconds = (int)currentTime;
            float timeRemaining = currentLevelData.timeLimit - currentLevelData.numOfSeconds;
            string text = GameData.getTimeText(Mathf.RoundToInt(timeRemaining));
            timeText.text = text;
            // Limit checks run only for timed levels. Running out pauses the game and either
            // offers more time (energy system on with energy left) or fails the round.
            if (currentLevelData.timeLimit > 0){
                if(timeRemaining <= 0){
                    pauseGame();
                    mSoundManagerScript.playSound(mSoundManagerScript.sound_buzzer);
                    if(GameData.playerData.energySystem.energySystemEnabled && GameData.playerData.energySystem.currentCount > 0){
                        Debug.Log("The user reached his time limit - get him to buy more time");
                        manager.GameTimeLimitReached();
                    }else{
                        gameFailed();
                    }
                }else if(timeRemaining < AppConfigurationScript.SECONDS_FOR_WARNING){
                    mSoundManagerScript.playSound(mSoundManagerScript.sound_tick);
                    timeText.color = AppConfigurationScript.TIMER_WARNING_COLOR;
                }else if(timeRemaining < AppConfigurationScript.SECONDS_FOR_PRE_WARNING){
                    mSoundManagerScript.playSound(mSoundManagerScript.sound_tick);
                    timeText.color = AppConfigurationScript.TIMER_PRE_WARNING_COLOR;
                }else{
                    timeText.color = Color.white;
                }

            }

        }
    }
    /// <summary>
    /// Freezes play: the current time is recorded for resumeGame, and every piece's collider is
    /// disabled so taps are ignored.
    /// </summary>
    public void pauseGame()
    {
        changeState(ElementState.Pause);
        manager.showGameButtons(false);
        startPauseTime = Time.time;
        for (int x = 0; x < cubeSize; x++)
        {
            for (int y = 0; y < cubeSize; y++)
            {
                GamePicPartScript gamePicPartScript = GameData.picParts[x, y].GetComponent<GamePicPartScript>();
                gamePicPartScript.updateCube();
                BoxCollider2D boxCollider = GameData.picParts[x, y].GetComponent<BoxCollider2D>();
                boxCollider.enabled = false;
            }
        }
    }

    void reverseCubesMovement()
    {
        // Undo stops once the history has no more than this many entries. Example: scrumbleNum 20
        // with a threshold of 0.5 gives 10. The player's moves are undone first, then the most
        // recent scramble moves.
        int minimumMovesForHint = (int)(currentLevelData.scrumbleNum * GameData.playerData.energySystem.hintHelpThreshold);

        if(mMovesQueue.Count > minimumMovesForHint){
            CubeMoveHistory moveHistory = mMovesQueue[mMovesQueue.Count - 1] as CubeMoveHistory;
            mMovesQueue.RemoveAt(mMovesQueue.Count - 1);

            // Moving the last-moved piece in the opposite direction sends it back into the gap it
            // just left, because the history is undone newest first.
            MoveDirection oppositeDirection = MoveDirection.Down;

            switch (moveHistory.moveDirection)
            {
                case MoveDirection.Down:
                    oppositeDirection = MoveDirection.Up;
                    break;
                case MoveDirection.Up:
                    oppositeDirection = MoveDirection.Down;
                    break;
                case MoveDirection.Left:
                    oppositeDirection = MoveDirection.Right;
                    break;
                case MoveDirection.Right:
                    oppositeDirection = MoveDirection.Left;
                    break;
            }
            // When this move is reported to moveFinished in ApplyHint state, moveFinished calls
            // this method again, so the undo proceeds one move at a time.
            moveHistory.cube.moveCube(oppositeDirection);
        }
        else
        {
            // Once nothing more may be undone, resuming is the only way out of ApplyHint.
            resumeGame();
        }
    }

    bool mbHintUsed;
    /// <summary>
    /// Marks the hint as used for this round (restart clears the mark) and starts the undo chain.
    /// resumeGame at the end adds the time since startPauseTime, so this expects an earlier
    /// pauseGame.
    /// </summary>
    public void applyHintAndResumeGame()
    {
        mbHintUsed = true;
        changeState(ElementState.ApplyHint);
        reverseCubesMovement();
    }
    /// <summary>
    /// Adds this pause to totalPauseTime so it does not count as play time, re-enables only the
    /// open pieces and refreshes both counters.
    /// </summary>
    public void resumeGame()
    {
        manager.showGameButtons(true);
        changeState(ElementState.Playing);
        totalPauseTime += Time.time - startPauseTime;
        for (int x = 0; x < cubeSize; x++)
        {
            for (int y = 0; y < cubeSize; y++)
            {
                GamePicPartScript gamePicPartScript = GameData.picParts[x, y].GetComponent<GamePicPartScript>();
                gamePicPartScript.updateCube();
                BoxCollider2D boxCollider = GameData.picParts[x, y].GetComponent<BoxCollider2D>();
                if (gamePicPartScript.isOpen)
                {
                    boxCollider.enabled = true;
                }
                else
                {
                    boxCollider.enabled = false;
                }
            }
        }
        updateMovesCounter();
        updateTimeText(false);
    }

    public void moveFinished(GamePicPartScript gamePicPartScript, MoveDirection moveDirection, bool isUserAction)
    {

        // Swaps the moved piece and the gap in the grid and swaps their current indices, so
        // picParts stays indexed by current cell.
        GamePicPartScript emptyCube = findEmptyCube();
        GameObject emptyCubeObject = GameData.picParts[emptyCube.currentXIndex, emptyCube.currentYIndex];
        GameData.picParts[emptyCube.currentXIndex, emptyCube.currentYIndex] = GameData.picParts[gamePicPartScript.currentXIndex, gamePicPartScript.currentYIndex];
        GameData.picParts[gamePicPartScript.currentXIndex, gamePicPartScript.currentYIndex] = emptyCubeObject;

        int tempIndex =  emptyCube.currentXIndex;
        emptyCube.currentXIndex = gamePicPartScript.currentXIndex;
        gamePicPartScript.currentXIndex = tempIndex;

        tempIndex = emptyCube.currentYIndex;
        emptyCube.currentYIndex = gamePicPartScript.currentYIndex;
        gamePicPartScript.currentYIndex = tempIndex;

        // Hint moves are neither recorded nor counted as steps.
        if (state == ElementState.ApplyHint)
        {
            reverseCubesMovement();
        }
        else
        {
            CubeMoveHistory currentMove = new CubeMoveHistory();
            currentMove.cube = gamePicPartScript;
            currentMove.moveDirection = moveDirection;
            currentMove.isUserAction = isUserAction;
            mMovesQueue.Add(currentMove);

            // Each finished scramble move immediately starts the next one, so the scramble runs as
            // a chain of moveFinished callbacks rather than a loop; currentScrumbleIndex starts at 1
            // and counts moves already started.
            if (currentScrumbleIndex < currentLevelData.scrumbleNum)
            {
                currentScrumbleIndex++;
                MoveRandomCube(gamePicPartScript);
            }
            else
            {
                Debug.Log("Game has started");
                // The completion of the last scramble move switches to Playing and is not counted.
                // Only moves completed while already Playing add a step.
                if (state != ElementState.Playing)
                {
                    changeState(ElementState.Playing);
                }
                else
                {
                    currentLevelData.numOfSteps++;


                    updateMovesCounter();
                    bool gameFinished = checkIfGameFinished();


                    // The moves limit counts only when the board is not solved. Running out pauses
                    // the game and either offers more moves (energy system on with energy left) or
                    // fails the round.
                    if(currentLevelData.movesLimit > 0 && currentLevelData.numOfSteps == currentLevelData.movesLimit && !gameFinished){
                        pauseGame();
                        if(GameData.playerData.energySystem.energySystemEnabled && GameData.playerData.energySystem.currentCount > 0){
                            Debug.Log("The user reached his moves limit - get him to buy more moves");
                            manager.GameMovesLimitReached();
                        }else{
                            gameFailed();
                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// Gives moves back by lowering the step count. Example: limit 30, 30 steps, addMoves(5) leaves
    /// 25 steps and 5 moves remaining. The lower count also applies to the star rating.
    /// </summary>
    public void addMoves(int numOfMoves)
    {
        currentLevelData.numOfSteps -= numOfMoves;
        mNumberOfMovesAdded += numOfMoves;
    }
    public void addTime(int numOfTime)
    {
        mNumberOfTimeAdded += numOfTime;
    }
    /// <summary>
    /// Returns a piece whose isOpen is false, or null if every piece is open.
    /// </summary>
    GamePicPartScript findEmptyCube()
    {
        GamePicPartScript emptyCube = null;
        for (int x = 0; x < cubeSize; x++)
        {
            for (int y = 0; y < cubeSize; y++)
            {
                GamePicPartScript gamePicPartScript = GameData.picParts[x, y].GetComponent<GamePicPartScript>();
                if (!gamePicPartScript.isOpen)
                {
                    emptyCube = gamePicPartScript;
                    break;
                }
            }
        }

        return emptyCube;
    }
    void MoveRandomCube(GamePicPartScript lastMovingPart)
    {
        GamePicPartScript emptyCube = findEmptyCube();
        ArrayList directionPossibilities =  new ArrayList();

        directionPossibilities.Add(MoveDirection.Down);
        directionPossibilities.Add(MoveDirection.Up);
        directionPossibilities.Add(MoveDirection.Left);
        directionPossibilities.Add(MoveDirection.Right);

        Debug.Log("MoveRandomCube, emty cube, x: " + emptyCube.currentXIndex + ", y: " + emptyCube.currentYIndex);

        // Removes directions that point off the board from the gap. Example: a gap in the
        // bottom-right cell loses Down and Right, leaving Up and Left.
        if (emptyCube.currentYIndex == cubeSize - 1)
        {
            directionPossibilities.Remove(MoveDirection.Up);
        }
        else if (emptyCube.currentYIndex == 0)
        {
            directionPossibilities.Remove(MoveDirection.Down);
        }

        if (emptyCube.currentXIndex ==cubeSize - 1)
        {
            directionPossibilities.Remove(MoveDirection.Right);
        }
        else if (emptyCube.currentXIndex == 0)
        {
            directionPossibilities.Remove(MoveDirection.Left);
        }

        Debug.Log("MoveRandomCube, Possible directions: " + directionPossibilities.Count);

        GamePicPartScript targetCube = null;
        MoveDirection targetMoveDirection = MoveDirection.Down;

        bool isValidTargetCube = false;

        // Picks again until the neighbour is not the piece that just moved, so a scramble move
        // never undoes the one before it. The first call passes null, which accepts any neighbour.
        while (!isValidTargetCube)
        {
            int randomIndex = UnityEngine.Random.Range(0, directionPossibilities.Count);
            Debug.Log("MoveRandomCube, randomIndex: " + randomIndex);
            for (int i = 0; i < directionPossibilities.Count; i++)
            {
                Debug.Log("MoveRandomCube, directionPossibilities # " + i + ", " + directionPossibilities[i]);
            }
            MoveDirection randomDirection = (MoveDirection)directionPossibilities[randomIndex];

            // Each direction names the side of the gap where the neighbour sits; the neighbour
            // moves the opposite way into the gap.
            switch (randomDirection)
            {
                case MoveDirection.Up:
                    targetCube = GameData.picParts[emptyCube.currentXIndex, emptyCube.currentYIndex + 1].GetComponent<GamePicPartScript>();
                    targetMoveDirection = MoveDirection.Down;
                    break;
                case MoveDirection.Down:
                    targetCube = GameData.picParts[emptyCube.currentXIndex, emptyCube.currentYIndex - 1].GetComponent<GamePicPartScript>();
                    targetMoveDirection = MoveDirection.Up;
                    break;
                case MoveDirection.Left:
                    targetCube = GameData.picParts[emptyCube.currentXIndex - 1, emptyCube.currentYIndex].GetComponent<GamePicPartScript>();
                    targetMoveDirection = MoveDirection.Right;
                    break;
                case MoveDirection.Right:
                    targetCube = GameData.picParts[emptyCube.currentXIndex + 1, emptyCube.currentYIndex].GetComponent<GamePicPartScript>();
                    targetMoveDirection = MoveDirection.Left;
                    break;
            }
            isValidTargetCube = targetCube != lastMovingPart;
        }

        Debug.Log("MoveRandomCube, taget cube, x: " + targetCube.currentXIndex + ", y: " + targetCube.currentYIndex);
        Debug.Log("MoveRandomCube, targetMoveDirection:" + targetMoveDirection);
        targetCube.moveCube(targetMoveDirection);
    }
    /// <summary>
    /// Gives the direction the piece at (cubeX, cubeY) must move to reach the gap. Example: piece
    /// (1, 2) with the gap at (2, 2) gives Right. If the piece is not next to the gap, the result
    /// keeps the default None.
    /// </summary>
    public MoveCubeDetails getMoveDirection(int cubeX, int cubeY)
    {
        MoveCubeDetails result = new MoveCubeDetails();
        GamePicPartScript emptyCube = findEmptyCube();
        GamePicPartScript gamePicPartScript = GameData.picParts[cubeX, cubeY].GetComponent<GamePicPartScript>();

        Debug.Log("getMoveDirection, emty cube, x: " + emptyCube.currentXIndex + ", y: " + emptyCube.currentYIndex);
        Debug.Log("gamePicPartScript, cube, x: " + gamePicPartScript.currentXIndex + ", y: " + gamePicPartScript.currentYIndex);

        if (emptyCube.currentYIndex == gamePicPartScript.currentYIndex)
        {
            if (emptyCube.currentXIndex == gamePicPartScript.currentXIndex + 1)
            {
                result.moveDirection = MoveDirection.Right;
            }
            else if (emptyCube.currentXIndex + 1 == gamePicPartScript.currentXIndex)
            {
                result.moveDirection = MoveDirection.Left;
            }
        }

        if (emptyCube.currentXIndex == gamePicPartScript.currentXIndex)
        {
            if (emptyCube.currentYIndex == gamePicPartScript.currentYIndex + 1)
            {
                result.moveDirection = MoveDirection.Up;
            }
            else if (emptyCube.currentYIndex + 1 == gamePicPartScript.currentYIndex)
            {
                result.moveDirection = MoveDirection.Down;
            }
        }

        return result;
    }
    bool checkIfGameFinished()
    {
        Debug.Log("Check game Finished");
        bool gameFinished = true;
        for (int x = 0; x < cubeSize; x++)
        {
            if (!gameFinished)
            {
                break;
            }

            for (int y = 0; y < cubeSize; y++)
            {
                GamePicPartScript gamePicPartScript = GameData.picParts[x, y].GetComponent<GamePicPartScript>();
                // Since slots are indexed by current cell, the board is solved only if every slot
                // holds the piece that was made for it.
                if (gamePicPartScript.originalXIndex != x || gamePicPartScript.originalYIndex != y)
                {
                    gameFinished = false;
                    break;
                }
            }
        }
        if (gameFinished)
        {
            Debug.Log("Game Is Finished");
            mSoundManagerScript.playSound(mSoundManagerScript.sound_successScreenSound);
            currentLevelData.finished = true;
            int numOfStars = calculateNumOfStarsForLevel();
            currentLevelData.numOfStarsOfLastLevel = numOfStars;
            // numOfStarsOfLastLevel records this round's result; numOfStars keeps the best result
            // so far.
            if (currentLevelData.numOfStars < numOfStars)
            {
                currentLevelData.numOfStars = numOfStars;
            }
            for (int x = 0; x < cubeSize; x++)
            {
                for (int y = 0; y < cubeSize; y++)
                {
                    GamePicPartScript gamePicPartScript = GameData.picParts[x, y].GetComponent<GamePicPartScript>();
                    // Only the gap piece gets the open effect, and all colliders are disabled so
                    // the solved board cannot be moved.
                    if(!gamePicPartScript.isOpen){
                        gamePicPartScript.showOpenEffect();
                    }
                    BoxCollider2D boxCollider = GameData.picParts[x, y].GetComponent<BoxCollider2D>();
                    boxCollider.enabled = false;

                }
            }

            // Unlocks the next level in the current world when levelIndex + 1 is below 9.
            if (currentLevelData.levelIndex + 1 < 9)
            {
                GameData.LevelData nextLevelData = manager.mCurrentWorldData.levels[currentLevelData.levelIndex + 1];
                Debug.Log("Level " + nextLevelData.levelIndex + " is now open");
                nextLevelData.isLocked = false;
            }
            currentLevelData.lastGameWon = true;

            changeState(ElementState.Win);
        }

        return gameFinished;
    }
    /// <summary>
    /// Starts at 3 and loses one star for using numbers and at most one more for moves or time, so
    /// the result is at least 1. Halves use integer division: a limit of 25 gives 12, so 13 steps
    /// lose a star.
    /// </summary>
    int calculateNumOfStarsForLevel()
    {
        int numOfStars = 3;

        bool starLostForMovesOrTime = false;

        if (GameData.playerData.NumbersEnabled)
        {
            numOfStars--;
            Debug.Log("GameBoxScript, calculateNumOfStarsForLevel. One star less because was using numbers");
        }

        if (currentLevelData.movesLimit > 0){
            if(currentLevelData.numOfSteps > currentLevelData.movesLimit / 2){
                numOfStars --;
                starLostForMovesOrTime = true;
                Debug.Log("GameBoxScript, calculateNumOfStarsForLevel. One star less because number of moves");
            }
        }

        if(!starLostForMovesOrTime && currentLevelData.timeLimit > 0){
            if(currentLevelData.numOfSeconds > currentLevelData.timeLimit / 2){
                numOfStars --;
                starLostForMovesOrTime = true;
                Debug.Log("GameBoxScript, calculateNumOfStarsForLevel. One star less because of time");
            }
        }
        Debug.Log("GameBoxScript, calculateNumOfStarsForLevel. numOfStars = " + numOfStars);
        return numOfStars;
    }

    void changeState(ElementState newState)
    {
        // Entry actions run only on a real state change, so repeating the same state has no
        // effect.
        if (state != newState)
        {
            Debug.Log("GameBoxScript, changeState. OldState: " + state + ", New state: " + newState);
            state = newState;

            if (newState == ElementState.Playing)
            {
                for (int x = 0; x < cubeSize; x++)
                {
                    for (int y = 0; y < cubeSize; y++)
                    {
                        BoxCollider2D boxCollider = GameData.picParts[x, y].GetComponent<BoxCollider2D>();
                        GamePicPartScript gamePicPartScript = GameData.picParts[x, y].GetComponent<GamePicPartScript>();
                        if (gamePicPartScript.isOpen)
                        {
                            boxCollider.enabled = true;
                        }
                        else
                        {
                            boxCollider.enabled = false;
                        }
                    }
                }
                    // Clears the last-round star count when play begins; a win sets it again.
                    currentLevelData.numOfStarsOfLastLevel = 0;
                manager.showGameButtons(true);
            }
            else if (newState == ElementState.Win)
            {
                StartCoroutine("ShowWinEffect");
            }
            else if (newState == ElementState.MovesFeatureTutorial)
            {
                mTutorialText.text = string.Format(LangScript.getString("game_tutorial__move_tutorial"), currentLevelData.movesLimit);
                // The same background plate is reused for each tutorial, mirrored horizontally for
                // the time tutorial and vertically for the hint tutorial.
                mTutorialBKPlate.transform.localScale = new Vector3(1, 1, 1);
            }
            else if (newState == ElementState.TimeFeatureTutorial)
            {
                mTutorialText.text = string.Format(LangScript.getString("game_tutorial__timer_tutorial"), currentLevelData.timeLimit);
                mTutorialBKPlate.transform.localScale = new Vector3(-1, 1, 1);
            }
            else if (newState == ElementState.HintFeatureTutorial)
            {
                mTutorialText.text = string.Format(LangScript.getString("game_tutorial__hint_tutorial"));
                mTutorialBKPlate.transform.localScale = new Vector3(1, -1, 1);
                manager.showGameHintButton();
            }
        }
    }

    /// <summary>
    /// Plays the win particles and waits 3.5 seconds before reporting the win to the manager.
    /// </summary>
    IEnumerator ShowWinEffect()
    {
        manager.showGameButtons(false);
        endGameParticalSystem.Play();
        yield return new WaitForSeconds(3.5f);
        manager.gameFinished(true);
    }
    /// <summary>
    /// Hides the game buttons and reports a loss. Callers pause the game first.
    /// </summary>
    public void gameFailed()
    {
        manager.showGameButtons(false);
        manager.gameFinished(false);
    }

    public bool userAlreadyAppliedHint()
    {
        return mbHintUsed;
    }
    /// <summary>
    /// Closes the tutorial, sets the flag for the tutorial that was shown, then starts timing and
    /// scrambling the same way the countdown does when no tutorial is due.
    /// </summary>
    public void yesIsPressed()
    {
        mTutorialGameObject.SetActive(false);
        if (state == ElementState.MovesFeatureTutorial)
        {
            GameData.playerData.userControl.movesTutorialHasBeenShown = true;
        }
        else if (state == ElementState.TimeFeatureTutorial)
        {
            GameData.playerData.userControl.timerTutorialHasBeenShown = true;

        }else if (state == ElementState.HintFeatureTutorial)
        {
            GameData.hintTutorialHasBeenShown = true;

        }
        startGameTime = Time.time;
        updateTimeText(false);
        changeState(ElementState.StartScrumble);
        MoveRandomCube(null);
    }
    public bool isPlaying()
    {
        return state.Equals(ElementState.Playing);
    }

    //Canvas fix for Galaxy & G Pad
    IEnumerator WalkAroundForCanvasText(Canvas canvas)
    {
        yield return new WaitForSeconds(1);
        //Disable and enable canvas for fix
        canvas.enabled = false;
        canvas.enabled = true;
    }

    public enum MoveDirection
    {
        /// <summary>
        /// None is the default value, which getMoveDirection returns when the piece is not next to
        /// the gap.
        /// </summary>
        None = 0,
        Left = 1,
        Right = 2,
        Up = 3,
        Down = 4
    }
    public class MoveCubeDetails
    {
        public MoveDirection moveDirection;
    }
    /// <summary>
    /// One history entry: the piece that moved and the direction it moved in, which is all
    /// reverseCubesMovement needs to undo it.
    /// </summary>
    private class CubeMoveHistory
    {
        public GamePicPartScript cube;
        public bool isUserAction = false;
        public MoveDirection moveDirection = MoveDirection.Down;
    }
}
