/*
 * Builds the title scene and the level scene from code, and turns one-line text commands into
 * presses and typing. Register stores Title at index 0 and Level at index 1 of PlayerLoop.Scenes,
 * so whichever builder runs fills the scene. Each builder starts with Clear, so the shared
 * registries of buttons, handlers, fields, panels and markers hold only what the scene built last.
 * The small helpers create objects and record them in those registries as they go. Do and OnScreen
 * then find controls by name there. Level wires the level geometry, both prefabs, the network
 * objects and the canvas panels to one another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's two scenes hold, as Unity loads them, and turns typed commands
/// into the presses a player makes.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Read only when Level runs, where it is copied into the NetworkManager, so a change takes
    /// effect with the next Level build.
    /// </summary>
    public static string serverAddress = "ws://127.0.0.1:8080";
    /// <summary>
    /// Used both as the ground box's layer and, as the mask 1 &lt;&lt; 8 = 256, by both player
    /// prefabs, so changing it moves all three together.
    /// </summary>
    public const int GroundLayer = 8;

    // what is on screen to press or type into, by object name
    public static readonly Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
    /// <summary>
    /// Press handlers keyed by the same names as buttons; true means pressed and false released.
    /// </summary>
    static readonly Dictionary<string, Action<bool>> actions = new Dictionary<string, Action<bool>>();
    public static readonly Dictionary<string, InputField> fields = new Dictionary<string, InputField>();
    /// <summary>
    /// Every panel that Panel makes, in creation order, including ratingPopup inside
    /// endOfGamePanel.
    /// </summary>
    public static readonly List<GameObject> panels = new List<GameObject>();
    /// <summary>
    /// Filled only by Level: the own player's marker first, then the four others, five in all.
    /// </summary>
    public static readonly List<Transform> markers = new List<Transform>();

    public static void Register()
    {
        PlayerLoop.Scenes[0] = Title;
        PlayerLoop.Scenes[1] = Level;
    }

    /// <summary>
    /// A name is looked up among buttons first and only then among fields; a name in neither is off
    /// screen. Because activeInHierarchy is used, a control inside an inactive panel is off screen
    /// too, and every Level panel starts inactive.
    /// </summary>
    public static bool OnScreen(string name) =>
        buttons.ContainsKey(name) ? buttons[name].activeInHierarchy : fields.ContainsKey(name) && fields[name].gameObject.activeInHierarchy;

    // click NAME, down NAME, up NAME, type NAME TEXT, key KEY
    public static void Do(string line)
    {
        // The limit of 3 keeps spaces in typed text: "type name Ann Lee" splits into type, name
        // and "Ann Lee". An empty line leaves one empty word and an empty name, which is reported
        // as not on screen.
        string[] words = line.Trim().Split(new[] { ' ' }, 3);
        string name = words.Length > 1 ? words[1] : "";
        // key skips the on-screen check, and Enum.Parse matches the KeyCode member name
        // case-sensitively, throwing on a name that is not one. Any verb other than key, type and
        // up, click or down alike, calls the handler with true; up calls it with false.
        if (words[0] == "key")
            Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), name));
        else if (!OnScreen(name))
            Console.WriteLine(name + " is not on screen");
        else if (words[0] == "type")
            fields[name].text = words.Length > 2 ? words[2] : "";
        else
            actions[name](words[0] != "up");
    }

    /// <summary>
    /// SetParent runs before localPosition is set, so x and y are relative to the parent; a null
    /// parent makes a root object, where they are world coordinates.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Text Label(GameObject parent, string name, string text = "")
    {
        var label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static void Button(GameObject parent, string name, Action click)
    {
        // The press flag is dropped, so a plain button fires its click on every command: click,
        // down and up each call it once.
        Held(parent, name, down => click());
    }

    static void Held(GameObject parent, string name, Action<bool> press)
    {
        // Registering a name again replaces the earlier button and handler in both dictionaries,
        // but the earlier object stays in the scene.
        buttons[name] = Child(parent, name);
        actions[name] = press;
    }

    static InputField Field(GameObject parent, string name)
    {
        var field = Child(parent, name).AddComponent<InputField>();
        fields[name] = field;
        return field;
    }

    static GameObject Panel(GameObject canvas, string name, bool active = false)
    {
        // Panels start inactive unless asked otherwise; in these scenes only titlePanel starts
        // active.
        var panel = Child(canvas, name);
        panel.SetActive(active);
        panels.Add(panel);
        return panel;
    }

    /// <summary>
    /// Only the registries are emptied; the objects themselves are left as they are.
    /// </summary>
    static void Clear()
    {
        buttons.Clear();
        actions.Clear();
        fields.Clear();
        panels.Clear();
        markers.Clear();
    }

    static void Title()
    {
        Clear();
        var titlePanel = Panel(null, "titlePanel", true);
        var title = titlePanel.AddComponent<TitlePanelController>();
        title.nameInput = Field(titlePanel, "name");
        title.nameInputObj = title.nameInput.gameObject;
        Button(titlePanel, "Start", title.StartGame);
        // Read straight after Button stores it, so this line must follow that call.
        title.startButton = buttons["Start"];
        // 1 is also the index under which Register stores Level in PlayerLoop.Scenes.
        title.levels = new[] { 1 };
        Button(titlePanel, "Quit", title.QuitGame);
        // TrollFaceData and SoundController are built by both scenes.
        new GameObject("TrollFaceData").AddComponent<TrollFaceData>();
        new GameObject("SoundController").AddComponent<SoundController>();
    }

    /// <summary>
    /// x and y are the box centre on a root object; the collider spans width by height around it.
    /// </summary>
    static GameObject Box(string name, float x, float y, float width, float height, bool trigger = false)
    {
        var go = Child(null, name, x, y);
        var box = go.AddComponent<Collider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return go;
    }

    static void Level()
    {
        Clear();
        new GameObject("DoOnMainThread").AddComponent<DoOnMainThread>();

        // the level: ground from x -10 to 210 with its top at y 0, spikes at x 30
        Box("ground", 100, -0.5f, 220, 1).layer = GroundLayer;
        // Centre 0.25 and height 0.5 put the spikes from y 0 to 0.5, resting on the ground's top,
        // as a trigger tagged Spikes.
        Box("spikes", 30, 0.25f, 1, 0.5f, true).tag = "Spikes";
        // x 200 is 10 short of the ground's right end at 210.
        var endOfLevel = Child(null, "endOfLevel", 200);
        var backgrounds = new GameObject("backgrounds").AddComponent<triggerBackgroundChange>();
        // Set i is paired with enum value i + 1 below, in the order sunny, cave, snowy.
        var sets = new[] { backgrounds.sunnybackgrounds, backgrounds.cavebackgrounds, backgrounds.snowybackgrounds };
        for (int i = 0; i < 3; i++)
        {
            var type = (triggerBackgroundChange.sceneTypes)(i + 1);
            // Centres 15, 65 and 115 with width 50 give zones from x -10 to 40, 40 to 90 and 90 to
            // 140, side by side with no gap, each from y -10 to 30.
            var zone = Box(type + " zone", 15 + 50 * i, 10, 50, 40, true).AddComponent<triggerBackground>();
            zone.manager = backgrounds;
            zone.targetBackground = type;
            // Each background sits at its zone's x, at y 5.
            var set = Child(null, type.ToString().ToLower() + " background", 15 + 50 * i, 5);
            set.AddComponent<SpriteRenderer>();
            set.AddComponent<background>();
            sets[i].Add(set);
        }
        var spinner = Child(null, "spinner", 15, 4).AddComponent<Rotate>();
        spinner.speed = 90;
        for (int i = 0; i < 2; i++)
            Child(null, "ground tile", 5.3f + i, -0.2f).AddComponent<FitToGrid>();
        var analytics = new GameObject("GoogleAnalytics");
        // Both analytics components live on one object, and the wrapper is handed the other one.
        analytics.AddComponent<TrollFaceGoogleAnalytics>().analytics = analytics.AddComponent<GoogleAnalyticsV3>();
        new GameObject("TrollFaceData").AddComponent<TrollFaceData>();
        new GameObject("SoundController").AddComponent<SoundController>();

        // The MainCamera tag is what Camera.main looks for.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>().orthographicSize = 5;
        camera.AddComponent<MultiBotCameraController>();

        // prefabs: templates outside the scene
        var deathFX = PlayerLoop.Prefab("deathFX");
        deathFX.AddComponent<ParticleSystem>().duration = 1;
        var player = PlayerLoop.Prefab("Player");
        player.tag = "Player";
        var runner = player.AddComponent<PlayerController>();
        runner.deathFX = deathFX;
        // 1 << 8 = 256, the mask holding only the ground's layer.
        runner.groundLayers = 1 << GroundLayer;
        runner.maxSpeed = 12;
        runner.groundDistance = 0.5f;
        runner.leftDistance = runner.rightDistance = 0.3f;
        player.AddComponent<Animator>();
        player.AddComponent<Rigidbody2D>().gravityScale = 3;
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Collider2D>();
        var networkPlayer = PlayerLoop.Prefab("NetworkPlayer");
        networkPlayer.tag = "Player";
        var remote = networkPlayer.AddComponent<NetworkPlayerController>();
        // The head is a child 0.3 above the network player's origin, so it moves with it.
        remote.headSprite = Child(networkPlayer, "head", 0, 0.3f).AddComponent<SpriteRenderer>();
        remote.nameText = Label(networkPlayer, "label");
        remote.faces = new[] { new Sprite { name = "face" } };
        remote.groundLayers = 1 << GroundLayer;
        networkPlayer.AddComponent<Animator>();
        networkPlayer.AddComponent<SpriteRenderer>();

        var network = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        var spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawnerController>();
        // Three spawn points at x 0, 1 and 2, all at y 2, above the ground's top at 0.
        spawner.spawnPoints = new[] { Child(null, "spawn 1", 0, 2).transform, Child(null, "spawn 2", 1, 2).transform, Child(null, "spawn 3", 2, 2).transform };
        // The spawner gets the local Player prefab; the NetworkPlayer prefab goes to the network
        // manager further down.
        spawner.playerPrefab = player;
        spawner.netManager = network;

        var canvas = new GameObject("Canvas");
        var ui = canvas.AddComponent<MainUIController>();
        ui.startPanel = Panel(canvas, "startPanel");
        ui.connectingPanel = Panel(canvas, "connectingPanel");
        Label(ui.connectingPanel, "connectingText", "Connecting...");

        ui.waitingForPlayersPanel = Panel(canvas, "waitingForPlayersPanel");
        ui.waitingForNewPlayersPanel = ui.waitingForPlayersPanel.AddComponent<WaitingForNewPlayersPanel>();
        ui.waitingForNewPlayersPanel.waitingText = Label(ui.waitingForPlayersPanel, "waitingText");

        ui.startingGamePanel = Panel(canvas, "startingGamePanel");
        ui.startingGamePanelController = ui.startingGamePanel.AddComponent<StartingGamePanelController>();
        ui.startingGamePanelController.countdownText = Label(ui.startingGamePanel, "countdownText");

        ui.playingPanel = Panel(canvas, "playingPanel");
        var race = ui.inGamePanel = ui.playingPanel.AddComponent<InGamePanelController>();
        race.distanceText = Label(ui.playingPanel, "distanceText");
        race.leaderBoard = Label(ui.playingPanel, "leaderBoard");
        race.endOfLevel = endOfLevel;
        race.progressBar = Child(ui.playingPanel, "progressBar");
        race.progressBar.AddComponent<RectTransform>().rect.width = 400;
        // -200 is half of the bar's 400 width to the left of the bar's origin.
        race.playerMarker = Child(race.progressBar, "playerMarker", -200).transform;
        // Four markers for the other racers, all starting at the same x as playerMarker.
        race.playerMarkers = new GameObject[4];
        for (int i = 0; i < race.playerMarkers.Length; i++)
            race.playerMarkers[i] = Child(race.progressBar, "marker " + (i + 1), -200);
        markers.Add(race.playerMarker);
        markers.AddRange(race.playerMarkers.Select(m => m.transform));
        // down calls LeftDown and up calls LeftUp; click sends true only, so it presses without
        // releasing.
        Held(ui.playingPanel, "Left", down => { if (down) race.LeftDown(); else race.LeftUp(); });
        Held(ui.playingPanel, "Right", down => { if (down) race.RightDown(); else race.RightUp(); });
        // Jump and Pause are plain buttons, so an up command fires them as well as down.
        Button(ui.playingPanel, "Jump", race.Jump);
        Button(ui.playingPanel, "Pause", ui.Pause);

        ui.endOfGamePanel = Panel(canvas, "endOfGamePanel");
        var gameOver = ui.endOfGamePanel.AddComponent<GameOverPanelController>();
        gameOver.resultsText = Label(ui.endOfGamePanel, "resultsText");
        gameOver.network = network;
        gameOver.mainUI = ui;
        // ratingPopup is itself a panel, so it starts inactive inside endOfGamePanel and is listed
        // in panels.
        gameOver.ratingPopup = Panel(ui.endOfGamePanel, "ratingPopup");
        Label(gameOver.ratingPopup, "ratingText", "Enjoying the race? Rate it!");
        Button(ui.endOfGamePanel, "Restart", gameOver.Restart);

        ui.connectionLostPanel = Panel(canvas, "connectionLostPanel");
        Label(ui.connectionLostPanel, "connectionLostText", "Connection lost");
        // The connection-lost panel carries its own StartPanelController, and its field is the
        // only "name" field in this scene.
        var retry = ui.connectionLostPanel.AddComponent<StartPanelController>();
        retry.mainUI = ui;
        retry.networkManager = network;
        retry.nameInput = Field(ui.connectionLostPanel, "name");
        Button(ui.connectionLostPanel, "Connect", retry.connect);

        ui.pausePanel = Panel(canvas, "pausePanel");
        var pause = ui.pausePanel.AddComponent<PausePanelController>();
        Button(ui.pausePanel, "Mute", pause.MuteAudio);
        Button(ui.pausePanel, "Continue", pause.Continue);
        // This Quit is the pause panel's; Title's Quit lives only in the other scene's registry.
        Button(ui.pausePanel, "Quit", pause.QuitGame);

        // The network settings are filled in last, once the spawner, UI and game-over controller
        // they point at exist.
        network.serverAddress = serverAddress;
        network.transmitionRate = 0.1f;
        network.networkPlayerPrefab = networkPlayer;
        network.spawner = spawner;
        network.mainUI = ui;
        network.gameOverPanelController = gameOver;
    }
}
