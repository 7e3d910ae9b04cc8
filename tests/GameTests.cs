/*
 * Plays the game through Program's scene layouts and typed commands, and checks what a player
 * would see: menus, character choice, spawning, movement, scoring, pausing and quitting. The
 * constructor gives each test a fresh run. It resets the statics that Engine, Input, Time and
 * GameManager keep between tests, and points PlayerPrefs at a new temporary file. Parallel runs
 * are switched off because all of that state is static and shared. The helpers run frames either
 * directly or through Program.Run, and find objects by name or tag in Engine.Objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's jobs, played through the start's scenes and typed commands, then the rules they rest on.
/// </summary>
public class GameTests
{
    // Variables:
    private const string Menu = "SunBurst Logo PlayButton InstructionsButton CreditsButton HiScoreTextGameObject";
    /// <summary>
    /// The pause overlay; PlayScreen is the set it hides, and the two are checked as opposites.
    /// </summary>
    private const string PauseScreen = "WhiteOverlay PausedText ResumeButton TitleScreenButton";
    private const string PlayScreen = "PauseButton ScoreTextGameObject HiScoreTextGameObject";

    /// <summary>
    /// Collects everything printed, such as "sound:" lines and command errors, so tests can assert
    /// on it.
    /// </summary>
    private readonly StringWriter _Output = new StringWriter();

    /// <summary>
    /// A fresh run: its own PlayerPrefs file, the statics as at a start, no key held.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(_Output);
        // These statics outlive a scene load and a test, so they are set back to what a first
        // launch has.
        GameManager._GameStarted = false;
        GameManager._Score = 0;
        Time.timeScale = 1f;
        Engine.Quit = false;
        // Releasing every key clears held keys left by an earlier test; the frame that Begin runs
        // then empties the pressed set.
        foreach (KeyCode key in Enum.GetValues<KeyCode>())
        {
            Input.Release(key);
        }
        Restart("");
    }

    // Method(s):
    private static void Restart(string savedPrefs)
    {
        // A new path makes PlayerPrefs read its values afresh instead of reusing those loaded by
        // the last test.
        PlayerPrefs.FilePath = Path.GetTempFileName();
        File.WriteAllText(PlayerPrefs.FilePath, savedPrefs);
        Program.Begin();
    }

    private static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Run(line);
        }
    }

    /// <summary>
    /// Returns null when no object has the name, so Expect and Text then throw.
    /// </summary>
    private static GameObject Find(string name) => Engine.Objects.FirstOrDefault(obj => obj.name == name);

    private static string Text(string name) => Find(name).GetComponent<TMP_Text>().text;

    private static Vector3 Player => WaitFor("Player").transform.position;

    private static void Expect(bool shown, string names)
    {
        Assert.All(names.Split(' '), name => Assert.Equal(shown, Find(name).activeSelf));
    }

    /// <summary>
    /// Runs frames until an object with the tag exists, then returns the first one.
    /// </summary>
    private static GameObject WaitFor(string tag)
    {
        while (!Engine.Objects.Any(obj => obj.tag == tag))
        {
            Engine.Frame();
        }
        return Engine.Objects.First(obj => obj.tag == tag);
    }

    /// <summary>
    /// Runs frames for the seconds given; lists each spawned object, in order, where it appeared.
    /// </summary>
    private static List<(GameObject Obj, Vector3 At)> Spawned(float seconds)
    {
        List<(GameObject, Vector3)> spawned = new List<(GameObject, Vector3)>();
        // Seeding with the current objects means seen.Add succeeds only for new ones. Each spawn
        // is listed once, at its position at the end of the frame it appeared in, even if it is
        // later destroyed.
        HashSet<GameObject> seen = new HashSet<GameObject>(Engine.Objects);
        // For example, 20 seconds is 1000 frames.
        for (int frame = 0; frame < Math.Round(seconds / Engine.Step); frame++)
        {
            Engine.Frame();
            spawned.AddRange(Engine.Objects.Where(seen.Add).Select(obj => (obj, obj.transform.position)));
        }
        return spawned;
    }

    private static bool TurnsInAFrame(GameObject obj)
    {
        Quaternion before = obj.transform.rotation;
        Engine.Frame();
        // Any change in the rotation's four components counts as turning.
        return !before.Equals(obj.transform.rotation);
    }

    [Fact]
    public void TitleShowsTheSavedHighScoreAfterARestart()
    {
        // Saved prefs "HiScore=7" must reach the title's text after Begin.
        Restart("HiScore=7");
        Assert.Equal("HiScore: 7", Text("HiScoreTextGameObject"));
    }

    [Theory]
    [InlineData("Instructions", "InstructionsText BackButton")]
    [InlineData("Credits", "CreditsText1 CreditsText2 CreditsText3 CreditsText4 CreditsText5 CreditsText6 BackButton")]
    public void AMenuPageAndBack(string page, string shown)
    {
        // Click names are GameManager methods, so "Instructions", "Credits" and "Back" must exist
        // there.
        Run("click " + page);
        Expect(true, shown);
        Expect(false, Menu);
        Run("click Back");
        Expect(false, shown);
        Expect(true, Menu);
    }

    [Fact]
    public void PlayShowsTheCharacterChoiceAndHoverShowsEachPreview()
    {
        Run("click Play");
        Expect(false, Menu);
        Expect(true, "BackButton ChooseAPonyText TwilightButton ApplejackButton RainbowDashButton PinkiePieButton RarityButton " +
            "FluttershyButton TwilightText ApplejackText RainbowDashText PinkiePieText RarityText FluttershyText");
        foreach (string icon in new[] { "TS", "FS", "RD", "PP", "RY", "AJ" })
        {
            // Entering an icon shows its preview and leaving hides it, each through a separate
            // method.
            Run($"click {icon}IconEnter");
            Expect(true, icon + "Prev");
            Run($"click {icon}IconExit");
            Expect(false, icon + "Prev");
        }
    }

    [Fact]
    public void EachCharacterStartsThePlaySceneWithThatCharacter()
    {
        foreach (string character in new[] { "TwilightSparkle", "Fluttershy", "PinkiePie", "RainbowDash", "Rarity", "Applejack" })
        {
            // Each pass starts at the title. It picks a character, expects exactly one Player
            // clone of that prefab, and returns to scene 0 for the next pass.
            Run("click Play", "click Spawn" + character);
            Assert.Equal(1, Engine.Scene);
            Assert.Equal(character + "(Clone)", Assert.Single(Engine.Objects, obj => obj.tag == "Player").name);
            Run("click TitleScreen");
        }
    }

    [Fact]
    public void SpikesAndCoinsSpawnAtTheirEdgesAndFasterAfterThirtySeconds()
    {
        Run("click SpawnTwilightSparkle");
        List<(GameObject Obj, Vector3 At)> first = Spawned(20f);
        // Coins appear at height 100; spikes appear at height 5.7 and 98 units out along z.
        Assert.All(first, spawn => Assert.True(spawn.Obj.tag == "Coin" ? spawn.At.y == 100f : spawn.At.y == 5.7f && Math.Abs(spawn.At.z) == 98f));
        // Waiting 10 more seconds takes the run past 30 seconds in all; the next 20 seconds must
        // then spawn at least three more objects than the first 20.
        Run("wait 10");
        Assert.True(Spawned(20f).Count >= first.Count + 3);
    }

    [Fact]
    public void ASpikeIsRemovedOnceItPassesTheFarEdge()
    {
        Run("click SpawnTwilightSparkle");
        // 500 frames is 10 seconds; every live spike is checked after each frame.
        for (int frame = 0; frame < 500; frame++)
        {
            Engine.Frame();
            Assert.All(Engine.Objects.Where(obj => obj.tag == "Spike"), spike => Assert.InRange(Math.Abs(spike.transform.position.z), 0f, 98f));
        }
    }

    [Fact]
    public void ACoinRemovesItself4Point7SecondsAfterTouchingTheGround()
    {
        Run("click SpawnTwilightSparkle");
        GameObject coin = WaitFor("Coin");
        // "wait 4.6" is 230 frames after the touch, and the extra 0.2 is 10 more, so removal has
        // to fall between them.
        Run("touch Coin Ground", "wait 4.6");
        Assert.Contains(coin, Engine.Objects);
        Run("wait 0.2");
        Assert.DoesNotContain(coin, Engine.Objects);
    }

    [Fact]
    public void TheCharacterWalksTurnsRunsJumpsLandsAndStaysInBounds()
    {
        Run("click SpawnTwilightSparkle", "down W", "wait 1", "up W");
        // One second of W, 50 frames, moves 12.2 units; the character ends at z -12.2.
        Assert.Equal(-12.2f, Player.z, 0.01f);
        // One second of D at 90 degrees a second turns a quarter, so the next second of W moves
        // along x.
        Run("down D", "wait 1", "up D", "down W", "wait 1");
        Assert.Equal(-12.2f, Player.x, 0.01f);
        Run("down LeftShift", "wait 1");
        // The expected value reads as one frame at walking speed (12.2 × 0.02 = 0.244) plus 49
        // frames at one unit each.
        Assert.Equal(-12.2f - 0.244f - 49f, Player.x, 0.01f);
        Run("wait 1");
        // A further second would overshoot, but the position is held at the -95 bound.
        Assert.Equal(-95f, Player.x);
        // Turning back and walking 3 seconds also ends held at the z bound of 95.
        Run("up W", "down D", "wait 1", "up D", "down W", "wait 3");
        Assert.Equal(95f, Player.z);
        Run("down Space", "stay Player Ground");
        Animator animator = WaitFor("Player").GetComponent<Animator>();
        // A jump impulse of 8 on a body of mass 1 gives a vertical velocity of 8.
        Assert.Equal(8f, animator.GetComponent<Rigidbody>().velocity.y);
        Assert.Contains("StartJump", animator.Triggers);
        Run("touch Player Ground");
        // Landing adds EndJump and resets StartJump.
        Assert.Contains("EndJump", animator.Triggers);
        Assert.DoesNotContain("StartJump", animator.Triggers);
    }

    [Fact]
    public void TouchingACoinScoresPlaysTheSoundRemovesItAndSavesTheHighScore()
    {
        Run("click SpawnTwilightSparkle");
        GameObject coin = WaitFor("Coin");
        Run("touch Player Coin", "wait 0.2");
        Assert.Contains("sound: CoinCollect", _Output.ToString());
        Assert.DoesNotContain(coin, Engine.Objects);
        Assert.Equal("Score: 1", Text("ScoreTextGameObject"));
        Assert.Equal("HiScore: 1", Text("HiScoreTextGameObject"));
        // The high score must be written to the prefs file, not only shown.
        Assert.Contains("HiScore=1", File.ReadAllText(PlayerPrefs.FilePath));
    }

    [Fact]
    public void ASpikeEndsTheGameShowingTheHighScoreAndTheNextGameStartsFromZero()
    {
        Run("click SpawnTwilightSparkle");
        WaitFor("Coin");
        Run("touch Player Coin");
        WaitFor("Spike");
        Run("touch Player Spike");
        Assert.Equal(2, Engine.Scene);
        Assert.Equal("HiScore: 1", Text("HiScoreTextGameObject"));
        // The statics are reset on game over, so the next game's score starts at 0.
        Assert.Equal(0, GameManager._Score);
        Assert.False(GameManager._GameStarted);
        Run("click TitleScreen", "click SpawnRarity", "wait 0.2");
        Assert.Equal("Score: 0", Text("ScoreTextGameObject"));
    }

    [Fact]
    public void PauseFreezesThePlaySceneAndResumeOrTitleScreenGoOn()
    {
        // "wait 0.02" is one frame, so Update sees GetKeyDown; on the title, Escape leaves the
        // time scale at 1.
        Run("down Escape", "wait 0.02", "up Escape");
        Assert.Equal(1f, Time.timeScale);
        Run("click SpawnTwilightSparkle", "down Escape", "wait 0.02", "up Escape");
        Assert.Equal(0f, Time.timeScale);
        Expect(true, PauseScreen);
        Expect(false, PlayScreen);
        Run("click Resume");
        Assert.Equal(1f, Time.timeScale);
        Expect(false, PauseScreen);
        Expect(true, PlayScreen);
        WaitFor("Coin");
        // Scoring before leaving through the pause screen checks that the title screen resets the
        // score as well as the time scale.
        Run("touch Player Coin", "click Pause", "click TitleScreen");
        Assert.Equal(0, Engine.Scene);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, GameManager._Score);
        Assert.False(GameManager._GameStarted);
        Expect(true, Menu);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        // Main reads these lines. The Quit click sets Engine.Quit, so "show" is never read and
        // "time scale" is never printed.
        Console.SetIn(new StringReader("click Quit\nshow\n"));
        Program.Main();
        Assert.True(Engine.Quit);
        Assert.DoesNotContain("time scale", _Output.ToString());
    }

    [Fact]
    public void SunBurstPreviewsAndCoinsTurnEveryFrame()
    {
        Assert.True(TurnsInAFrame(Find("SunBurst")));
        Run("click Play", "click RDIconEnter");
        Assert.True(TurnsInAFrame(Find("RDPrev")));
        Run("click SpawnRainbowDash");
        Assert.True(TurnsInAFrame(WaitFor("Coin")));
    }

    [Fact]
    public void EachRollSetsTheSpikesEdgeAndSpeed()
    {
        Run("click SpawnTwilightSparkle");
        // Starting at forward speed means the first spike cannot count as forward after back.
        float previous = 32.1f;
        bool forwardAfterBack = false;
        foreach ((GameObject spike, Vector3 at) in Spawned(40f).Where(spawn => spawn.Obj.tag == "Spike"))
        {
            float speed = spike.GetComponent<MoveSpikeVER>()._SpikeSpeed;
            // Roll 1: z 98 going back; rolls 0 and 2: z -98 going forward, whatever came before.
            Assert.True(at.z == 98f ? speed == -32.1f : at.z == -98f && speed == 32.1f);
            // Records whether a forward spike ever directly follows a back one.
            forwardAfterBack |= speed == 32.1f && previous == -32.1f;
            previous = speed;
        }
        Assert.True(forwardAfterBack);
    }

    [Fact]
    public void TheSpawnIntervalStopsShorteningAtAbout0Point15Seconds()
    {
        Run("click SpawnTwilightSparkle", "wait 240");
        // About 200 spawns in 30 seconds is one every 0.15 seconds.
        Assert.InRange(Spawned(30f).Count, 199, 201);
    }

    [Fact]
    public void AHighScoreIsSavedOnlyWhenBeaten()
    {
        Restart("HiScore=2");
        Run("click SpawnTwilightSparkle");
        for (int coins = 1; coins <= 3; coins++)
        {
            WaitFor("Coin");
            Run("touch Player Coin", "wait 0.2");
            // With 2 saved, the first two coins leave it at 2 and the third raises it to 3.
            Assert.Equal(Math.Max(coins, 2), PlayerPrefs.GetInt("HiScore"));
            Assert.Equal("HiScore: " + Math.Max(coins, 2), Text("HiScoreTextGameObject"));
        }
    }

    [Fact]
    public void RunningStartsOnlyFromTheGround()
    {
        // Shift and W are pressed while airborne after the jump, so that second moves at walking
        // speed only.
        Run("click SpawnTwilightSparkle", "down Space", "stay Player Ground", "up Space", "down LeftShift", "down W", "wait 1");
        Assert.Equal(-12.2f, Player.z, 0.01f);
        Run("touch Player Ground", "wait 1");
        // After the landing touch, the expected value reads as one frame at walking speed (0.244)
        // plus 50 frames at one unit each.
        Assert.Equal(-12.2f - 0.244f - 50f, Player.z, 0.01f);
    }

    [Fact]
    public void TimeScaleZeroStopsMovementAndTimers()
    {
        Run("click SpawnTwilightSparkle");
        WaitFor("Coin");
        // The coin's ground timer is running when Escape is pressed and one frame runs; W is
        // pressed only after the pause.
        Run("touch Coin Ground", "down Escape", "wait 0.02", "down W");
        Dictionary<GameObject, Vector3> paused = Engine.Objects.ToDictionary(obj => obj, obj => obj.transform.position);
        Run("wait 10");
        // Equal dictionaries mean no object moved, appeared or went, so the coin's timer did not
        // fire during 10 seconds at time scale 0.
        Assert.Equal(paused, Engine.Objects.ToDictionary(obj => obj, obj => obj.transform.position));
    }
}
