/*
 * Drives the game from standard input. Begin hands the three scene layouts to SceneManager, queues
 * scene 0 and runs one frame, so the title menu is built and its scripts started. Main then passes
 * each line to Run until input ends or Engine.Quit is set. Run maps each command word to one of: a
 * key press or release, a GameManager method called inside one frame, a contact between tagged
 * objects, a wait of whole frames, or a printout of the live objects. Each layout builds its scene
 * from blank objects and fills GameManager's public fields by name through reflection, so every
 * name in those strings must match such a field.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the host's part. It lays out the three scenes in code with blank objects, gives
/// them to the engine stand-in, takes typed commands, runs frames and prints what the scene shows.
/// </summary>
public static class Program
{
    // Function(s):
    public static void Main()
    {
        // Begin must come first so that a scene exists before any command refers to its objects.
        Begin();
        // Quit is checked before each read, so a quit set during one command's frame stops the
        // loop before the next line is read; a null line, at end of input, also ends it.
        for (string line; !Engine.Quit && (line = Console.ReadLine()) != null;)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Gives the stand-in the scene layouts, lays out the title menu and starts it.
    /// </summary>
    public static void Begin()
    {
        // Invariant culture makes float.Parse in "wait" and the "0.##" formats in printouts use a
        // dot whatever the machine's locale is.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The array index is the build index that LoadScene takes: 0 is the title menu, 1 the play
        // scene, 2 game over.
        SceneManager.Layouts = new Action[] { TitleMenu, PlayScene, GameOver };
        // LoadScene only marks scene 0 as pending; at the end of the frame that follows, objects
        // are cleared, TitleMenu runs and the new scripts get Start.
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>
    /// Carries out one typed command; one that it cannot gets a one-line message.
    /// </summary>
    public static void Run(string line)
    {
        // Dropping empty entries makes repeated spaces harmless and turns a blank line into no
        // words at all.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // FirstOrDefault yields null for an empty or blank line, which is then ignored.
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "click":
                    // A missing argument makes words[1] throw; the catch below turns that into the
                    // one-line message.
                    Click(words[1]);
                    break;
                case "down":
                    // Enum.Parse is case-sensitive, so "down w" fails. Pressing runs no frame;
                    // scripts first see the key in the next frame run, for example by a wait.
                    Input.Press(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "up":
                    Input.Release(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "wait":
                    // Seconds become whole frames of Engine.Step (0.02 s): "wait 1" runs 50
                    // frames, "wait 0.02" runs 1. The loop stops early if a frame sets Quit.
                    for (int frames = (int)Math.Round(float.Parse(words[1]) / Engine.Step); frames > 0 && !Engine.Quit; frames--)
                    {
                        Engine.Frame();
                    }
                    break;
                case "touch":
                    // "touch" delivers OnCollisionEnter and "stay" OnCollisionStay; both objects
                    // receive the message, each naming the other.
                    Contact("OnCollisionEnter", words[1], words[2]);
                    break;
                case "stay":
                    Contact("OnCollisionStay", words[1], words[2]);
                    break;
                case "show":
                    Show();
                    break;
                default:
                    throw new ArgumentException("no such command");
            }
        }
        catch (Exception e)
        {
            // Any failure in a command, such as a bad number, unknown key, missing object or
            // unknown field, is printed here and reading goes on.
            Console.WriteLine($"cannot do '{line}': {e.Message}");
        }
    }

    // Method(s):
    /// <summary>
    /// Calls in one frame what a button, or a pointer entering or leaving an icon, calls.
    /// </summary>
    private static void Click(string method)
    {
        // GetMethod with no parameter types finds only a public parameterless method. The
        // declaring-type check rejects inherited ones such as ToString, and a null result rejects
        // unknown names.
        if (typeof(GameManager).GetMethod(method, Type.EmptyTypes)?.DeclaringType != typeof(GameManager))
        {
            throw new ArgumentException("no button calls " + method);
        }
        // First throws if no object is named GameManager, which Run reports as a failed command.
        GameObject manager = Engine.Objects.First(obj => obj.name == "GameManager");
        // The message is sent in the frame's events slot: after Start for new scripts and before
        // Update.
        Engine.Frame(() => manager.SendMessage(method));
    }

    /// <summary>
    /// The first live objects with the two tags meet in one frame's physics step.
    /// </summary>
    private static void Contact(string message, string tag1, string tag2)
    {
        // Both objects are looked up before the frame runs, so each must already be live and
        // active when the command is given.
        GameObject first = Tagged(tag1);
        GameObject second = Tagged(tag2);
        Engine.Frame(() =>
        {
            // An object without a Collider gives the other side a Collision with a null collider.
            first.SendMessage(message, new Collision { collider = second.GetComponent<Collider>() });
            second.SendMessage(message, new Collision { collider = first.GetComponent<Collider>() });
        });
    }

    private static GameObject Tagged(string tag)
    {
        // The first active match wins. Prefabs are not in Engine.Objects, so only spawned copies
        // can match.
        return Engine.Objects.FirstOrDefault(obj => obj.tag == tag && obj.activeSelf) ?? throw new ArgumentException("no live object tagged " + tag);
    }

    private static void Show()
    {
        Console.WriteLine($"scene {Engine.Scene}, time scale {Time.timeScale}");
        // Prints only active objects; the optional parts are appended only when that component is
        // present.
        foreach (GameObject obj in Engine.Objects.Where(obj => obj.activeSelf))
        {
            string line = $"{obj.name} [{obj.tag}] at {obj.transform.position} rotation {obj.transform.rotation}";
            line += obj.GetComponent<TMP_Text>() is TMP_Text text ? $" text \"{text.text}\"" : "";
            line += obj.GetComponent<Animator>() is Animator animator ? $" triggers [{string.Join(" ", animator.Triggers)}]" : "";
            line += obj.GetComponent<Rigidbody>() is Rigidbody body ? $" velocity {body.velocity}" : "";
            Console.WriteLine(line);
        }
    }

    /// <summary>
    /// Prints the scene's index and lays out its GameManager, filling the fields named with blank
    /// objects of those names, and HiScoreText.
    /// </summary>
    private static GameManager Manager(int scene, string active, string inactive)
    {
        Console.WriteLine("scene " + scene);
        // The GameObject constructor adds the object to Engine.Objects, so the manager is in the
        // scene being laid out.
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        // Both lists become blank objects. Each is active only if its name is in the first list,
        // and each is stored in the GameManager field of the same name.
        foreach (string name in (active + " " + inactive).Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            GameObject part = new GameObject(name);
            part.SetActive(active.Split(' ').Contains(name));
            // GetField returns null for a name with no public field, and SetValue on it throws.
            typeof(GameManager).GetField(name).SetValue(manager, part);
        }
        // HiScoreTextGameObject is in the lists of all three scenes, so this line never meets an
        // unset field.
        manager.HiScoreText = manager.HiScoreTextGameObject.AddComponent<TMP_Text>();
        return manager;
    }

    /// <summary>
    /// A blank object with a collider, kept out of the scene.
    /// </summary>
    private static GameObject Prefab(string name, string tag)
    {
        // A prefab is removed from Engine.Objects so frames neither start its scripts nor show it.
        // Instantiate copies it back into the scene.
        GameObject prefab = new GameObject(name) { tag = tag };
        prefab.AddComponent<Collider>();
        Engine.Objects.Remove(prefab);
        return prefab;
    }

    private static void TitleMenu()
    {
        string previews = "TSPrev FSPrev RDPrev PPPrev RYPrev AJPrev";
        GameManager manager = Manager(0, "SunBurst Logo PlayButton InstructionsButton CreditsButton HiScoreTextGameObject",
            "BackButton InstructionsText CreditsText1 CreditsText2 CreditsText3 CreditsText4 CreditsText5 CreditsText6 ChooseAPonyText " +
            "TwilightButton ApplejackButton RainbowDashButton PinkiePieButton RarityButton FluttershyButton " +
            "TwilightText ApplejackText RainbowDashText PinkiePieText RarityText FluttershyText " + previews);
        manager.SunBurst.AddComponent<RectTransform>();
        // Speeds are set during layout, before the StartScripts call that follows the scene load.
        manager.SunBurst.AddComponent<SunBurstSpin>()._SpinSpeed = 20f;
        foreach (string name in previews.Split(' '))
        {
            ((GameObject)typeof(GameManager).GetField(name).GetValue(manager)).AddComponent<SpinGameObject>()._SpinSpeed = 45f;
        }
    }

    private static void PlayScene()
    {
        GameManager manager = Manager(1, "ScoreTextGameObject HiScoreTextGameObject PauseButton", "WhiteOverlay PausedText ResumeButton TitleScreenButton");
        manager.ScoreText = manager.ScoreTextGameObject.AddComponent<TMP_Text>();
        // Ground stays in the scene with a collider, so "touch" and "stay" commands can name its
        // tag.
        new GameObject("Ground") { tag = "Ground" }.AddComponent<Collider>();
        // Each name must be a GameManager field; each character is a hidden prefab tagged Player.
        foreach (string name in new[] { "TwilightSparkle", "Fluttershy", "PinkiePie", "RainbowDash", "Rarity", "Applejack" })
        {
            GameObject character = Prefab(name, "Player");
            PlayerController controller = character.AddComponent<PlayerController>();
            controller._PlayerWalkSpeed = 12.2f;
            controller._PlayerWalkTurnSpeed = 90f;
            controller._JumpStrength = 8f;
            controller._Bounds = 95f;
            controller.CoinCollect = new AudioClip { name = "CoinCollect" };
            character.AddComponent<Animator>();
            character.AddComponent<Rigidbody>();
            character.AddComponent<AudioSource>();
            typeof(GameManager).GetField(name).SetValue(manager, character);
        }
        // The spike takes whatever _SpikeSpeedVariable holds on the fresh manager at layout time.
        manager.SpikeVer = Prefab("SpikeVer", "Spike");
        manager.SpikeVer.AddComponent<MoveSpikeVER>()._SpikeSpeed = manager._SpikeSpeedVariable;
        manager.Coin = Prefab("Coin", "Coin");
        manager.Coin.AddComponent<Coin>();
        manager.Coin.AddComponent<SpinGameObject2>()._SpinSpeed = 90f;
    }

    private static void GameOver()
    {
        // Game over shows only the high score and a way back to the title; it has no hidden parts.
        Manager(2, "HiScoreTextGameObject TitleScreenButton", "");
    }
}
