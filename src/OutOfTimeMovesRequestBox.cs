/*
 * Shows a popup that either offers extra moves or time for energy, or reports a skipped ad, an ad
 * error, a failed purchase or a failed share. Start caches the child labels by name, the
 * scene-wide black overlay renderer and the ButtonsLayer object, then fills in the texts. setType
 * switches the mode and refills the texts. updateText picks the wording and button visibility for
 * each mode, and every refill schedules a canvas toggle one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutOfTimeMovesRequestBox : ButtonPopup {

    /// <summary>
    /// Public, so the mode can also be set in the Inspector; Start renders whichever value it
    /// holds.
    /// </summary>
    public ScreenType screenType;

    public enum ScreenType
    {
        AskForMoves,
        AskForTime,
        SkippedAdd,
        PurchaseFailed,
        ShareFailed,
        AdError
    }

    private SpriteRenderer mBlackOverlaySpriteRenderer;
    private Text mFailText;
    private Text mLineText;
    private Text mHeaderText;
    private GameObject mButtonsGameObject;
    private PlayByOrder mManager;
    private Canvas mCanvas;
    // Use this for initialization
    void Start()
    {
        mManager = GameObject.FindObjectOfType<PlayByOrder>();
        mCanvas = GetComponentInChildren<Canvas>();
        mBlackOverlaySpriteRenderer = GameObject.Find("BlackOverlayGameObject").GetComponentInChildren<SpriteRenderer>();
        Text[] texts = gameObject.GetComponentsInChildren<Text>();
        for (int i = 0; i < texts.Length; i++)
        {
            // Labels are matched by exact object name.
            if (texts[i].name == "LineText")
            {
                mLineText = texts[i];
            }
            else if (texts[i].name == "FailText")
            {
                mFailText = texts[i];
            }
            else if (texts[i].name == "HeaderText")
            {
                mHeaderText = texts[i];
            }
        }

        mButtonsGameObject = GameObject.Find("ButtonsLayer");
        updateText();
    }

    private void restart()
    {
        // The sound plays before the base popup restarts, and the texts are refilled after it.
        mSoundManagerScript.playSound(mSoundManagerScript.sound_swosh);
        base.restart();
        updateText();
    }

    private void updateText()
    {
        if (screenType.Equals(ScreenType.AskForMoves))
        {
            // The bonus is the level's move limit times the energy rate, truncated by the int
            // cast: a limit of 25 at rate 0.5 gives 12.5, shown as +12.
            int screenMovesValue = (int)(mManager.mCurrentLevelData.movesLimit * GameData.playerData.energySystem.numOfMovesForEnergyRate);
            mButtonsGameObject.SetActive(true);
            // The fail label is cleared so an earlier failure message does not stay visible in the
            // offer view.
            mFailText.text = string.Empty;
            mLineText.text = "+"+ screenMovesValue.ToString() + " moves for:";
            mHeaderText.text = LangScript.getString("energy_request__more_moves");
        }
        else if(screenType.Equals(ScreenType.AskForTime))
        {
            int screenTimeValue = (int)(mManager.mCurrentLevelData.timeLimit * GameData.playerData.energySystem.numOfTimeForEnergyRate);
            mButtonsGameObject.SetActive(true);
            mFailText.text = string.Empty;
            mLineText.text = "+" + screenTimeValue.ToString() + " sec for:";
            mHeaderText.text = LangScript.getString("energy_request__more_time");
        }
        else if(screenType.Equals(ScreenType.SkippedAdd))
        {
            // Failure modes hide the purchase buttons and clear the offer line; the header text is
            // left as it was.
            mButtonsGameObject.SetActive(false);
            mFailText.text = "You skipped the ad :-(";
            mLineText.text = string.Empty;
        }
        else if (screenType.Equals(ScreenType.AdError))
        {
            mButtonsGameObject.SetActive(false);
            mFailText.text = "Ad show error :-(";
            mLineText.text = string.Empty;
        }
        else if (screenType.Equals(ScreenType.PurchaseFailed))
        {
            mButtonsGameObject.SetActive(false);
            mFailText.text = "Purchase failed :-(";
            mLineText.text = string.Empty;
        }
        else if (screenType.Equals(ScreenType.ShareFailed))
        {
            mButtonsGameObject.SetActive(false);
            mFailText.text = "Share action failed :-(";
            mLineText.text = string.Empty;
        }

        // Invoke schedules the method by name, so it must match WalkAroundForCanvasText exactly.
        Invoke("WalkAroundForCanvasText", 1f);
    }

    private void hideBlackOverlay()
    {
        Color c = mBlackOverlaySpriteRenderer.material.color;
        c.a = 0;
        mBlackOverlaySpriteRenderer.material.color = c;
    }

    private void showBlackOverlay()
    {
        Color c = mBlackOverlaySpriteRenderer.material.color;
        c.a = 1;
        mBlackOverlaySpriteRenderer.material.color = c;
    }

    /// <summary>
    /// Relies on the references cached in Start, because updateText writes to them directly.
    /// </summary>
    public void setType(ScreenType type)
    {
        screenType = type;
        updateText();
    }

    public ScreenType getScreenType()
    {
        return screenType;
    }

    private void WalkAroundForCanvasText()
    {
        // Turns the canvas off and straight back on, leaving it enabled.
        mCanvas.enabled = false;
        mCanvas.enabled = true;
    }
}
