/*
 * Builds every object and prefab the game scripts look up, then hands over to Player.Load. Build
 * makes the camera and sound, the manager object and the menu screens, then calls helpers for the
 * game box, the finish and failed panels and the popups. The private helpers share the routine
 * work: naming, parenting, positioning, blank sprites, text labels and button behaviour. Objects
 * that scripts fetch with GameObject.Find or Transform.Find get their names here. Prefabs are
 * registered by name so that Resources.Load can return them.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds in code the scene and the prefabs that the scripts look up by name, then
/// loads the scene. Every sprite is blank, of a plain size in pixels (100 pixels a unit).
/// </summary>
public static class Scene
{
    public static void Build()
    {
        Player.Reset();

        GameObject camera = Make("Main Camera", null, 0, 0);
        camera.AddComponent<Camera>();
        SoundManager sound = camera.AddComponent<SoundManager>();
        // GetFields without binding flags yields the public fields. Each one typed AudioClip gets
        // a clip named after the field, so a sound such as sound_buttonClickSound, which
        // ButtonPopup plays, is not null.
        foreach (FieldInfo field in typeof(SoundManager).GetFields())
        {
            if (field.FieldType == typeof(AudioClip)) field.SetValue(sound, new AudioClip { name = field.Name });
        }
        camera.AddComponent<AudioSource>();
        Make("all", null, 0, 0).AddComponent<AudioSource>().clip = new AudioClip { name = "music" };

        // PlayByOrder's Awake fetches EnergySystemUtilsScript with GetComponent, so both
        // components must stay on this one object.
        GameObject manager = Make("GameManager", null, 0, 0);
        manager.AddComponent<PlayByOrder>();
        manager.AddComponent<EventManagerScript>();
        manager.AddComponent<BillingManager>();
        manager.AddComponent<EnergySystemUtilsScript>();
        manager.AddComponent<ServerUtilsScript>();
        manager.AddComponent<AdsManagerScript>();

        // The overlay is a child of its own holder object and covers 1080 by 1920 pixels, or 10.8
        // by 19.2 units. Alpha 0 leaves it invisible until a script changes its colour.
        SpriteRenderer overlay = Sprite(Make("BlackOverlay", Make("BlackOverlayGameObject", null, 0, 0), 0, 0), 1080, 1920);
        overlay.material.color = new Color(0, 0, 0, 0);

        GameObject difficultyScreen = Make("DifficultyLevelScreen", null, 0, 0);
        difficultyScreen.AddComponent<DifficultyLevelScreenScript>();
        foreach (string level in new[] { "Easy", "Medium", "Hard", "Extreme" })
        {
            // The names built here, DifficultyLevelBoxEasy to DifficultyLevelBoxExtreme, are the
            // cases PlayByOrder.buttonPressed matches. The difficulty numbers 0 to 3 come from
            // those cases, not from this array's order.
            GameObject box = Make("DifficultyLevelBox" + level, difficultyScreen, 0, 0);
            DifficultyLevelBoxScript boxScript = box.AddComponent<DifficultyLevelBoxScript>();
            boxScript.buttonUp = Sprite(box, 800, 300).sprite;
            boxScript.buttonDown = Blank(box.name + "Down", 800, 300);
            box.AddComponent<BoxCollider2D>();
            Sprite(Make("FinishedMark", box, 3.2f, 0.8f), 100, 100);
            // PlayByOrder.difficultySelected finds this child by the name LockImage. While its
            // SpriteRenderer is enabled, pressing the box starts billing instead of opening the
            // difficulty.
            Sprite(Make("LockImage", box, 3.2f, -0.5f), 100, 100);
            Label("DifficultyText", box, -1, 0.5f, "");
            Label("StarsText", box, -1, -0.6f, "");
        }

        GameObject worldSelection = Make("WorldSelection", null, 0, 0);
        worldSelection.AddComponent<WorldSelectionScript>();
        // The collider spans 1 by 7 units around the WorldSelection object's origin.
        worldSelection.AddComponent<BoxCollider2D>().size = new Vector2(1, 7);
        // Prefab registers the object by name for Resources lookup; the children added below
        // belong to that prefab.
        GameObject worldBox = Prefab("WorldSelectionBox");
        Sprite(worldBox, 700, 700);
        worldBox.AddComponent<WorldSelectionBoxScript>();
        Sprite(Make("LockWorld", worldBox, 0, 0), 200, 200);
        Sprite(Make("WorldSelectionStar", worldBox, -0.8f, -2.9f), 80, 80);
        Make("BackgroundPic", worldBox, 0, 0).AddComponent<SpriteRenderer>();
        Label("StarsText", worldBox, 0.4f, -2.9f, "");
        Label("WorldNameText", worldBox, 0, 2.9f, "");

        GameObject levelSelection = Make("LevelSelection", null, 0, 0);
        levelSelection.AddComponent<LevelSelectionScript>();
        Label("WorldNameText", levelSelection, 0, 5.5f, "");
        GameObject levelBox = Prefab("LevelSelectionBox");
        Sprite(levelBox, 250, 250);
        levelBox.AddComponent<BoxCollider2D>();
        LevelSelectionBoxScript levelBoxScript = levelBox.AddComponent<LevelSelectionBoxScript>();
        levelBoxScript.levelOpen = Blank("levelOpen", 250, 250);
        levelBoxScript.levelClosed = Blank("levelClosed", 250, 250);
        levelBoxScript.starOn = Blank("starOn", 50, 50);
        levelBoxScript.starOff = Blank("starOff", 50, 50);
        // Stars sit at x = (i - 2) * 0.7, which for i from 1 to 3 gives -0.7, 0 and 0.7 units, all
        // at y -0.9. Their renderers get no sprite here.
        for (int i = 1; i <= 3; i++) Make("lvlselectionFullStar" + i, levelBox, (i - 2) * 0.7f, -0.9f).AddComponent<SpriteRenderer>();
        Label("LevelNumberText", levelBox, 0, 0.2f, "");

        BuildGameBox();
        BuildPanels();

        GameObject energyBox = Make("EnergySystemBox", null, 0, 0);
        Sprite(energyBox, 500, 120);
        energyBox.AddComponent<BoxCollider2D>();
        energyBox.AddComponent<EnergySystemBoxScript>();
        Label("EnergyText", energyBox, -1.2f, 0, "99/99");
        Label("Time1Text", energyBox, 0.6f, 0.25f, "");
        Label("Time2Text", energyBox, 0.6f, -0.25f, "");
        Sprite(Make("green_plus", energyBox, 2.0f, 0), 80, 80);

        GameObject removeAds = Make("RemoveAdsButton", null, -4.0f, 7.4f);
        // The 2.4 by 0.8 unit collider matches the 240 by 80 pixel icon.
        removeAds.AddComponent<BoxCollider2D>().size = new Vector2(2.4f, 0.8f);
        Sprite(Make("RemoveAdsIcon", removeAds, 0, 0), 240, 80);
        Label("RemoveAdsText", removeAds, 0, 0, "Remove ads");
        removeAds.AddComponent<removeAdsPlacement>();

        GameObject cloud = Prefab("cloud");
        Sprite(cloud, 300, 150);
        // The spawner's only element is the registered cloud prefab.
        Make("clouds", null, 7, 5).AddComponent<SpawnCloudsScript>().cloudsElements = new[] { cloud };

        // PlayByOrder.Start finds these bar buttons with GameObject.Find, and its buttonPressed
        // dispatches on the same names, so a rename must happen on both sides.
        Button(Make("BackButton", null, -4.2f, -8.4f), 150, 150);
        Button(Make("HintButton", null, -1.2f, -8.4f), 150, 150);
        Button(Make("NumbersButton", null, 1.2f, -8.4f), 150, 150);
        Button(Make("SoundButton", null, 2.8f, -8.4f), 150, 150);
        Button(Make("InfoButton", null, 4.4f, -8.4f), 150, 150);

        BuildPopups();
        // Player.Load runs last, once every object and prefab above exists.
        Player.Load();
    }

    private static void BuildGameBox()
    {
        GameObject gameBox = Make("GameBox", null, 0, 0);
        gameBox.AddComponent<GameBoxScript>();
        // The tutorial group sits 3.6 units above the game box. PlayByOrder routes its
        // TutorialYesButton to GameBoxScript.yesIsPressed.
        GameObject tutorial = Make("TutorialGameObject", gameBox, 0, 3.6f);
        Sprite(Make("TutorialBKPlate", tutorial, 0, 0), 800, 250);
        Label("TutorialText", tutorial, -0.8f, 0, "");
        Button(Make("TutorialYesButton", tutorial, 3.4f, 0), 150, 150);
        GameObject counter = Make("CounterObj", gameBox, 0, 0);
        Label("CounterShadowText", counter, 0.05f, -0.05f, "");
        Label("CounterText", counter, 0, 0, "");
        GameObject particles = Make("WinParticles", gameBox, 0, 0);
        particles.AddComponent<ParticleSystem>();
        particles.AddComponent<Renderer>();
        particles.AddComponent<ParticalSystemScript>();
        foreach (string name in new[] { "TimeCounter", "MovesCounter" })
        {
            // TimeCounter goes to x 3.2 and MovesCounter to x -3.2, both at y 5.4. Each badge
            // carries its Canvas and Text on the same object as its sprite.
            GameObject badge = Make(name, gameBox, name == "TimeCounter" ? 3.2f : -3.2f, 5.4f);
            Sprite(badge, 200, 100);
            badge.AddComponent<Canvas>();
            badge.AddComponent<Text>();
        }
        Label("GameHeader", gameBox, 0, 6.8f, "");
        Sprite(Make("PuzzleSpaceFrame", gameBox, 0, -1), 600, 600);

        // The prefab is registered under the name GmaePicPart as it stands, so any lookup must use
        // exactly that string.
        GameObject picPart = Prefab("GmaePicPart");
        picPart.AddComponent<SpriteRenderer>();
        picPart.AddComponent<GamePicPartScript>();
        Label("NumberText", picPart, 0.5f, 0.5f, "");
    }

    private static void BuildPanels()
    {
        GameObject finish = Make("FinishGame", null, 0, 0);
        finish.AddComponent<FinishGameScript>();
        Label("FinishGameHeader", finish, 0, 5, "");
        for (int i = 1; i <= 3; i++)
        {
            // x = (i - 2) * 2 gives -2, 0 and 2. The middle star is raised to y 3.4, while the
            // outer two stay at y 3.
            GameObject star = Make("GameStar" + i, finish, (i - 2) * 2, i == 2 ? 3.4f : 3);
            Sprite(star, 150, 150);
            GameStarScript starScript = star.AddComponent<GameStarScript>();
            starScript.starEmptySprite = Blank("starEmpty", 150, 150);
            starScript.starFullSprite = Blank("starFull", 150, 150);
        }
        Label("Steps", finish, -2, 1, "");
        Label("Timer", finish, 2, 1, "");
        // These names are cases in PlayByOrder.buttonPressed: Retry restarts the level, Levels
        // returns to level selection, and Next moves on to the next level.
        Button(Make("FinishScreenRetryButton", finish, -2.5f, -2), 150, 150);
        Button(Make("FinishScreenLevelsButton", finish, 0, -2), 150, 150);
        Button(Make("FinishScreenNextButton", finish, 2.5f, -2), 150, 150);

        GameObject failed = Make("FailedGame", null, 0, 0);
        failed.AddComponent<FailedGameScript>();
        Label("HeaderText", failed, 0, 5, "");
        Label("MessageText", failed, 0, 3, "");
        Button(Make("FailedScreenRetryButton", failed, -1.5f, -2), 150, 150);
        Button(Make("FailedScreenLevelsButton", failed, 1.5f, -2), 150, 150);
    }

    private static void BuildPopups()
    {
        GameObject energyRequest = Popup("EnergyRequestBox", 900, 900);
        EnergyRequestBoxScript energyRequestScript = energyRequest.AddComponent<EnergyRequestBoxScript>();
        // The chained assignment makes the yes and movie fields share one sprite object for each
        // state.
        energyRequestScript.yesUpSprite = energyRequestScript.movieUpSprite = Blank("movieUp", 150, 150);
        energyRequestScript.yesDownSprite = energyRequestScript.movieDownSprite = Blank("movieDown", 150, 150);
        Label("TitleText", energyRequest, 0, 3, "");
        Label("MessageText", energyRequest, 0, 1.5f, "");
        Button(Make("YesButton", energyRequest, -2.5f, -2.5f), 150, 150);
        Button(Make("NoButton", energyRequest, 2.5f, -2.5f), 150, 150);
        // NextButton sits exactly where NoButton does, at (2.5, -2.5).
        Button(Make("NextButton", energyRequest, 2.5f, -2.5f), 150, 150);

        GameObject buyMore = Popup("BuyMoreEnergyBox", 900, 1000);
        buyMore.AddComponent<BuyMoreEnergyBoxScript>();
        Make("Canvas", buyMore, 0, 0).AddComponent<Canvas>();
        Label("FailText", buyMore, 0, 2.5f, "");
        Label("WhatAVideoDetailsText", buyMore, 0, 0.8f, "");
        GameObject buttons = Make("ButtonsLayer", buyMore, 0, 0);
        Button(Make("VideoButton", buttons, -2.5f, 0.8f), 150, 150);
        Button(Make("SmallPackButton", buttons, -2.5f, -1.5f), 150, 150);
        Button(Make("MediumPackButton", buttons, 0, -1.5f), 150, 150);
        Button(Make("HugePackButton", buttons, 2.5f, -1.5f), 150, 150);
        // Every popup's close button is named CloseButton. PlayByOrder.closePressed tells them
        // apart by which popup is open.
        Button(Make("CloseButton", buyMore, 3.8f, 4.2f), 100, 100);

        GameObject outOfMoves = Popup("OutOfTimeMovesRequestBox", 900, 900);
        outOfMoves.AddComponent<OutOfTimeMovesRequestBox>();
        Make("Canvas", outOfMoves, 0, 0).AddComponent<Canvas>();
        Label("HeaderText", outOfMoves, 0, 3, "");
        Label("LineText", outOfMoves, 0, 1.5f, "");
        Label("FailText", outOfMoves, 0, 0.5f, "");
        buttons = Make("ButtonsLayer", outOfMoves, 0, 0);
        Button(Make("EnergyBuyButton", buttons, -1.5f, -1.5f), 150, 150);
        Button(Make("PurchaseButton", buttons, 1.5f, -1.5f), 150, 150);
        Button(Make("CloseButton", outOfMoves, 3.8f, 3.8f), 100, 100);

        GameObject info = Popup("InfoBox", 900, 1100);
        info.AddComponent<InfoBoxScript>();
        Label("AboutUsText", info, 0, 4, "");
        Label("ResetGameDataText", info, -1, 2, "");
        Label("RateUsText", info, -1, 0, "");
        Label("DevelopedByText", info, 0, -4, "");
        Button(Make("ResetGameDataButton", info, 2.5f, 2), 150, 150);
        Button(Make("RateUsButton", info, 2.5f, 0), 150, 150);
        Button(Make("RestorePurchaseButton", info, 2.5f, -2), 150, 150);
        Button(Make("CloseButton", info, 3.8f, 4.8f), 100, 100);

        // RateRequestBox gets no script of its own. PlayByOrder.closePressed recognises it by the
        // name prefix RateRequestBox on the open popup.
        GameObject rate = Popup("RateRequestBox", 900, 600);
        Button(Make("RateYesButton", rate, 0, -1), 150, 150);
        Button(Make("CloseButton", rate, 3.8f, 2.5f), 100, 100);

        GameObject blocked = Popup("UserBlockdMessageBox", 900, 600);
        blocked.AddComponent<UserBlockdMessageBoxScript>();
        Label("BlockedText", blocked, 0, 0, "");
    }

    /// <summary>
    /// The parent is set before the position, so x and y are local to the parent. With no parent
    /// they are root coordinates.
    /// </summary>
    private static GameObject Make(string name, GameObject parent, float x, float y)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Unlike Make, this sets no parent or position. Registering under name lets
    /// PlayByOrder.openPopup load the object with Resources.Load.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        Resources.Register(name, prefab);
        return prefab;
    }

    /// <summary>
    /// A popup is a registered prefab with a blank background of the given size; the caller adds
    /// its script and children.
    /// </summary>
    private static GameObject Popup(string name, int width, int height)
    {
        GameObject popup = Prefab(name);
        Sprite(popup, width, height);
        return popup;
    }

    private static Sprite Blank(string name, int width, int height)
    {
        // The texture has the sprite's pixel size, the rect covers all of it, and the pivot (0.5,
        // 0.5) centres the sprite on its object.
        return UnityEngine.Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    private static SpriteRenderer Sprite(GameObject go, int width, int height)
    {
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        // The blank sprite's texture takes the object's name.
        renderer.sprite = Blank(go.name, width, height);
        return renderer;
    }

    private static Text Label(string name, GameObject parent, float x, float y, string text)
    {
        Text label = Make(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static ButtonPopup Button(GameObject go, int width, int height)
    {
        ButtonPopup button = go.AddComponent<ButtonPopup>();
        // buttonDown is a separate blank named with a Down suffix, so the two states are distinct
        // sprite objects.
        button.buttonUp = Sprite(go, width, height).sprite;
        button.buttonDown = Blank(go.name + "Down", width, height);
        // Radius width / 200 is half the width in units: a 150 pixel button gets 0.75, and a 100
        // pixel close button gets 0.5.
        go.AddComponent<CircleCollider2D>().radius = width / 200f;
        return button;
    }
}
