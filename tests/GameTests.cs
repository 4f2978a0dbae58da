/*
 * Each fact resets the static Engine and the Player singleton, sends console output into a writer,
 * starts the Host and types text commands into it, as a player would at the prompt. It then checks
 * the printed text, or finds scene objects by name in Engine.Objects and reads their components.
 * Engine, Time, the console and the singletons are process-wide, so every fact depends on Play
 * running first, and facts must not run at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs, run as the start command runs them: the example's scenes driven by typed commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for each fact, so this starts empty per test; Play and Type
    /// return everything printed since then, so checks also see lines from earlier commands.
    /// </summary>
    private readonly StringWriter _output = new StringWriter();

    private static Player Player => Singleton<Player>.Instance;

    /// <summary>
    /// Takes the first object with exactly this name and throws if none exists; with several clones
    /// of one name, the earliest in Engine.Objects wins.
    /// </summary>
    private static T Find<T>(string name) => Engine.Objects.First(g => g.name == name).GetComponent<T>();

    /// <summary>
    /// Only finds private fields declared on the target's own type; a wrong or inherited name gives
    /// a null FieldInfo and a NullReferenceException.
    /// </summary>
    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>Starts the game afresh and types the commands; returns all that it printed so far.</summary>
    private string Play(params string[] commands)
    {
        // Without clearing the static Player, scores and unlocked levels from earlier facts would
        // carry into this one.
        Engine.Reset();
        typeof(Singleton<Player>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Redirected before Host.Start so lines printed while the first scene starts are captured
        // too.
        Console.SetOut(_output);
        Host.Start();
        return Type(commands);
    }

    private string Type(params string[] commands)
    {
        foreach (var command in commands) Host.Execute(command);
        return _output.ToString();
    }

    /// <summary>
    /// Starts in the tutorial scene, after the same three seconds of waiting the tests give every
    /// scene change.
    /// </summary>
    private string PlayTutorial(params string[] commands) => Play(new[] { "click Tutorial", "wait 3" }.Concat(commands).ToArray());

    [Fact]
    public void HomeOpensWithLaterLevelsLockedAndMusic()
    {
        string o = Play("show");
        Assert.Contains("button Tutorial\n", o);
        Assert.Contains("button Desert1 (locked)", o);
        Assert.Contains("audio Music: Song1", o);

        // The stub Button's onClick calls its listeners whatever interactable says, so staying on
        // Home shows the level handler itself refuses a locked level.
        Find<UnityEngine.UI.Button>("Desert1").onClick.Invoke();
        Engine.Run(3);
        Assert.Equal("Home", Engine.SceneName);
    }

    [Fact]
    public void TutorialLoadsWithTruckDeliveryZoneAndCrates()
    {
        string o = Play("click Start", "wait 3", "show", "inspect DeliveryPoint");
        Assert.Contains("text LevelName: Tutorial", o);
        Assert.Contains("DeliveryPoint: position (0.00, 0.00, 40.00)", o);
        Assert.Equal(3, Engine.Objects.Count(g => g.name == "Crate(Clone)"));
    }

    [Fact]
    public void AxesAndSpaceDriveTheWheels()
    {
        // Throttle, full left steering and Space are held while the truck moves at 15 units per
        // second; the checks read the wheel torques, the -20 steer angle and the engine sound's
        // pitch and volume after one second.
        string o = PlayTutorial("axis Vertical 1", "axis Horizontal -1", "hold Space", "push Truck 0 0 15", "wait 1", "show");
        Assert.Equal(400, Find<WheelCollider>("WheelRL").motorTorque);
        Assert.Equal(1000, Find<WheelCollider>("WheelRR").brakeTorque);
        Assert.Equal(0, Find<WheelCollider>("WheelFL").brakeTorque);
        Assert.Equal(-20, Find<WheelCollider>("WheelFR").steerAngle);
        Assert.Contains("audio Truck: Engine, pitch 1.31, volume 1.00", o);
        // A negative vertical speed after one second shows the truck is falling under gravity.
        Assert.True(Find<Rigidbody>("Truck").velocity.y < 0);
    }

    [Fact]
    public void HudShowsSpeedCratesAndTime()
    {
        // A speed of 10 units per second backwards reads as 36 km/h, which is 10 × 3.6, with the
        // direction's sign dropped.
        string o = PlayTutorial("enter Truck Crate(Clone)", "push Truck 0 0 -10", "wait 1", "show");
        Assert.Contains("text Speed: 36 km/h", o);
        Assert.Contains("text Boxes: 3 boxes", o);
        // Either second is accepted, so the exact frame on which the level clock starts does not
        // matter.
        Assert.Matches(@"text Elapsed: 00:0[12] elapsed", o);
    }

    [Fact]
    public void DeliveredCrateScoresBasePlusBaseOverSecondsAndThePopupGoes()
    {
        string o = PlayTutorial("enter DeliveryPoint Crate(Clone)#1", "show");
        var point = Find<DeliveryPoint>("DeliveryPoint");
        // The delivery start time is private, so it is read by reflection to recompute the
        // expected score.
        float start = (float)typeof(DeliveryPoint).GetField("_startTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(point);
        // The score is 100 plus 100 divided by the seconds since that start; a delivery 4 seconds
        // in gives 125.
        Assert.Equal(100 + 100 / (Time.time - start), Player.Score, 3);
        Assert.Contains("text ScorePopup(Clone): Delivered!", o);
        var popup = Find<Transform>("ScorePopup(Clone)");
        float height = popup.position.y;
        // After one second the popup has risen; 2.1 seconds later it is gone, and the delivered
        // crate has left the scene, leaving 2.
        Engine.Run(1);
        Assert.True(popup.position.y > height);
        Engine.Run(2.1f);
        Assert.DoesNotContain(Engine.Objects, g => g.name == "ScorePopup(Clone)");
        Assert.Equal(2, Engine.Objects.Count(g => g.name == "Crate(Clone)"));
    }

    [Fact]
    public void DroppedCratesScoreNothingEndTheLevelAndRestartWorks()
    {
        string o = PlayTutorial("enter Truck Crate(Clone)", "exit Truck Crate(Clone)", "enter DeliveryPoint Crate(Clone)#1", "wait 3", "show");
        Assert.Equal(0, Player.CratesDelivered);
        Assert.Contains("scene LevelFailed", o);
        Assert.Contains("text Reason: Reached score: 0.00", o);

        // Restart reloads the tutorial with three new crates, not the state it failed in.
        Type("click Restart", "wait 3");
        Assert.Equal("Tutorial", Engine.SceneName);
        Assert.Equal(3, Engine.Objects.Count(g => g.name == "Crate(Clone)"));
    }

    [Fact]
    public void PassingTheTutorialShowsStatsAndUnlocksTheNextLevel()
    {
        string o = PlayTutorial("enter DeliveryPoint Crate(Clone)", "wait 3", "show", "click Next", "wait 3", "show",
            "key Escape", "click Home", "wait 3", "show");
        // The final score is checked only for shape (three digits, two decimals) against the
        // minimum of 200.
        Assert.Matches(@"text Score: \d{3}\.\d\d / Min\. 200", o);
        Assert.Contains("text CratesDelivered: 3", o);
        Assert.Contains("text LevelName: Desert 1", o);
        Assert.Contains("button Desert1\nbutton Desert2 (locked)", o);
    }

    [Fact]
    public void EscapePausesAndResumeResumes()
    {
        // Pausing and resuming with the button, then pausing and unpausing with Escape, must leave
        // the time scale at 1.
        string o = PlayTutorial("key Escape", "show", "click Resume", "key Escape", "key Escape");
        Assert.Contains("scene Tutorial (paused)", o);
        Assert.Contains("button Resume", o);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ArrowAndDashesPointAlongTheRouteToTheDeliveryZone()
    {
        string o = PlayTutorial("move Truck 30 0 0", "wait 0.1", "inspect Arrow", "inspect Dash(Clone)#1");
        // From (30, 0, 0) the zone at (0, 0, 40) lies along (-30, 0, 40); atan2(-30, 40) is -36.87
        // degrees, or 323.13, and the arrow hovers 3 units above the truck.
        Assert.Contains("Arrow: position (30.00, 3.00, 0.00), rotation (0.00, 323.13, 0.00)", o);
        // This dash sits a fifth of the 50-unit route from the truck: (30, 0, 0) + 0.2 × (-30, 0,
        // 40) = (24, 0, 8).
        Assert.Contains("Dash(Clone): position (24.00, 0.00, 8.00), rotation (0.00, 323.13, 0.00)", o);

        // Five units short of the zone, no dashes remain.
        Type("move Truck 0 0 35", "wait 0.1");
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Dash(Clone)");
    }

    [Fact]
    public void SettingsSetMixerAndQualityAndTheSliderShowsTheVolumeAgain()
    {
        // The volume and quality are set on the home screen, then checked after a trip to the
        // tutorial and back.
        string o = Play("slide MusicVolume 0.1", "pick Graphics 1", "click Tutorial", "wait 3", "key Escape", "click Home", "wait 3", "show");
        Assert.Contains("scene Home, quality Low", o);
        Assert.Contains("slider MusicVolume: 0.10", o);
        Assert.Contains("dropdown Graphics: Low", o);
        // A slider value of 0.1 maps to 20 × log10(0.1) = -20 dB on the mixer.
        Assert.Contains("mixer MusicVolume: -20.00 dB", o);
    }

    [Fact]
    public void MusicPlaysTheFirstClipThenOthersNeverTwiceInARow()
    {
        Play();
        var music = Find<AudioSource>("Music");
        var played = new List<string> { music.clip.name };
        for (int i = 0; i < 3000; i++)
        {
            float before = music.time;
            Engine.Step();
            // A new clip starts from time 0, so a drop in playback time marks a change of clip;
            // replaying the same clip would also drop and fail the check below.
            if (music.time < before) played.Add(music.clip.name);
        }
        Assert.Equal("Song1", played[0]);
        // 3000 steps must be long enough for more than 20 clips to play.
        Assert.True(played.Count > 20);
        for (int i = 1; i < played.Count; i++) Assert.NotEqual(played[i - 1], played[i]);
    }

    [Fact]
    public void WorldObjectsReactToTheTruck()
    {
        PlayTutorial("hit Terrain Truck 20");
        // Landing on the terrain plays no impact sound.
        Assert.Null(Find<AudioSource>("Truck").lastOneShot);
        string o = Type("hit Fence Barrel 20", "inspect Fence", "hit Fence Truck 20", "inspect Fence", "hit Barrel Truck 20", "hit Wall Truck 5",
            "enter Ice WheelFL", "inspect WheelFL", "exit Ice WheelFL", "unseen LampMesh", "unseen Fence", "inspect Fence", "seen Fence", "wait 0.02");
        // A barrel hitting the fence leaves it frozen and heavy; the truck hitting it frees it
        // with a quarter of the mass.
        Assert.Contains("mass=1, constraints=FreezeAll", o);
        Assert.Contains("mass=0.25, constraints=None", o);
        // Inspected between unseen and seen, so it shows rendering forced off; seen turns it back
        // on.
        Assert.Contains("MeshRenderer: enabled=True, forceRenderingOff=True", o);
        Assert.False(Find<Renderer>("Fence").forceRenderingOff);
        Assert.True(Find<ParticleSystem>("Barrel").isPlaying);
        Assert.False(Find<MeshRenderer>("Barrel").enabled);
        // After five seconds the broken barrel and the freed fence are gone.
        Engine.Run(5);
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Barrel" || g.name == "Fence");
        Assert.Equal(10, Find<Rigidbody>("Truck").velocity.z, 3);
        Assert.Equal("Impact", Find<AudioSource>("Truck").lastOneShot.name);
        // On the ice this wheel's forward stiffness is 0.5; after leaving it the wheel is back at
        // 2.
        Assert.Contains("forwardFriction={stiffness=0.5, asymptoteSlip=0.1, asymptoteValue=0.5}", o);
        Assert.Equal(2, Find<WheelCollider>("WheelFL").forwardFriction.stiffness);
        // Hiding the lamp's mesh also switches its light off.
        Assert.False(Find<Light>("LampLight").enabled);
    }

    [Fact]
    public void CowGoesForTheTruckWhileItIsNearThenBackToItsPastures()
    {
        PlayTutorial("enter CowSense Truck");
        var cow = Find<Transform>("Cow");
        float toTruck = Vector3.Distance(cow.position, Find<Transform>("Truck").position);
        Engine.Run(1);
        // In one second the cow closes about 5 units on the truck, within a tolerance of 1.
        Assert.Equal(toTruck - 5, Vector3.Distance(cow.position, Find<Transform>("Truck").position), 1);

        Type("exit CowSense Truck");
        float toPasture = Vector3.Distance(cow.position, Find<Transform>("PastureA").position);
        Engine.Run(1);
        // Once the truck leaves its sense area, it heads to PastureA at about the same 5 units per
        // second.
        Assert.Equal(toPasture - 5, Vector3.Distance(cow.position, Find<Transform>("PastureA").position), 1);
    }

    [Fact]
    public void CheckpointsPassedInOrderMakeALap()
    {
        // Checkpoint 2 then 1 completes no lap; passing 2 again closes lap 1.
        string o = PlayTutorial("enter Checkpoint2 Truck", "enter Checkpoint1 Truck");
        Assert.DoesNotContain("Lap", o);
        Assert.Contains("Lap 1: ", Type("enter Checkpoint2 Truck"));
    }

    [Fact]
    public void TreePlacerFillsTheTerrainAroundTheRockAndClearsIt()
    {
        PlayTutorial();
        Find<AutoTreePlacer>("Forest").TreeCount = 200;
        // Moving the terrain shifts the area trees are placed in, so the checks below use -50 to
        // 50 on x and a height of 5.
        Find<Transform>("Terrain").position = new Vector3(-50, 5, -50);
        // Generating twice still leaves 200 trees, so a second call replaces the first set.
        Type("call Forest GenerateTrees", "call Forest GenerateTrees");
        var forest = Find<Transform>("Forest");
        var rock = Find<BoxCollider>("Rock").bounds;
        Assert.Equal(200, forest.childCount);
        for (int i = 0; i < forest.childCount; i++)
        {
            var tree = forest.GetChild(i);
            var p = tree.position;
            // No tree's base may lie inside the rock's collider in the horizontal plane.
            Assert.False(p.x > rock.min.x && p.x < rock.max.x && p.z > rock.min.z && p.z < rock.max.z);
            Assert.InRange(p.x, -50, 50);
            Assert.Equal(5, p.y);
            Assert.InRange(tree.localScale.y, 0.8f, 1.5f);
        }
        Type("call Forest DestroyTrees");
        Assert.Equal(0, forest.childCount);
    }

    [Fact]
    public void TileBuilderLaysTheGridInEditModeWithThePredefinedTile()
    {
        PlayTutorial();
        var tiles = Find<Transform>("Tiles");
        Assert.Equal(0, tiles.childCount);
        // The grid is laid only in edit mode; 8 cells appear, and the cell at (15, 0, 5) holds the
        // predefined TileB.
        Type("edit on", "wait 0.1");
        Assert.Equal(8, tiles.childCount);
        var cell = Enumerable.Range(0, 8).Select(tiles.GetChild).Single(t => t.localPosition.ToString() == "(15.00, 0.00, 5.00)");
        Assert.Equal("TileB(Clone)", cell.name);
    }

    [Fact]
    public void TileBuilderLogsAPredefinedTileOutsideTheGridAndKeepsStillWhenFrozen()
    {
        PlayTutorial();
        var builder = Find<TileBuilder>("Tiles");
        // With one row, the predefined tile at (1, 3) falls outside the grid; the error is logged
        // and no cells are built.
        Set(builder, "_rows", 1);
        string o = Type("edit on", "wait 0.1");
        Assert.Contains("Error: IndexOutOfRangeException: The given row for predefined tile at (1, 3) doesn't exist", o);
        Assert.Equal(0, builder.transform.childCount);

        Set(builder, "_rows", 2);
        // Rows are valid again, but while frozen the builder lays nothing.
        Set(builder, "_freeze", true);
        Type("wait 0.1");
        Assert.Equal(0, builder.transform.childCount);
    }

    [Fact]
    public void LevelManagerGivesTheBestUnlockedLevelAndGoesHomeWithoutAPreviousLevel()
    {
        // The tutorial has no previous level, so loading it logs an error and falls back to the
        // home screen.
        string o = Play("call LevelManager GetBestUnlockedLevel", "call LevelManager LoadPreviousLevel", "wait 3");
        Assert.Contains("GetBestUnlockedLevel: Tutorial", o);
        Assert.Contains("Error: Failed to load previous level, is previous level defined?\nLoading home screen...", o);

        // Unity may wake a LevelManager before the menu that builds the level list.
        Engine.Reset();
        Scenes.Register();
        var home = typeof(Scenes).GetMethod("Home", BindingFlags.NonPublic | BindingFlags.Static);
        Engine.RegisterScene("Home", () => { new GameObject("LevelManager").AddComponent<LevelManager>(); home.Invoke(null, null); });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
        Engine.Run(0.1f);
        // The tutorial is still found even when the manager wakes before the menu has built its
        // list.
        Assert.Equal("Tutorial", MonoSingleton<LevelManager>.Instance.GetBestUnlockedLevel()?.DisplayName);
    }

    [Fact]
    public void NextOnTheLastLevelGoesHome()
    {
        Play();
        // Passing the first three levels with 1000 points unlocks City 1, the last level, whose
        // Next leads home.
        foreach (var level in new[] { "Tutorial", "Desert 1", "Desert 2" }) Player.LevelFinished(level, 1000);
        string o = Type("call LevelManager LoadHomeScene", "wait 3", "call LevelManager GetBestUnlockedLevel", "click City1", "wait 3",
            "enter DeliveryPoint Crate(Clone)", "wait 3", "click Next", "wait 3");
        Assert.Contains("GetBestUnlockedLevel: City 1", o);
        Assert.Contains("Failed to load next scene, is next level defined?", o);
        Assert.Equal("Home", Engine.SceneName);
    }

    [Fact]
    public void PlayerKeepsTheBestScoreAndLevelsFollowTheMinimum()
    {
        Play();
        var first = ScriptableObject.CreateInstance<Level>();
        first.DisplayName = "One";
        first.MinimumScoreToPass = 100;
        var second = ScriptableObject.CreateInstance<Level>();
        // A level with no previous level is unlocked from the start; the second opens only once
        // the first is complete.
        second.PreviousLevel = first;
        Assert.True(first.IsUnlocked());

        Player.LevelFinished("One", 99);
        Assert.False(first.IsComplete());
        Assert.False(second.IsUnlocked());
        Player.LevelFinished("One", 100);
        // A lower later score does not undo the pass at exactly the minimum of 100.
        Player.LevelFinished("One", 50);
        Assert.True(first.IsComplete());
        Assert.True(second.IsUnlocked());
    }

    [Fact]
    public void PlayerAveragesDeliveryTimesAndShowsZeroWithoutDeliveries()
    {
        Play();
        Assert.Equal("00:00", Player.AverageTimeTakenAsString());
        Player.OnDelivery(100, 30);
        Player.OnDelivery(50, 90);
        // The two deliveries took 30 and 90 seconds, averaging 60, shown as 01:00.
        Assert.Equal("01:00", Player.AverageTimeTakenAsString());
        // Starting a new level clears the deliveries and the score.
        Player.StartNewLevel();
        Assert.Equal(0, Player.AverageTimeTaken());
        Assert.Equal(0, Player.Score);
    }

    [Fact]
    public void CounterCountsACrateOnceAndForgetsItWhenDestroyed()
    {
        PlayTutorial("enter Truck Crate(Clone)#1", "enter Truck Crate(Clone)#1", "enter Truck Crate(Clone)#2", "enter Truck CowSense",
            "exit Truck Crate(Clone)#1");
        var counter = Find<TransportableItemCounter>("Truck");
        var crate = Find<Crate>("Crate(Clone)");
        // Two distinct crates were entered; the repeated enter and the non-crate collider add
        // nothing.
        Assert.Equal(2, counter.NumberOfItems);
        Assert.False(crate.WasDropped);
        // Entering the same crate twice attaches only one destroy listener to it.
        Assert.Single(crate.gameObject.GetComponents<NotifyOnDestroy>());
        Type("enter DeliveryPoint Crate(Clone)#1", "wait 1.6");
        // The count falls only when the delivered crate is destroyed, some time within the 1.6
        // seconds of waiting.
        Assert.Equal(1, counter.NumberOfItems);
    }

    [Fact]
    public void CratesAreSpawnedInThreeByThreeLayers()
    {
        PlayTutorial();
        MonoSingleton<CrateSpawner>.Instance.GiveCrates(14);
        // The first three crates are the tutorial's own and are skipped.
        var crates = Engine.Objects.Where(g => g.name == "Crate(Clone)").Skip(3).Select(g => g.transform.position.ToString()).ToList();
        Assert.Equal("(0.00, 0.00, 0.00)", crates[0]);
        Assert.Equal("(-1.05, 0.00, 0.00)", crates[2]);
        Assert.Equal("(1.05, 0.00, 1.05)", crates[4]);
        Assert.Equal("(-1.05, 0.00, -1.05)", crates[8]);
        // Crates sit 1.05 apart, nine per layer; crate 13 is the fifth of the second layer,
        // matching crate 4 one layer higher.
        Assert.Equal("(1.05, 1.05, 1.05)", crates[13]);
    }
}
