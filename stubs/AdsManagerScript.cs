// Stand-in for the ad service: an ad is always ready, no video plays, and every video reports
// Finished unless a test has set another result.
using System;
using UnityEngine;

public enum ShowResult { Finished, Skipped, Failed }

public class AdsManagerScript : MonoBehaviour
{
    private static AdsManagerScript s_Instance;

    /// <summary>What the next videos report; only tests change it.</summary>
    public ShowResult result = ShowResult.Finished;

    public static AdsManagerScript instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<AdsManagerScript>();
            }
            return s_Instance;
        }
    }

    public bool isAddReady()
    {
        return true;
    }

    public void showVideoAd(Action<ShowResult> callback)
    {
        callback(result);
    }
}
