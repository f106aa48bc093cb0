// The host's part, as the engine and the editor's scene files would do it: builds the intro and Game
// scenes in code, starts with the intro, and runs frames on the engine stand-in from typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
    /// <summary>The intro movie and its sound: blank placeholders this many seconds long.</summary>
    public static float IntroLength = 4;
    /// <summary>The GUI camera and the wheels sit this far above the board, out of the main camera's rays.</summary>
    public const float WheelY = 100;

    public static readonly Color[] Palette =
    {
        new Color(1, 0.2f, 0.2f), new Color(1, 0.6f, 0), new Color(1, 1, 0.2f),
        new Color(0.2f, 0.8f, 0.2f), new Color(0.2f, 0.9f, 0.9f), new Color(0.3f, 0.4f, 1),
        new Color(0.7f, 0.3f, 1), new Color(1, 0.4f, 0.8f), new Color(0.6f, 0.4f, 0.2f),
    };

    public static void Boot()
    {
        // Engine.Boot loads Intro at once by looking its name up in Builders, so every builder
        // must be registered before that call; an unregistered name throws KeyNotFoundException
        // there.
        Engine.Builders["Intro"] = BuildIntro;
        Engine.Builders["Game"] = () => BuildGame(false);
        // TestBench is the Game scene with preset settings, settings managed by the config, and
        // markers laid out in a circle instead of a box.
        Engine.Builders["TestBench"] = () => BuildGame(true);
        // Resets the clock to 0, builds Intro and runs Awake on its behaviours; Start waits for
        // the first frame.
        Engine.Boot("Intro");
    }

    static void BuildIntro()
    {
        // The camera looks along +z, so z -10 puts the scene in front of it.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var intro = new GameObject("Intro");
        intro.AddComponent<AudioSource>().clip = new AudioClip { name = "intro sound", length = IntroLength };
        var play = intro.AddComponent<PlayIntroSound>();
        play.MyVideoTexture = new MovieTexture { name = "intro movie", duration = IntroLength };
        play.skinrest = new GUISkin();
    }

    static void BuildGame(bool testBench)
    {
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -5);
        // Engine calls Awake, Start, Update and OnGUI in the order objects joined the scene, so
        // the config's methods run before the board's and the manager's.
        var config = new GameObject("GameConfig").AddComponent<GameConfig>();
        config.colorList = Palette;
        config.manageSettings = testBench;
        if (testBench)
        {
            config.levelOfDifficulty = GameConfig.Difficulties.Beginner;
            config.relaxMode = true;
            config.enableShowHint = true;
            config.leaveMarkersOnColoredCell = true;
            config.hintLightnessController = 5;
            config.hintTimeController = 1.5f;
        }

        // Prefab takes the template out of the scene, so it gets no calls and no raycasts; only
        // clones of it take part.
        var marker = Engine.Prefab(new GameObject("Marker"));
        marker.AddComponent<Renderer>();
        marker.transform.position = new Vector3(0, 0, -0.1f);
        var cell = Engine.Prefab(new GameObject("Cell"));
        cell.AddComponent<Renderer>();
        cell.AddComponent<Collider>();
        var cellScript = cell.AddComponent<CCell>();
        cellScript.markerPrefab = marker;
        cellScript.markerDistributionPattern = testBench ? CCell.Patterns.Circle : CCell.Patterns.Box;

        // The board stays in the scene and its GameObject is handed over as the manager's prefab;
        // Screen finds a board only by the exact name "Sudoku", which a clone named
        // "Sudoku(Clone)" does not match.
        var sudoku = new GameObject("Sudoku").AddComponent<CSudoku>();
        sudoku.cellPrefab = cell;

        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.sudokuPrefab = sudoku.gameObject;
        manager.newGameClip = new AudioClip { name = "new game" };
        manager.gameCompletedClip = new AudioClip { name = "completed" };
        manager.cellSelectedClip = new AudioClip { name = "selected" };
        manager.valueEnteredClip = new AudioClip { name = "entered" };
        manager.valueDeniedClip = new AudioClip { name = "denied" };
        manager.valueDeletedClip = new AudioClip { name = "deleted" };
        manager.sevenSeg = new GUIStyle();
        // Inactive, so it gets no calls and no raycasts until something activates it; Screen
        // reports it only while it is active.
        manager.gameOver = new GameObject("Game Over") { active = false };

        // Created after Main Camera, so Camera.main, the first active camera in scene order, stays
        // the main one.
        var guiCamera = new GameObject("GUI Camera").AddComponent<Camera>();
        // With orthographicSize 5 the main camera's rays start between y -5 and 5, far from the
        // wheels at y 100; this camera sits at the wheels' height.
        guiCamera.transform.position = new Vector3(0, WheelY, -5);
        manager.colorWheelPrefab = Wheel("Colour Wheel", guiCamera);
        manager.markerWheelPrefab = Wheel("Marker Wheel", guiCamera);
    }

    // Ten parts, part 0 delete and parts 1-9 the colours, and a collider over the ring.
    static GameObject Wheel(string name, Camera guiCamera)
    {
        var wheel = new GameObject(name);
        wheel.transform.position = new Vector3(0, WheelY, 0);
        // The wheel's only collider: a ray from the GUI camera hits it when it starts within 1
        // unit of the wheel centre in x and y, for example between y 99 and 101.
        wheel.AddComponent<Collider>().size = new Vector3(2, 2, 1);
        var script = wheel.AddComponent<CGUIWheel>();
        script.cShapeGUIcamera = guiCamera;
        script.parts = Enumerable.Range(0, 10).Select(i => Part(name + " part " + i)).ToArray();
        script.carret = Part(name + " carret");
        return wheel;
    }

    /// <summary>
    /// Parts have a renderer but no collider, so a ray can hit only the wheel's own box; they stay
    /// in the scene, not as prefabs.
    /// </summary>
    static GameObject Part(string name)
    {
        var part = new GameObject(name);
        part.AddComponent<Renderer>();
        return part;
    }

    /// <summary>Runs one typed command and returns the screen after it.</summary>
    public static string Execute(string line)
    {
        // A null separator splits on any whitespace, and empty entries from repeated spaces are
        // dropped; a blank line only redraws the screen without running a frame.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return Screen();
        // A bad number or an unknown command raises FormatException, and too few words raise
        // IndexOutOfRangeException; only these two give the usage text, and any other exception
        // leaves Execute.
        try
        {
            Run(w);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            return "commands: press|release|click <button> <x> <y>, wait <seconds>, load <scene>, send <object> <method> <text>";
        }
        return Screen();
    }

    static void Run(string[] w)
    {
        // Invariant culture, so "0.5" parses the same under every system locale.
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "press":
            case "release":
            case "click":
                // The position is set before any frame runs, in screen pixels from the bottom left
                // of the 800 by 600 screen.
                Input.mousePosition = new Vector3(F(2), F(3), 0);
                int button = int.Parse(w[1]);
                // press is one frame with the button down and release is one frame with it up;
                // click does both in two frames, then waits 0.25 s, which is five more frames at a
                // 0.05 s step, or 0.35 s in all.
                if (w[0] != "release") Engine.Frame(press: button);
                if (w[0] != "press") Engine.Frame(release: button);
                if (w[0] == "click") Wait(0.25f);
                break;
            case "wait":
                Wait(F(1));
                break;
            case "load":
                // This only records the scene. It is swapped in at the end of the next frame, so
                // the new scene has had Awake but gets its Start one frame later.
                Application.LoadLevel(w[1]);
                Engine.Frame();
                break;
            case "send":
                // The words after the method name are joined with single spaces into one string
                // argument, so only a method taking a string is found; First throws when no object
                // has the name.
                Engine.Objects.First(o => o.name == w[1]).SendMessage(w[2], string.Join(" ", w.Skip(3)));
                Engine.Frame();
                break;
            default:
                throw new FormatException();
        }
    }

    static void Wait(float seconds)
    {
        // Rounds to whole frames: wait 1 runs 20 frames, wait 0.02 rounds 0.4 down to none, and a
        // negative wait runs none.
        for (int i = (int)Math.Round(seconds / Engine.Step); i > 0; i--) Engine.Frame();
    }

    /// <summary>The screen as text: what the GUI drew, the game-over object, the wheels and the board.</summary>
    public static string Screen()
    {
        // Drawn holds only what OnGUI drew in the last frame, so the GUI lines describe that frame
        // alone.
        var s = new StringBuilder($"-- {Engine.Scene}, {Time.time:0.00} s\n");
        foreach (string drawn in Engine.Drawn) s.Append(drawn).Append('\n');
        GameObject gameOver = Engine.Objects.FirstOrDefault(o => o.name == "Game Over");
        if (gameOver != null && gameOver.active) s.Append("GAME OVER shown\n");
        CCell[] cells = Engine.Objects.FirstOrDefault(o => o.name == "Sudoku")?.GetComponent<CSudoku>().Cells;
        // With no board, as in the intro, only the header and the GUI lines are returned.
        if (cells == null) return s.ToString();
        // A wheel counts as open when it has a current cell and its part 0 is rendered.
        foreach (CGUIWheel wheel in Engine.Objects.Select(o => o.GetComponent<CGUIWheel>()).Where(w => w != null))
            if (wheel.CurrentCell != null && wheel.parts[0].renderer.enabled)
                s.Append($"{wheel.name} open on {Place(Array.IndexOf(cells, wheel.CurrentCell))}\n");
        s.Append("board (colour number, . empty, * given, ~ dimmed by a hint):\n");
        for (int row = 0; row < 9; row++)
        {
            for (int col = 0; col < 9; col++)
            {
                // Cells are read row by row, so row 2, column 4 is index 22.
                CCell cell = cells[row * 9 + col];
                if (cell == null) continue;
                Color shown = cell.renderer.material.color, colour = cell.ColorValue;
                // A cell is dimmed when the shown colour's channel sum is below 40% of its own
                // colour's sum. For colour (1, 0.2, 0.2) the sum is 1.4, and a shown (0.1, 0.1,
                // 0.1) gives 0.3 × 2.5 = 0.75 < 1.4; a colour summing to 0 is never dimmed.
                bool dimmed = (shown.r + shown.g + shown.b) * 2.5f < colour.r + colour.g + colour.b;
                // For example "7*~" for a given 7 that a hint dimmed, padded to four characters.
                string text = (cell.IntValue == 0 ? "." : cell.IntValue.ToString()) + (cell.isGiven ? "*" : "") + (dimmed ? "~" : "");
                s.Append(text.PadRight(4));
            }
            s.Append('\n');
        }
        for (int i = 0; i < cells.Length; i++)
        {
            GameObject[] markers = cells[i]?.Markers;
            // Marker v sits at index v - 1, so each cell needs at least nine markers; the values
            // whose renderer is enabled are listed.
            int[] shown = markers == null ? new int[0] : Enumerable.Range(1, 9).Where(v => markers[v - 1].renderer.enabled).ToArray();
            if (shown.Length > 0) s.Append($"markers on {Place(i)}: {string.Join(" ", shown)}\n");
        }
        return s.ToString();
    }

    /// <summary>
    /// Zero-based: Place(22) gives row 2 column 4.
    /// </summary>
    static string Place(int index) => $"row {index / 9} column {index % 9}";

    static void Main()
    {
        // The first screen is printed before any frame, with Awake done and the clock at 0; after
        // that, each input line is one command until input ends.
        Boot();
        Console.WriteLine(Screen());
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(Execute(line));
    }
}
