/*
 * Builds a 3-by-3 grid of level tiles for the manager's current world and slides the whole grid in
 * and out horizontally. Start instantiates the nine tiles from the LevelSelectionBox resource and
 * parks the grid off-screen. restart refreshes every tile and the world title from the current
 * world data, then slides the grid in; hide slides it out. Update animates whichever transition is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionScript : MonoBehaviour {

    private enum ElementState
    {
        Idle,
        Enter,
        Exit
    };

    private GameObject[] levels;
    private PlayByOrder manager;
    private ElementState state = ElementState.Idle;
    public float speed = 1.4f;
    private float stateCounter;
    private float screenWidth;
    // Use this for initialization
    void Start () {
        manager = GameObject.FindObjectOfType<PlayByOrder>();
        // Exactly nine tiles are made, so the current world's levels list needs at least nine
        // entries.
        levels = new GameObject[9];
        GameObject levelSelectionBoxPrefab = (GameObject)Resources.Load("LevelSelectionBox");

        screenWidth = SetResolution.width / 100f;
        float posX = screenWidth * 1.5f;
        gameObject.transform.localPosition = new Vector2(posX, gameObject.transform.localPosition.y);
        for (int i =  0; i < 9; i++)
        {
            levels[i] = Instantiate(levelSelectionBoxPrefab);
            levels[i].transform.parent = gameObject.transform;
            levels[i].transform.localScale = Vector2.one;
            GameData.LevelData levelData = manager.mCurrentWorldData.levels[i];
            LevelSelectionBoxScript levelSelectionBoxScript = levels[i].GetComponent<LevelSelectionBoxScript>();
            levelSelectionBoxScript.setLevelData(levelData);

            // Spacing is the tile's rendered size plus 10 percent, read after its scale has been
            // set.
            float xVal = levels[i].GetComponent<Renderer>().bounds.size.x * 1.1f;
            float yVal = levels[i].GetComponent<Renderer>().bounds.size.y * 1.1f;
            // i % 3 gives columns 0, 1, 2, which shift to -1, 0, 1 tile widths around the grid
            // center.
            float x = (i % 3 - 1) * xVal;
            // With yVal 1, row 0 lands at 0.75, row 1 at -0.25 and row 2 at -1.25.
            float y = -(i / 3) * yVal - yVal / 4f;
            y += yVal;
            levels[i].transform.localPosition = new Vector2(x, y);
        }
    }

    // Update is called once per frame
    void Update () {
	    if(state != ElementState.Idle)
        {
            stateCounter += Time.deltaTime * speed;

            if (stateCounter > 1)
                stateCounter = 1;

            float multiplier;
            if (state == ElementState.Enter)
                multiplier = Transitions.transitionEaseOutBack(stateCounter);
            else
                multiplier = Transitions.transitionEaseOutBack(1 - stateCounter);

            float posX = (1 - multiplier) * screenWidth*1.5f;
            gameObject.transform.localPosition = new Vector2(posX, gameObject.transform.localPosition.y);

            // Only Exit returns to Idle. A finished Enter keeps Update running, holding the grid
            // at x = 0 with progress pinned at 1.
            if (stateCounter == 1 && state == ElementState.Exit)
            {
                state = ElementState.Idle;
            }
        }
    }

    public void hide()
    {
        stateCounter = 0;
        state = ElementState.Exit;
    }

    public void restart()
    {
        // Uses the tiles built in Start, so restart must be called after Start.
        for (int i = 0; i < 9; i++)
        {
            LevelSelectionBoxScript levelSelectionBoxScript = levels[i].GetComponent<LevelSelectionBoxScript>();
            GameData.LevelData levelData = manager.mCurrentWorldData.levels[i];
            levelSelectionBoxScript.setLevelData(levelData);
        }
        Text worldTextComp = gameObject.GetComponentInChildren<Text>();
        worldTextComp.text = GameData.getWorldName(manager.mCurrentWorldData.worldIndex);
        
        stateCounter = 0;
        state = ElementState.Enter;
    }
}
