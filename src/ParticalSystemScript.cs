using UnityEngine;

public class ParticalSystemScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Renders on the Foreground layer at order 30 so the particles draw above other sprites.
        GetComponent<Renderer>().sortingLayerName = "Foreground";
        GetComponent<Renderer>().sortingOrder = 30;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
