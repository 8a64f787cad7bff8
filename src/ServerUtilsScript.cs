using UnityEngine;

/// <summary>
/// Marks the object that talks to the game's server; the game only looks it up.
/// </summary>
public class ServerUtilsScript : MonoBehaviour {
}
