/*
 * Drives an info panel that slides horizontally between a spot off-screen to the right and its
 * resting x of 0. Its button actions go to the scene's PlayByOrder manager or to the billing
 * singleton. Start localizes the child labels and parks the panel off-screen. After that, restart
 * and hide set a state that Update animates each frame using an eased progress counter. When an
 * exit finishes, the panel destroys itself if hide asked it to.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoBoxScript : MonoBehaviour
{
    private PlayByOrder manager;
    public float speed = 1.4f;
    private ElementState state = ElementState.Hidden;
    private bool mDestroyOnFinishHiding = false;
    /// <summary>
    /// Transition progress from 0 to 1. hide and restart reset it, and Update clamps it.
    /// </summary>
    private float stateCounter;
    private float screenWidth;

    private enum ElementState
    {
        Shown,
        Enter,
        Hidden,
        Exit
    };
    // Use this for initialization
    void Start()
    {
        manager = GameObject.FindObjectOfType<PlayByOrder>();

        screenWidth = SetResolution.width / 100f;
        // Parks the panel 1.5 screen widths to the right, so it starts hidden; a width of 800
        // gives screenWidth 8 and x = 12.
        float posX = screenWidth * 1.5f;
        gameObject.transform.localPosition = new Vector2(posX, gameObject.transform.localPosition.y);

        Text[] textObjects = gameObject.GetComponentsInChildren<Text>();
        for (int i = 0; i < textObjects.Length; i++)
        {
            // Labels are matched by child object name; a child with any other name keeps its
            // existing text.
            if (textObjects[i].name.Equals("AboutUsText"))
            {
                textObjects[i].text = LangScript.getString("info_window__UpperText");
            }
            if (textObjects[i].name.Equals("ResetGameDataText"))
            {
                textObjects[i].text = LangScript.getString("info_window__ResetGameDataText");
            }
            if (textObjects[i].name.Equals("RateUsText"))
            {
                textObjects[i].text = LangScript.getString("info_window__RateUsText");
            }
            if (textObjects[i].name.Equals("DevelopedByText"))
            {
                textObjects[i].text = LangScript.getString("info_window__DevelopedByText");
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(state == ElementState.Enter || state == ElementState.Exit)
        {
            // At speed 1.4 a full transition takes about 0.71 seconds.
            stateCounter += Time.deltaTime * speed;

            // Clamping to exactly 1 lets the equality test below detect the end of the transition.
            if (stateCounter > 1)
                stateCounter = 1;

            float multiplier;
            if (state == ElementState.Enter)
                multiplier = Transitions.transitionEaseOutBack(stateCounter);
            else
                multiplier = Transitions.transitionEaseOutBack(1 - stateCounter);

            // A multiplier of 0 gives the off-screen x, and a multiplier of 1 gives x = 0.
            float posX = (1-multiplier) * screenWidth * 1.5f;
            gameObject.transform.localPosition = new Vector2(posX, gameObject.transform.localPosition.y);

            if(stateCounter == 1)
            {
                if (state == ElementState.Enter)
                    state = ElementState.Shown;
                else if (state == ElementState.Exit)
                {
                    state = ElementState.Hidden;
                    if(mDestroyOnFinishHiding)
                        Destroy(gameObject);
                }
            }
        }
    }

    public void hide(bool destroyOnFinishHiding = false)
    {
        // The destroy flag is stored here and read only when the exit completes in Update.
        mDestroyOnFinishHiding = destroyOnFinishHiding;
        stateCounter = 0;
        state = ElementState.Exit;
    }

    public void restart()
    {
        stateCounter = 0;
        state = ElementState.Enter;
    }

    public void clearData()
    {
        manager.clearDataRequest();
    }

    public void rateUs()
    {
        manager.GoToRateLink();
    }

    public void restorePurchase()
    {
        BillingManager.instance.restoreTransactions();
    }
}
