/*
 * Spawns random cloud prefabs under the "all" object at this object's x position, again and again
 * at random intervals. Each frame it scrolls them left and destroys those that are fully past the
 * left screen edge. The clouds and cloudsSize lists are parallel: every insert and removal touches
 * the same index in both, so each cloud keeps its scale.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class SpawnCloudsScript : MonoBehaviour {
	public GameObject[] cloudsElements;
	public float timeRange = 3f;
	public float speed = 1.4f;

	private GameObject mAllLayer;
	
	/// <summary>
	/// Half of width/100, e.g. a width of 1280 gives 6.4.
	/// </summary>
	float halfScreenWidth = SetResolution.width / 200f;
	float screenHeight = SetResolution.height / 100f;
	List<GameObject> clouds = new List<GameObject>();
	List<float> cloudsSize = new List<float>();

	// Use this for initialization
	void Start () {
		mAllLayer = GameObject.Find("all");
		Spawn();
	}
	
	// Update is called once per frame
	void Update () {
		for (int i = 0; i < clouds.Count; i++)
		{
			GameObject cloud = clouds[i];
			float size = cloudsSize[i];
			// Smaller clouds drift slower, which gives a depth effect: at size 0.5 and speed 1.4 a
			// cloud moves 0.7 units per second.
			cloud.transform.position = new Vector3(cloud.transform.position.x - Time.deltaTime * speed * size, cloud.transform.position.y, 10);
		}

		for (int i = 0; i < clouds.Count; i++)
		{
			GameObject cloud = clouds[i];
			// The cloud's right edge (centre plus half its rendered width) is past the left edge,
			// so it is fully out of view.
			if (cloud.transform.position.x + cloud.GetComponent<Renderer>().bounds.size.x/2  < -halfScreenWidth)
			{
				Destroy(cloud.gameObject);
				cloudsSize.RemoveAt(i);
				clouds.Remove(cloud);
				// After a removal, the next cloud shifts into index i. Stepping back rechecks it;
				// at index 0 it is checked on the next frame.
				if (i > 0) {
					i--;
				}
			}
		}
	}

	void Spawn() {
		// A height of 720 gives 7.2, so the y offset lies between -0.72 and 0.36.
		Vector3 spawnPosition = new Vector3(transform.position.x, transform.position.y + Random.Range(-screenHeight/10, screenHeight/20), 10) ; 
		GameObject cloudObj = (GameObject)Instantiate(cloudsElements[Random.Range(0, cloudsElements.Length)], spawnPosition, Quaternion.identity);
		cloudObj.transform.parent = mAllLayer.transform;
		// The float overload applies, so this gives a scale in [0.5, 1]. The same value also
		// scales drift speed in Update.
		float size = Random.Range(0.5f, 1);
		cloudObj.transform.localScale = new Vector2(size, size);
		cloudObj.GetComponent<Renderer>().sortingOrder = 3;
		clouds.Insert(0, cloudObj);
		cloudsSize.Insert(0, size);
		// Each call schedules the next one. With the defaults the delay falls between 2.8 and 3
		// seconds.
		Invoke("Spawn", Random.Range(speed*2, timeRange));
	}
}
