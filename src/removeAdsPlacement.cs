/*
 * A remove-ads button that fades its mesh and text in on show and out on hide. It starts the
 * remove-ads purchase when tapped while fully shown. It starts invisible and destroys itself once
 * BillingManager reports that ads are removed, checking at Start and again whenever the
 * billing-ready event fires while the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class removeAdsPlacement : MonoBehaviour
{
    private enum ButtonState
    {
        Enter,
        Shown,
        Exit,
        Hidden
    }

    public float speed = 4f;

    private ButtonState state = ButtonState.Hidden;
    private float progress;

    private Text mText;

    private UnityAction eventsListener;

    void Start()
    {
        // Mesh and text start fully transparent to match the initial Hidden state.
        Color meshColor = gameObject.GetComponentInChildren<Renderer>().material.color;
        meshColor.a = 0;
        gameObject.GetComponentInChildren<Renderer>().material.color = meshColor;

        mText = GetComponentInChildren<Text>();
        Color textColor = mText.color;
        textColor.a = 0;
        mText.color = textColor;

        // Before billing is initialized the flag is still false, so the event listener covers a
        // later result.
        CheckEnabled();
    }

    void Update()
    {
        if ((state == ButtonState.Enter) || (state == ButtonState.Exit))
        {
            if (progress < 1)
            {
                progress += Time.deltaTime * speed;

                // val is the text alpha for a finished fade and is replaced by the eased value
                // while the fade runs; the mesh alpha follows progress linearly instead.
                float val = (state == ButtonState.Enter) ? 1 : 0;
                Color meshColor = gameObject.GetComponentInChildren<Renderer>().material.color;

                // At speed 4 a fade takes 0.25 s. On completion the state settles to Shown or
                // Hidden and both alphas snap to 1 or 0.
                if (progress >= 1 || progress == 1)
                {
                    progress = 1;

                    if (state == ButtonState.Enter)
                    {
                        state = ButtonState.Shown;
                        meshColor.a = 1;
                        gameObject.GetComponentInChildren<Renderer>().material.color = meshColor;
                    }
                    else
                    {
                        state = ButtonState.Hidden;
                        meshColor.a = 0;
                        gameObject.GetComponentInChildren<Renderer>().material.color = meshColor;
                    }
                }
                else
                {
                    if (state == ButtonState.Enter)
                    {
                        val = Transitions.transitionEaseOut(progress);
                        meshColor.a = progress;
                        gameObject.GetComponentInChildren<Renderer>().material.color = meshColor;
                    }
                    else if (state == ButtonState.Exit)
                    {
                        meshColor.a = 1 - progress;
                        val = Transitions.transitionEaseOut(1 - progress);
                    }
                }

                gameObject.GetComponentInChildren<Renderer>().material.color = meshColor;
                Color textColor = mText.color;
                textColor.a = val;
                mText.color = textColor;
            }
        }
    }

    void OnEnable()
    {
        eventsListener = new UnityAction(BillingReadyTriggerFunction);
        EventManagerScript.StartListening(EventManagerScript.EVENT__BILLING_MANAGER_READY, eventsListener);
    }

    void OnDisable()
    {
        // Removing the same delegate that OnEnable added stops a disabled or destroyed button from
        // receiving the event.
        EventManagerScript.StopListening(EventManagerScript.EVENT__BILLING_MANAGER_READY, eventsListener);
        eventsListener = null;
    }

    void BillingReadyTriggerFunction()
    {
        CheckEnabled();
    }

    private void CheckEnabled()
    {
        if (BillingManager.instance.hasUserRemovedAds)
        {
            Destroy(gameObject);
        }
    }

    void OnMouseUp()
    {
		// Taps during a fade or while hidden are ignored. The purchase result goes to PlayByOrder
		// through BillingManager, not to this button.
		if (state == ButtonState.Shown) {
			BillingManager.instance.startBilling(AppConfigurationScript.IN_APP__REMOVE_ADS);
		}
    }

    public void hide()
    {
        progress = 0;
        state = ButtonState.Exit;
    }

    public void show()
    {
        progress = 0;
        state = ButtonState.Enter;
    }
}
