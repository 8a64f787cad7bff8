/*
 * Renders one level tile of the selection grid and reports taps on it. setLevelData stores the
 * level record and redraws the tile. Locked tiles show the closed sprite with no stars and no
 * number, and open tiles show lit stars and a 1-based label. Pressing dims the tile and releasing
 * restores it; only an unlocked tile passes its level to the PlayByOrder manager found in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionBoxScript : MonoBehaviour {

    public Sprite levelOpen;
    public Sprite levelClosed;
    public Sprite starOff;
    public Sprite starOn;
    private GameData.LevelData mLevelData;
    private PlayByOrder manager;

	// Use this for initialization
	void Start () {
        manager = GameObject.FindObjectOfType<PlayByOrder>();

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void setLevelData(GameData.LevelData levelData)
    {
        mLevelData = levelData;
        updateState();
    }

    public void updateState()
    {
        // The three star children are looked up by name on every redraw, so the prefab must
        // contain them.
        GameObject star1GameObject = gameObject.transform.Find("lvlselectionFullStar1").gameObject;
        GameObject star2GameObject = gameObject.transform.Find("lvlselectionFullStar2").gameObject;
        GameObject star3GameObject = gameObject.transform.Find("lvlselectionFullStar3").gameObject;
        Text levelTextComp = gameObject.GetComponentInChildren<Text>();

        if (mLevelData.isLocked)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = levelClosed;
            star1GameObject.GetComponent<SpriteRenderer>().sprite = null;
            star2GameObject.GetComponent<SpriteRenderer>().sprite = null;
            star3GameObject.GetComponent<SpriteRenderer>().sprite = null;
            levelTextComp.text = string.Empty;
        }
        else
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = levelOpen;
            // Stars light by count: numOfStars 2 lights the first two and leaves the third off.
            star1GameObject.GetComponent<SpriteRenderer>().sprite = mLevelData.numOfStars > 0 ? starOn : starOff;
            star2GameObject.GetComponent<SpriteRenderer>().sprite = mLevelData.numOfStars > 1 ? starOn : starOff;
            star3GameObject.GetComponent<SpriteRenderer>().sprite = mLevelData.numOfStars > 2 ? starOn : starOff;
            // levelIndex is zero-based, so index 0 is shown as 1.
            levelTextComp.text = (mLevelData.levelIndex + 1).ToString();
        }
    }

    private void OnMouseDown()
    {
        Color col = GetComponent<Renderer>().material.color;
        // Half alpha gives pressed feedback until mouse-up sets it back to 1.
        col.a = 0.5f;
        GetComponent<Renderer>().material.color = col;
    }

    private void OnMouseUp()
    {
        Color col = GetComponent<Renderer>().material.color;
        col.a = 1f;
        GetComponent<Renderer>().material.color = col;
        if (!mLevelData.isLocked)
            manager.levelSelected(mLevelData);
    }
}
