/*
 * Builds a horizontal strip of six world boxes for the current difficulty, which the player can
 * drag sideways or tap on the centred box to pick a world. Dragging moves the strip directly. On
 * release, a longer move snaps the strip to the nearest box with an eased transition, and a short
 * move counts as a tap on the box at mCurrentIndex. restart and hide start an enter or exit slide
 * that Update plays, and mCurrentIndex is kept in step with lastSelectedWorld.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WorldSelectionScript : MonoBehaviour
{
    private enum ElementState
    {
        Idle,
        Enter,
        Exit
    }

    public float speed = 1.4f;

    private GameObject[] worlds;

    private Vector3 offset;
    private float elementWidth;

    private PlayByOrder manager;
    private ElementState state;
    private float stateCounter;

    private float startX;
    private float transitionIndex = 1;
    private float transitionStartX;
    private float transitionEndX;

    private Vector3 mStartDragPosition;
    private int mCurrentIndex;

    private float screenWidth;
    private float selectionBoxWidth;

    void Start ()
    {
        manager = FindObjectOfType<PlayByOrder>();

        screenWidth = SetResolution.width / 100f;
        worlds = new GameObject[6];
        GameObject worldSelectionBoxPrefab = (GameObject)Resources.Load("WorldSelectionBox");

        for (int i = 0; i < 6; i++)
        {
            worlds[i] = Instantiate(worldSelectionBoxPrefab);
            worlds[i].transform.parent = gameObject.transform;
            worlds[i].transform.localScale = Vector2.one;

            GameData.WorldData worldData = GameData.playerData.worldsData[GameData.playerData.currentDifficaulty][i];
            WorldSelectionBoxScript worldSelectionBoxScript = worlds[i].GetComponent<WorldSelectionBoxScript>();
            worldSelectionBoxScript.setWorldData(worldData);

            // Spacing is 90% of the box's rendered height and is recomputed for each box; the last
            // box's value is the one kept.
            elementWidth = worlds[i].GetComponent<Renderer>().bounds.size.y * 0.9f;
            float xPos = i * elementWidth;
            worlds[i].transform.localPosition = new Vector2(xPos, 0);
        }

        // selectionBoxWidth is assigned only below and is still 0 here, so the strip starts at x =
        // screenWidth.
        float startCenterPosition = (mCurrentIndex * selectionBoxWidth) + screenWidth;
        transform.localPosition = new Vector2(startCenterPosition, transform.localPosition.y);

        //Collider settings
        float centerOffset = ((worlds.Length * elementWidth) / 2) - (elementWidth / 2);

        selectionBoxWidth = elementWidth;
        Debug.Log("selectionBoxWidth: " + selectionBoxWidth);
        gameObject.GetComponent<BoxCollider2D>().size = new Vector2((worlds.Length * elementWidth), gameObject.GetComponent<BoxCollider2D>().size.y);
        gameObject.GetComponent<BoxCollider2D>().offset = new Vector2(centerOffset, 0);
    }

    void OnMouseDown()
    {
        // Only the screen x is used, so dragging is horizontal. The offset keeps the grab point
        // fixed relative to the strip rather than jumping the strip's origin to the pointer.
        offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 0));

        Vector3 mousePoint = new Vector3(Input.mousePosition.x, 0, 0);
        mStartDragPosition = Camera.main.ScreenToWorldPoint(mousePoint) + offset;

        // Stops any running snap so that Update does not fight the drag.
        transitionIndex = 1;
    }

    void OnMouseDrag()
    {
        Vector3 mousePoint = new Vector3(Input.mousePosition.x, 0, 0);
        Vector3 curPosition = Camera.main.ScreenToWorldPoint(mousePoint) + offset;

        transform.position = curPosition;
    }

    void OnMouseUp()
    {
        Vector3 mousePoint = new Vector3(Input.mousePosition.x, 0, 0);
        Vector3 curPosition = Camera.main.ScreenToWorldPoint(mousePoint) + offset;
        transform.position = curPosition;

        float moveDiff = Mathf.Abs(curPosition.x - mStartDragPosition.x);

        // A move shorter than 1/40 of a box width counts as a tap.
        bool goDrag = moveDiff > (elementWidth / 40);

        if (goDrag)
        {
            // Finds the box nearest the centre as (int)-((x - w/2)/w). With w = 2 and x = -3.2
            // this gives (int)2.1 = 2, so the strip snaps to -4; with x = 3 it gives -1, which is
            // clamped to 0.
            mCurrentIndex = (int)-((gameObject.transform.localPosition.x - (elementWidth / 2)) / elementWidth);

            if (mCurrentIndex >= worlds.Length) mCurrentIndex = worlds.Length - 1;
            else if (mCurrentIndex < 0) mCurrentIndex = 0;

            transitionIndex = 0;
            transitionStartX = gameObject.transform.localPosition.x;
            transitionEndX = -(mCurrentIndex) * elementWidth;
        }
        else
        {
            Vector3 tapPoint = new Vector3(Input.mousePosition.x, 0, 0);
            Vector3 tapPosition = Camera.main.ScreenToWorldPoint(tapPoint);

            Debug.Log("tapPosition.x: " + tapPosition.x + ", elementWidth / 2: " + (elementWidth / 2));

            GameData.WorldData worldData = GameData.playerData.worldsData[GameData.playerData.currentDifficaulty][mCurrentIndex];
            
            // A tap selects only if it lands within half a box of world x = 0 and the world at
            // mCurrentIndex is unlocked. The box acted on is always the one at mCurrentIndex.
            if ((tapPosition.x > -elementWidth / 2) && (tapPosition.x < elementWidth / 2) && !worldData.isLocked)
            {
                Debug.Log("Selected world: " + mCurrentIndex);
                GameData.playerData.lastSelectedWorld = mCurrentIndex;

                WorldSelectionBoxScript worldSelectionBoxScript = worlds[mCurrentIndex].GetComponent<WorldSelectionBoxScript>();
                worldSelectionBoxScript.showPressEffect();

                manager.worldSelected(worldData);
            }
        }
    }

    void Update()
    {
        // transitionIndex runs from 0 to 1 at speed per second, so with speed 1.4 a snap takes
        // about 0.71 s, eased from transitionStartX to transitionEndX.
        if (transitionIndex < 1)
        {
            transitionIndex += Time.deltaTime * speed;

            if (transitionIndex > 1 || transitionIndex == 1)
            {
                transitionIndex = 1;
            }

            float t = Transitions.transitionEaseOutBack(transitionIndex);
            float pos = (transitionEndX - transitionStartX) * t + transitionStartX;
            gameObject.transform.localPosition = new Vector2(pos, 0);
        }

        if (state != ElementState.Idle)
        {
            stateCounter += Time.deltaTime * speed;

            if (stateCounter > 1)
            {
                stateCounter = 1;
            }

            float val;

            if (state == ElementState.Enter)
            {
                val = Transitions.transitionEaseOutBack(stateCounter);
            }
            else
            {
                val = Transitions.transitionEaseOutBack(1 - stateCounter);
            }

            // Enter raises val from 0 to 1, sliding the strip from startX + startCenterPosition to
            // startX. Exit runs the curve backwards, sliding from startX out by that offset.
            float startCenterPosition = (mCurrentIndex * selectionBoxWidth) + screenWidth;
            float pos = ((1 - val) * startCenterPosition) + startX;
            transform.localPosition = new Vector2(pos, transform.localPosition.y);

            if (stateCounter == 1)
            {
                state = ElementState.Idle;
            }
        }
    }

    public void hide()
    {
        startX = gameObject.transform.position.x;
        stateCounter = 0;

        state = ElementState.Exit;
    }

    public void restartOnWorld(int worldIndex, bool showEffect)
    {
        // Both values are set before restart, which reads lastSelectedWorld.
        mCurrentIndex = GameData.playerData.lastSelectedWorld = worldIndex;
        restart();

        if (showEffect)
        {
            WorldSelectionBoxScript worldSelectionBoxScript = worlds[GameData.playerData.lastSelectedWorld].GetComponent<WorldSelectionBoxScript>();
            worldSelectionBoxScript.showWorldUnlockedEffect();
        }
    }

    public void restart()
    {
        mCurrentIndex = GameData.playerData.lastSelectedWorld;
        // Puts the selected box at local x 0; for example, world 3 with width 2 gives -6. Each
        // box's data is then reapplied for the current difficulty.
        startX = -(GameData.playerData.lastSelectedWorld * selectionBoxWidth);

        for (int i = 0; i < worlds.Length; i++)
        {
            GameData.WorldData worldData = GameData.playerData.worldsData[GameData.playerData.currentDifficaulty][i];

            WorldSelectionBoxScript worldSelectionBoxScript = worlds[i].GetComponent<WorldSelectionBoxScript>();
            worldSelectionBoxScript.setWorldData(worldData);
        }

        stateCounter = 0;
        state = ElementState.Enter;
    }
}
