// The example's scenes, prefabs and assets, in place of Unity's scene and asset files: each builder
// makes a scene's objects and sets their serialized fields as the scene file would.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds the shared assets once in Register, then gives Engine one builder per scene name; a
/// scene's builder runs each time that scene loads, so every load makes fresh objects that share
/// the same assets. Levels, clips, the mixer and the prefabs are static fields made before any
/// scene. They reach components by field name through Add and Set, which write private fields by
/// reflection in place of serialized scene data. Tutorial, Desert and City all share the one
/// Gameplay builder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Host reads this mixer's MusicVolume in Show; it starts at 0 dB.
    /// </summary>
    public static AudioMixer Mixer { get; private set; }

    private static Level _home, _stats, _failed, _tutorial, _desert1, _desert2, _city1;
    private static AudioMixerGroup _music;
    private static AudioClip[] _songs;
    private static AudioClip _engine, _impact;
    /// <summary>
    /// Prefabs made inside Engine.Asset: they are in no scene and never wake, and scripts get
    /// copies by instantiating them.
    /// </summary>
    private static GameObject _crate, _pauseMenu, _popup, _dash, _tree, _tileA, _tileB;

    public static void Register()
    {
        // The builders read the static asset fields, so the assets must exist before any scene is
        // loaded. Calling Register again makes new assets and replaces each registered builder.
        MakeAssets();
        Engine.RegisterScene("Home", Home);
        Engine.RegisterScene("Stats", Stats);
        Engine.RegisterScene("LevelFailed", LevelFailed);
        foreach (var scene in new[] { "Tutorial", "Desert", "City" })
        {
            Engine.RegisterScene(scene, Gameplay);
        }
    }

    private static void MakeAssets()
    {
        _home = MakeLevel("Home", "Home");
        _stats = MakeLevel("Stats", "Stats");
        _failed = MakeLevel("Level Failed", "LevelFailed");
        // Desert 1, for example, has 5 crates, a pass mark of 400, Tutorial before it, the
        // delivery zone at (40, 0, 30) and the truck at (5, 0, 0) turned 45 degrees. Levels with
        // no crates, such as Home, are not gameplay levels.
        _tutorial = MakeLevel("Tutorial", "Tutorial", 3, 200, null, new Vector3(0, 0, 40), Vector3.zero, Vector3.zero);
        _desert1 = MakeLevel("Desert 1", "Desert", 5, 400, _tutorial, new Vector3(40, 0, 30), new Vector3(5, 0, 0), new Vector3(0, 45, 0));
        _desert2 = MakeLevel("Desert 2", "Desert", 7, 600, _desert1, new Vector3(-30, 0, 45), new Vector3(-5, 0, 0), new Vector3(0, -30, 0));
        _city1 = MakeLevel("City 1", "City", 9, 800, _desert2, new Vector3(0, 0, 60), new Vector3(0, 0, -10), Vector3.zero);
        // Successors are linked only once every level exists. City 1 gets none.
        _tutorial.NextLevel = _desert1;
        _desert1.NextLevel = _desert2;
        _desert2.NextLevel = _city1;

        Mixer = new AudioMixer { name = "Mixer" };
        Mixer.SetFloat("MusicVolume", 0f);
        _music = new AudioMixerGroup { name = "Music", audioMixer = Mixer };
        // Clip lengths in seconds: Song1 lasts 2 s, that is 88200 samples at 44100 Hz.
        _songs = new[] { Clip("Song1", 2f), Clip("Song2", 1.5f), Clip("Song3", 1.5f) };
        _engine = Clip("Engine", 1f);
        _impact = Clip("Impact", 0.5f);

        // Asset needs a result to return, so the builder returns 0.
        Engine.Asset(() =>
        {
            _crate = new GameObject("Crate");
            _crate.AddComponent<Rigidbody>().mass = 10f;
            _crate.AddComponent<BoxCollider>();
            _crate.AddComponent<Crate>();

            _pauseMenu = new GameObject("PauseMenu");
            _pauseMenu.AddComponent<Canvas>();
            Add<PauseButtonController>(_pauseMenu, ("_resumeButton", Button("Resume", _pauseMenu)),
                ("_restartButton", Button("Restart", _pauseMenu)), ("_homeButton", Button("Home", _pauseMenu)));

            _popup = new GameObject("ScorePopup");
            Add<FloatUpwards>(_popup, ("_speed", 0.05f));
            _popup.AddComponent<TMP_Text>().SetText("Delivered!");

            _dash = new GameObject("Dash");
            _dash.AddComponent<MeshRenderer>();
            _tree = new GameObject("Tree");
            _tree.AddComponent<MeshRenderer>();
            _tileA = new GameObject("TileA");
            _tileB = new GameObject("TileB");
            // The two tiles are empty objects that serve as TileBuilder's prefabs.
            return 0;
        });
    }

    private static void Home()
    {
        var menu = Obj("Menu");
        var tutorial = Button("Tutorial", menu);
        var start = Button("Start", menu);
        var desert1 = Button("Desert1", menu);
        var desert2 = Button("Desert2", menu);
        var city1 = Button("City1", menu);
        var levelManager = Obj("LevelManager");
        var levelName = Obj("LevelName", levelManager);
        // LevelName and Fade start inactive, so Load skips waking their components until they are
        // activated.
        levelName.SetActive(false);
        var transition = Obj("Transition");
        var fade = Obj("Fade", transition);
        fade.SetActive(false);
        var gameManager = Obj("GameManager");
        var music = Obj("Music");
        var volume = Obj("MusicVolume");
        var graphics = Obj("Graphics");

        // Button lists and level lists line up by index: Desert1 with Desert 1, Desert2 with
        // Desert 2 and City1 with City 1.
        Add<LevelSelectController>(menu, ("_tutorialButton", tutorial), ("_tutorialLevel", _tutorial), ("_startGameButton", start),
            ("_desertButtons", new List<Button> { desert1, desert2 }), ("_desertLevels", new List<Level> { _desert1, _desert2 }),
            ("_cityButtons", new List<Button> { city1 }), ("_cityLevels", new List<Level> { _city1 }));
        // Add returns the component, so this same controller can be given to the LevelManager
        // below.
        var controller = Add<SceneTransitionController>(transition, ("_canvas", fade.AddComponent<Canvas>()), ("_image", fade.AddComponent<Image>()));
        Add<LevelManager>(levelManager, ("_homeScene", _home), ("_statsScene", _stats), ("_levelFailedScene", _failed),
            ("_transitionController", controller));
        Add<CurrentLevelGUI>(levelManager, ("_currentLevelText", levelName.AddComponent<TMP_Text>()));
        var spawner = Add<CrateSpawner>(gameManager, ("_crate", _crate));
        // GameManager gets the Canvas of the pause menu prefab, not of a scene copy, together with
        // the spawner added just above on the same object.
        Add<GameManager>(gameManager, ("_pauseMenu", _pauseMenu.GetComponent<Canvas>()), ("_crateSpawner", spawner));
        Add<MusicController>(music, ("_clips", _songs));
        Add<AudioVolumeInput>(volume, ("_audioMixerGroup", _music));
        graphics.AddComponent<GraphicsPresetDropdown>();
    }

    private static void Stats()
    {
        var stats = Obj("Stats");
        Add<StatsGrabber>(stats, ("_scoreText", Text("Score", stats)), ("_cratesDeliveredText", Text("CratesDelivered", stats)),
            ("_averageTimeText", Text("AverageTime", stats)));
        Add<AssignButtonFunctions>(stats, ("_nextButton", Button("Next", stats)), ("_homeButton", Button("Home", stats)),
            ("_restartButton", Button("Restart", stats)));
    }

    private static void LevelFailed()
    {
        var failed = Obj("LevelFailed");
        Add<LevelFailedGUI>(failed, ("_reasonText", Text("Reason", failed)));
        // There is no Next button here, so _nextButton keeps its default.
        Add<AssignButtonFunctions>(failed, ("_homeButton", Button("Home", failed)), ("_restartButton", Button("Restart", failed)));
    }

    /// <summary>Tutorial, Desert and City: the Level data places the truck and the delivery zone.</summary>
    private static void Gameplay()
    {
        // The camera sits 10 up and 10 back and carries the MainCamera tag.
        var camera = Obj("MainCamera", null, new Vector3(0, 10, -10));
        camera.tag = "MainCamera";
        var truck = Obj("Truck");
        truck.tag = "Player";
        var wheels = new List<WheelCollider>();
        // Left wheels are at x = -1 and right at 1, front at z = 1.5 and rear at -1.5; each wheel
        // gets a child model object.
        foreach (var (name, x, z) in new[] { ("WheelFL", -1f, 1.5f), ("WheelFR", 1f, 1.5f), ("WheelRL", -1f, -1.5f), ("WheelRR", 1f, -1.5f) })
        {
            var wheel = Obj(name, truck, new Vector3(x, -0.5f, z));
            Obj(name + "Model", wheel);
            wheels.Add(wheel.AddComponent<WheelCollider>());
        }
        var centerOfMass = Obj("CenterOfMass", truck, new Vector3(0, -0.5f, 0));
        var arrow = Obj("Arrow", truck, new Vector3(0, 3, 0));
        var hud = Obj("HUD");
        var delivery = Obj("DeliveryPoint");
        var fence = Obj("Fence", null, new Vector3(5, 0, 5));
        var barrel = Obj("Barrel", null, new Vector3(-5, 0, 5));
        var wall = Obj("Wall", null, new Vector3(0, 0, -10));
        var ice = Obj("Ice", null, new Vector3(0, 0, 10));
        var lamp = Obj("Lamp", null, new Vector3(8, 0, 0));
        var lampMesh = Obj("LampMesh", lamp);
        var lampLight = Obj("LampLight", lamp, new Vector3(0, 4, 0));
        var cow = Obj("Cow", null, new Vector3(-20, 0, -20));
        var cowSense = Obj("CowSense", cow);
        var pastureA = Obj("PastureA", null, new Vector3(-30, 0, -20));
        var pastureB = Obj("PastureB", null, new Vector3(-20, 0, -30));
        var checkpoint1 = Obj("Checkpoint1", null, new Vector3(0, 0, 20));
        var checkpoint2 = Obj("Checkpoint2", null, new Vector3(20, 0, 20));
        var race = Obj("Race");
        var terrain = Obj("Terrain", null, new Vector3(-50, 0, -50));
        var rock = Obj("Rock", null, new Vector3(-25, 0, -25));
        var forest = Obj("Forest");
        var tiles = Obj("Tiles", null, new Vector3(100, 0, 0));

        camera.AddComponent<Camera>();
        // A trigger box around the truck. Crate counts entries and exits through the
        // TransportableItemCounter added to this same object below.
        Trigger(truck, new Vector3(3.5f, 2, 4));
        truck.AddComponent<Rigidbody>().mass = 1500f;
        var engine = truck.AddComponent<AudioSource>();
        engine.clip = _engine;
        // From the list FL, FR, RL, RR, GetRange(2, 2) gives the rear pair to drive and
        // GetRange(0, 2) the front pair to steer. Engine pitch runs from 0.5 to 2 and volume from
        // 0.3 to 1 as the curve input goes from 0 to 1.
        var vehicle = Add<PlayerVehicleController>(truck, ("_driveWheels", wheels.GetRange(2, 2).ToArray()),
            ("_steeringWheels", wheels.GetRange(0, 2).ToArray()), ("_centerOfMass", centerOfMass.transform), ("_enginePower", 400f),
            ("_enginePitch", AnimationCurve.Linear(0, 0.5f, 1, 2)), ("_engineVolume", AnimationCurve.Linear(0, 0.3f, 1, 1)),
            ("_audioSource", engine));
        var counter = truck.AddComponent<TransportableItemCounter>();
        // Impacts play through the engine's AudioSource. The mask 1 << 8 selects layer 8, the
        // terrain's layer set below.
        Add<VehicleImpactEffects>(truck, ("_impactSounds", new[] { _impact }), ("_audioSource", engine), ("_ignoredLayers", (LayerMask)(1 << 8)));
        // NavigationLine makes five hidden dashes from this prefab when it wakes.
        Add<Misc.NavigationLine>(truck, ("_dashPrefab", _dash), ("_maxPointCount", 5));
        Add<PlayerNavigationAssistant>(truck, ("_indicator", arrow));

        Add<HUD>(hud, ("_vehicleController", vehicle), ("_itemCounter", counter), ("_speed", Text("Speed", hud)),
            ("_boxes", Text("Boxes", hud)), ("_timeElapsed", Text("Elapsed", hud)));
        Add<DeliveryPoint>(delivery, ("_collider", Trigger(delivery, Vector3.one)), ("_popupPrefab", _popup));

        fence.AddComponent<BoxCollider>();
        fence.AddComponent<MeshRenderer>();
        Add<CollapsableObject>(fence, ("_rb", fence.AddComponent<Rigidbody>()));
        barrel.AddComponent<MeshRenderer>();
        Set(barrel.AddComponent<DestructableObject>(), "_particleSystem", barrel.GetComponent<ParticleSystem>());
        wall.AddComponent<LevelBoundary>().GetComponent<BoxCollider>().size = new Vector3(20, 3, 1);
        ice.AddComponent<SlipVolume>().GetComponent<MeshCollider>().isTrigger = true;
        lampMesh.AddComponent<MeshRenderer>();
        lampMesh.AddComponent<Lightpost>();
        lampLight.AddComponent<Light>();

        var waypoints = cow.AddComponent<Waypoints>();
        // The cow's waypoints are the truck first, then the two pastures. Its child CowSense holds
        // the same Waypoints behind a 10 by 10 trigger.
        waypoints.waypoints = new List<Transform> { truck.transform, pastureA.transform, pastureB.transform };
        Trigger(cowSense, new Vector3(10, 2, 10));
        cowSense.AddComponent<ProximityPriority>().waypoints = waypoints;

        var manager = race.AddComponent<RaceTrackCheckpointsManager>();
        var checkpoints = new[] { checkpoint1, checkpoint2 };
        // Each checkpoint is a 4 by 2 by 1 trigger reporting to the one manager.
        foreach (var checkpoint in checkpoints)
        {
            Trigger(checkpoint, new Vector3(4, 2, 1));
            checkpoint.AddComponent<CheckPointEvent>().cpManager = manager;
        }
        // The manager takes the checkpoints in this array's order, Checkpoint1 then Checkpoint2.
        Set(manager, "_checkpoints", System.Array.ConvertAll(checkpoints, c => c.GetComponent<CheckPointEvent>()));

        // The terrain is on layer 8 and spans x and z from -50 to 50. The rock is on layer 9, and
        // its 30 by 30 box sits inside that area at (-25, -25).
        terrain.layer = 8;
        var ground = terrain.AddComponent<Terrain>();
        ground.terrainData = new TerrainData { name = "TerrainData", size = new Vector3(100, 10, 100) };
        rock.layer = 9;
        rock.AddComponent<BoxCollider>().size = new Vector3(30, 10, 30);
        // The block mask 1 << 9 is the rock's layer.
        var placer = Add<AutoTreePlacer>(forest, ("_blockMask", (LayerMask)(1 << 9)), ("_prefabs", new List<GameObject> { _tree }));
        placer.Terrain = ground;
        placer.TreeCount = 10;
        placer.MinSize = 0.8f;
        placer.MaxSize = 1.5f;

        var predefined = new TileBuilder.PredefinedTile();
        // The predefined tile puts TileB at row 1, column 3. Set returns its target, so the three
        // calls chain.
        Set(Set(Set(predefined, "_row", 1), "_column", 3), "_prefab", _tileB);
        Add<TileBuilder>(tiles, ("_horizontal", true), ("_randomSeed", 7), ("_tilePrefabs", new[] { _tileA, _tileB }),
            ("_predefinedTiles", new[] { predefined }));
    }

    private static Level MakeLevel(string name, string scene, int crates = 0, float minimum = 0, Level previous = null,
        Vector3 delivery = default, Vector3 truck = default, Vector3 truckRotation = default)
    {
        var level = ScriptableObject.CreateInstance<Level>();
        // One string serves as both the asset name and the display name.
        level.name = level.DisplayName = name;
        level.SceneName = scene;
        // A level counts as gameplay exactly when it has crates.
        level.IsGamePlayLevel = crates > 0;
        level.NumberOfCrates = crates;
        level.MinimumScoreToPass = minimum;
        level.PreviousLevel = previous;
        level.DeliveryLocation = delivery;
        // Every level gets the same 6 by 3 by 6 delivery zone.
        level.DeliverLocationSize = new Vector3(6, 3, 6);
        level.TruckLocation = truck;
        level.TruckRotation = truckRotation;
        return level;
    }

    /// <summary>
    /// Samples are seconds times 44100: Impact's 0.5 s makes 22050 stereo samples, not streamed.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);

    private static GameObject Obj(string name, GameObject parent = null, Vector3 position = default)
    {
        var g = new GameObject(name);
        g.transform.parent = parent?.transform;
        // The position is set after parenting, so it is relative to the parent; for a root it is
        // the world position.
        g.transform.localPosition = position;
        return g;
    }

    private static BoxCollider Trigger(GameObject g, Vector3 size)
    {
        var box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return box;
    }

    private static Button Button(string name, GameObject parent) => Obj(name, parent).AddComponent<Button>();
    private static TMP_Text Text(string name, GameObject parent) => Obj(name, parent).AddComponent<TMP_Text>();

    /// <summary>
    /// While a scene is being built, Engine.Wake returns early, and prefab objects never wake, so
    /// the fields set here are in place before Awake runs.
    /// </summary>
    private static T Add<T>(GameObject g, params (string field, object value)[] fields) where T : Component
    {
        var c = g.AddComponent<T>();
        foreach (var (field, value) in fields) Set(c, field, value);
        return c;
    }

    /// <summary>Sets a serialized field, as a scene file does.</summary>
    public static T Set<T>(T target, string field, object value)
    {
        // GetField finds no private fields declared on a base class, and a name that matches
        // nothing makes GetField return null, so SetValue throws and the builder stops.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }
}
