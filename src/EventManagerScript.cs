/*
 * Routes parameterless notifications by string name: StartListening attaches a callback to the
 * UnityEvent stored under that name, and TriggerEvent invokes every callback attached to it. The
 * dictionary lives on one scene component, which the static instance property finds on first use
 * and prepares through Init. A listener and a trigger only meet if they pass exactly the same
 * string, which is why the names are kept as shared constants.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManagerScript : MonoBehaviour
{
    public const string EVENT__ENERGY_SYSTEM__CHANGE = "event_evergySystem_change";

    public const string EVENT__SHARE_ACTION_FAILED = "event_shareActionFailed";
    public const string EVENT__SHARE_ACTION_SUCCEED = "event_shareActionSucceed";
    public const string EVENT__BILLING_MANAGER_READY = "event_billingManagerReady";

    private Dictionary<string, UnityEvent> eventDictionary;

    static private EventManagerScript eventManager;

    public static EventManagerScript instance
    {
        get
        {
            // Unity's overloaded bool test also treats a destroyed component as missing, so a
            // destroyed manager triggers a fresh scene search.
            if (!eventManager)
            {
                eventManager = FindObjectOfType(typeof(EventManagerScript)) as EventManagerScript;

                if (!eventManager)
                {
                    // With no component in the scene, instance returns null.
                    Debug.LogError("There needs to be one active EventManagerScript script on a GameObject in your scene.");
                }
                else
                {
                    eventManager.Init();
                }
            }

            return eventManager;
        }
    }

    void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
    }

    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        // The first listener for a name creates its UnityEvent; later listeners for the same name
        // are appended to it.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        // Reads the cached field instead of instance, so when no manager was found or it was
        // destroyed, nothing is searched and nothing is logged.
        if (eventManager == null) return;

        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;
        // A name that never had a listener does nothing. A name whose listeners were all removed
        // keeps its entry and invokes an empty event.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}
