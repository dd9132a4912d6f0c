// Does the engine's part for the game's scripts: builds the scene in code (a scene file would do
// that in the engine), runs its frames, takes typed commands and prints the screen.
// Commands, one a line: wait S | hold KEY S | click METHOD [ARG]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Build assigns these on each run, so after the scene is built again they point at the new
    /// objects; Display and Click read them and need Start to have loaded the scene first.
    /// </summary>
    static scr_gameManager gameManager;
    static SoupSystem soupSystem;
    static MonoBehaviour[] scripts;
    static GameObject canvas;
    static List<Text> texts;
    static Transform cursor;
    static LineRenderer line;

    /// <summary>
    /// Start loads the scene before the first Display, which reads the fields that Build fills. The
    /// loop ends when standard input ends and ReadLine gives null. After each command its answer,
    /// if any, is printed, then the screen.
    /// </summary>
    public static void Main()
    {
        Start();
        Console.WriteLine(Display());
        string command;
        while ((command = Console.ReadLine()) != null)
        {
            string answer = Run(command);
            if (answer != null)
            {
                Console.WriteLine(answer);
            }
            Console.WriteLine(Display());
        }
    }

    /// <summary>
    /// Registers the scene as scene 0, so that a restart builds it anew, and loads it.
    /// </summary>
    public static void Start()
    {
        // The invariant culture makes float.TryParse in Run and the number formats in Display use
        // a dot for decimals on any machine, so "wait 1.5" parses as 1.5.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        UnityEngine.Screen.width = 1280;
        UnityEngine.Screen.height = 720;
        SceneManager.Register(0, Build);
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Runs one typed command; gives the line to answer with, or null.
    /// </summary>
    public static string Run(string command)
    {
        // Runs of spaces count as one separator, so "wait  2" still gives two words.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds;
        KeyCode key;
        // A number that does not parse or a key name that KeyCode lacks fails the branch and falls
        // through to the unknown-command answer, e.g. "wait x" or "hold Space 1".
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out seconds))
        {
            Wait(seconds);
        }
        else if (words.Length == 3 && words[0] == "hold" && Enum.TryParse(words[1], out key) && float.TryParse(words[2], out seconds))
        {
            // The key stays held for the waited frames and is then let go. The extra frame after
            // LetGo is the one in which scripts see GetKeyUp, since Input clears released keys at
            // the end of every frame.
            Input.Hold(key);
            Wait(seconds);
            Input.LetGo(key);
            Engine.RunFrame();
        }
        else if (words.Length >= 2 && words.Length <= 3 && words[0] == "click")
        {
            // Skip(2) leaves zero or one argument, so a clicked method can take at most one
            // parameter; "click Foo 3" passes ["3"].
            return Click(words[1], words.Skip(2).ToArray());
        }
        else
        {
            return "unknown command: " + command;
        }
        return null;
    }

    /// <summary>
    /// Runs round(seconds × 60) frames of 1/60 s each: 1.5 gives 90 frames, 0.01 gives 1 (0.6
    /// rounds up), and zero or a negative value gives none.
    /// </summary>
    static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            Engine.RunFrame();
        }
    }

    /// <summary>
    /// Presses an on-screen button: calls the public method of that name on the scene's scripts.
    /// </summary>
    static string Click(string method, string[] arguments)
    {
        // Scripts are tried in the order Build stores them, and the first whose own public
        // instance method has this name and argument count is called. DeclaredOnly keeps inherited
        // methods out.
        foreach (MonoBehaviour script in scripts)
        {
            MethodInfo button = script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (button == null || button.GetParameters().Length != arguments.Length)
            {
                continue;
            }
            object[] values;
            try
            {
                // Each text argument is converted to its parameter's type, e.g. "3" to an int 3; a
                // text that does not parse throws FormatException.
                values = button.GetParameters().Select((p, i) => Convert.ChangeType(arguments[i], p.ParameterType)).ToArray();
            }
            catch (FormatException)
            {
                // arguments[0] exists here, because a conversion only runs, and so can only fail,
                // when there is an argument.
                return "no button calls " + method + " " + arguments[0];
            }
            // The method runs at once, between frames; a coroutine that it starts runs to its
            // first yield now and goes on only in later frames.
            button.Invoke(script, values);
            return null;
        }
        return "no button calls " + method + " " + string.Join(" ", arguments);
    }

    /// <summary>
    /// The screen: the view, the fade, the UI, the texts, the dish and, while the decoder runs, the
    /// cursor and the line near it.
    /// </summary>
    public static string Display()
    {
        StringBuilder screen = new StringBuilder();
        // The shown view is the first camera whose object is active in the hierarchy, so the code
        // relies on at least one view being active. Build starts with only view 8 active.
        int view = Array.FindIndex(gameManager.views, v => v.gameObject.activeInHierarchy);
        Rect rect = gameManager.views[view].rect;
        screen.AppendLine($"view {view}, rect x {rect.x:0.###} y {rect.y:0.###} width {rect.width:0.###} height {rect.height:0.###}");
        // The fade line appears only while the fade image is not fully transparent; Build starts
        // it opaque, at alpha 1.
        if (gameManager.fadeScreen.color.a != 0)
        {
            screen.AppendLine($"fade {gameManager.fadeScreen.color.a:0.00}");
        }
        screen.AppendLine("ui: " + string.Join(", ", ActiveUI(canvas.transform)));
        // Only texts whose object is active and that hold some text are printed, by object name,
        // in the order Label created them.
        foreach (Text text in texts.Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)))
        {
            screen.AppendLine(text.name + ": " + text.text);
        }
        // Each direct child of the dish root is printed with its renderer's colour, each channel
        // to two decimals.
        foreach (Transform part in soupSystem.soupRoot.transform)
        {
            Color colour = part.GetComponent<Renderer>().material.color;
            screen.AppendLine($"dish {part.name}, colour {colour.r:0.00} {colour.g:0.00} {colour.b:0.00} {colour.a:0.00}");
        }
        if (gameManager.isReceiving && cursor.gameObject.activeInHierarchy)
        {
            // Only points of the decoder's line within 1.5 units of the cursor's x are shown, as
            // heights; with the cursor at x -27.5 these are the points with x from -29 to -26.
            IEnumerable<string> heights = Enumerable.Range(0, line.numPositions).Select(line.GetPosition)
                .Where(p => Math.Abs(p.x - cursor.localPosition.x) <= 1.5f).Select(p => p.y.ToString("0.00"));
            screen.AppendLine($"cursor {cursor.localPosition.y:0.00}, line near it {string.Join(" ", heights)}");
        }
        screen.Append('>');
        return screen.ToString();
    }

    /// <summary>
    /// Walks the canvas depth first and lists the names of objects that are themselves active. Text
    /// labels are left out by name, since their contents are printed apart, but their children are
    /// still visited. An inactive object hides its whole subtree, because its children are not
    /// visited.
    /// </summary>
    static IEnumerable<string> ActiveUI(Transform root)
    {
        foreach (Transform child in root)
        {
            if (child.gameObject.activeSelf)
            {
                if (child.GetComponent<Text>() == null)
                {
                    yield return child.name;
                }
                foreach (string name in ActiveUI(child))
                {
                    yield return name;
                }
            }
        }
    }

    /// <summary>
    /// Creates and wires the scene's objects, as the engine's scene file would.
    /// </summary>
    static void Build()
    {
        // A new list on each build, so that labels of the scene built before are not printed after
        // a restart.
        texts = new List<Text>();

        // Created first, so that its Start hides the decoder before the decoder starts.
        GameObject controller = Make("GameController", null, "GameController");
        gameManager = controller.AddComponent<scr_gameManager>();
        scr_audioManager audio = controller.AddComponent<scr_audioManager>();
        // Of the four ambient sources only the first and third get clips. Those two are set to
        // loop and started below, so they keep counting as playing until stopped.
        audio.ambientSources = new[]
        {
            Source("Ambience", controller, Clip("ohNo", 12)),
            Source("Narrator", controller, null),
            Source("RoomHum", controller, Clip("roomHum", 6)),
            Source("Teleporter", controller, null),
        };
        foreach (AudioSource ambience in new[] { audio.ambientSources[0], audio.ambientSources[2] })
        {
            ambience.loop = true;
            ambience.Play();
        }
        // Clip lengths are in seconds and set how long a played sound counts as playing, e.g. 8 s
        // for each narration.
        audio.narratorClips = new[] { Clip("narration1", 8), Clip("narration2", 8) };
        audio.oneShots = Source("OneShots", controller, null);
        audio.oneShotClips = new[]
        {
            Clip("door", 1), Clip("beamIn", 1.5f), Clip("teleporterStart", 2.5f), Clip("switch", 0.3f), Clip("ascend", 1),
            Clip("button", 0.2f), Clip("instructionsOpen", 0.3f), Clip("instructionsClose", 0.3f), Clip("success", 1), Clip("teleporterHum", 4),
        };
        audio.trashSoupSounds = new[]
        {
            Source("Trapdoors", controller, Clip("trapdoors", 0.5f)),
            Source("Fall", controller, Clip("fall", 0.5f)),
            Source("Landing", controller, null),
            Source("CoconutCrack", controller, Clip("coconut", 0.3f)),
            Source("Cutlery", controller, Clip("cutlery", 0.3f)),
        };
        audio.trashSoupClips = new[] { Clip("thud", 0.4f), Clip("splash", 0.4f) };

        canvas = Make("Canvas", null);
        GameObject fade = Make("Fade", null);
        gameManager.fadeScreen = fade.AddComponent<Image>();
        gameManager.fadeScreen.color = new Color(0, 0, 0, 1);
        // Nine UI groups, all starting inactive; the back buttons and the end button below are
        // placed under groups 3, 4 and 6.
        gameManager.uis = Enumerable.Range(0, 9).Select(i => Make("UI " + i, canvas.transform, "Untagged", false)).ToArray();
        gameManager.views = Enumerable.Range(0, 9).Select(i => View(i)).ToArray();
        gameManager.introObject = Make("introObject", canvas.transform);
        gameManager.backButtonDecoder = Make("backButtonDecoder", gameManager.uis[3].transform);
        gameManager.backButtonTeleporter = Make("backButtonTeleporter", gameManager.uis[4].transform);
        gameManager.backButtonScreen = Make("backButtonScreen", gameManager.uis[6].transform);
        gameManager.initEndButton = Make("initEndButton", gameManager.uis[6].transform, "Untagged", false);
        gameManager.restartButton = Make("restartButton", canvas.transform, "Untagged", false);
        gameManager.instructionsCanvas = Make("instructionsCanvas", canvas.transform, "Untagged", false);
        audio.subtitlesRoot = Make("subtitlesRoot", canvas.transform, "Untagged", false);
        audio.subtitles = Label("subtitles", audio.subtitlesRoot);

        GameObject decoderScreen = Make("DecoderScreen", null);
        gameManager.decoderText = Label("decoderText", decoderScreen);
        gameManager.decoderRate = Label("decoderRate", decoderScreen);
        gameManager.decoderBar = Label("decoderBar", decoderScreen);
        gameManager.decoderSwitch = Make("decoderSwitch", null);
        gameManager.teleporterLights_Off = Make("teleporterLights_Off", null);
        gameManager.teleporterLights_On = Make("teleporterLights_On", null);

        GameObject soupGen = Make("soupGen", null, "soupGen");
        soupSystem = soupGen.AddComponent<SoupSystem>();
        // Each animated part gets an Animator, so that playing a state on it prints a line.
        soupSystem.soupRoot = Animated("soupRoot", soupGen);
        soupSystem.trapDoorL = Animated("trapDoorL", soupGen);
        soupSystem.trapDoorR = Animated("trapDoorR", soupGen);
        soupSystem.buttonNo = Animated("buttonNo", soupGen);
        soupSystem.buttonYes = Animated("buttonYes", soupGen);
        soupSystem.definitionGroup = Make("definitionGroup", soupGen.transform, "Untagged", false);
        soupSystem.definitionText = Label("definitionText", soupSystem.definitionGroup);

        GameObject decoderGame = Make("DecoderGame", null, "DecoderGame");
        frequencyGameControl decoder = decoderGame.AddComponent<frequencyGameControl>();
        line = decoderGame.AddComponent<LineRenderer>();
        decoderGame.AddComponent<AudioSource>();
        decoder.lineLength = 200;
        decoder.cursorSounds = new[] { Clip("cursor1", 0.3f), Clip("cursor2", 0.3f), Clip("cursor3", 0.3f) };
        decoder.gameSounds = new[] { Clip("alarm", 1) };
        GameObject player = Make("Player", decoderGame.transform, "Player");
        player.AddComponent<AudioSource>();
        cursor = player.transform;
        // The cursor starts at x -27.5; Display picks the nearby points of the line around this x.
        cursor.localPosition = new Vector3(-27.5f, 0, 0);
        Make("wavePoint", decoderGame.transform, "wavePoint");
        decoder.beforeLine = Make("beforeLine", decoderGame.transform).AddComponent<LineRenderer>();
        decoder.afterLine = Make("afterLine", decoderGame.transform).AddComponent<LineRenderer>();
        // Registering the collision point as a resource takes it out of the scene, so its
        // moveCollisionPoint script gets no Awake and no frames.
        decoder.collisionPoint = Make("collisionPoint", null);
        decoder.collisionPoint.AddComponent<moveCollisionPoint>();
        Resources.Register("collisionPoint", decoder.collisionPoint);
        gameManager.decoderScript = decoder;

        // Click searches these four scripts, in this order.
        scripts = new MonoBehaviour[] { gameManager, audio, soupSystem, decoder };
        // Every placeholder is registered as a resource, so none of them stays in the scene.
        RegisterDishParts();
    }

    /// <summary>
    /// A blank placeholder for every part that SoupSystem loads by name.
    /// </summary>
    static void RegisterDishParts()
    {
        // Names follow base_X, container_X, utensil_X and ing_X_L with ing_X_S for each enum value
        // X, and the Empty ingredient gets no parts. A base counts as liquid when
        // HLP.PropLookupRed maps it to Liquid.
        foreach (HLP.baseProps soupBase in Enum.GetValues(typeof(HLP.baseProps)))
        {
            Part("base_" + soupBase, HLP.PropLookupRed(soupBase) == HLP.redProps.Liquid);
        }
        foreach (HLP.containerProps container in Enum.GetValues(typeof(HLP.containerProps)))
        {
            Part("container_" + container, false);
        }
        foreach (HLP.utensilProps utensil in Enum.GetValues(typeof(HLP.utensilProps)))
        {
            Part("utensil_" + utensil, false);
        }
        foreach (HLP.ingredientProps ingredient in Enum.GetValues(typeof(HLP.ingredientProps)))
        {
            if (ingredient != HLP.ingredientProps.Empty)
            {
                Part("ing_" + ingredient + "_L", false);
                Part("ing_" + ingredient + "_S", false);
            }
        }
    }

    static void Part(string name, bool liquid)
    {
        GameObject part = Make(name, null);
        // Each placeholder starts white with alpha 0, and all three of its soup colours also have
        // alpha 0. A copy made by Instantiate gets its own materials, so changing a copy's colour
        // leaves the placeholder as it is.
        part.AddComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
        soupFade fade = part.AddComponent<soupFade>();
        fade.isLiquid = liquid;
        fade.soupColors = new[] { new Color(0.8f, 0.5f, 0.2f, 0), new Color(0.4f, 0.6f, 0.2f, 0), new Color(0.7f, 0.2f, 0.1f, 0) };
        Resources.Register(name, part);
    }

    /// <summary>
    /// Every object of the scene is made here; by default it is an active, untagged root object.
    /// </summary>
    static GameObject Make(string name, Transform parent, string tag = "Untagged", bool active = true)
    {
        GameObject made = new GameObject(name);
        made.tag = tag;
        made.transform.parent = parent;
        made.SetActive(active);
        return made;
    }

    static Camera View(int index)
    {
        GameObject view = Make("View " + index, null, "Untagged", index == 8);
        view.AddComponent<camFix>();
        return view.AddComponent<Camera>();
    }

    /// <summary>
    /// Every label also goes into texts, the list that Display prints; a Text made another way
    /// would not be shown.
    /// </summary>
    static Text Label(string name, GameObject parent)
    {
        Text label = Make(name, parent.transform).AddComponent<Text>();
        texts.Add(label);
        return label;
    }

    static GameObject Animated(string name, GameObject parent)
    {
        GameObject animated = Make(name, parent.transform);
        animated.AddComponent<Animator>();
        return animated;
    }

    static AudioSource Source(string name, GameObject parent, AudioClip clip)
    {
        AudioSource source = Make(name, parent.transform).AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // A mono clip at 44100 Hz with seconds × 44100 samples, so its length comes back to the
        // seconds given: 0.3 gives 13230 samples, and 13230 / 44100 is 0.3 s.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
