// The engine's host part: builds the scene, turns typed commands into input, prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Handed to the manager's private colors field in Build; the colour test compares
    /// BlockMaterial's colour against these entries.
    /// </summary>
    public static readonly Color[] Palette = { new Color(1, 0.5f, 0), new Color(0, 0.5f, 1), new Color(0, 1, 0), new Color(1, 0, 1) };
    /// <summary>
    /// Build reassigns these on every load of the Game scene, so afterwards they refer to the new
    /// scene's objects.
    /// </summary>
    public static GameManager Manager;
    public static PlayerController Player;
    public static Material BlockMaterial;
    private static Text scoreText, speedUpText, gameOverScoreText, gameOverHiscoreText;
    private static Animator gameOverAnim;
    private static Image instructions;
    private static Toggle musicButton;

    public static void Main()
    {
        // Application.Quit raises quitting, which sets this flag, so the loop stops after printing
        // the screen of the command that quit; end of input stops it too.
        bool quit = false;
        Application.quitting += () => quit = true;
        Start();
        Console.WriteLine(Screen());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
            Console.WriteLine(Run(line));
    }

    public static void Start()
    {
        // LoadScene runs Host.Scenes[name], so the builder has to be registered before the scene
        // is loaded.
        Host.Scenes["Game"] = Build;
        SceneManager.LoadScene("Game");
        Host.Frame();
    }

    // Carries out one typed command and answers with the screen.
    public static string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float number = 100;
        // A number counts only as the second of exactly two words. 'tap 500' clicks at 500 and a
        // bare 'tap' at the default 100. An empty line, 'tap x' or three words switch on the empty
        // string and get the help text. A failed parse writes 0 into number, but hasNumber is then
        // false, so that 0 goes unused.
        bool hasNumber = words.Length == 2 && float.TryParse(words[1], CultureInfo.InvariantCulture, out number);
        int frames = 1;
        switch (words.Length == 1 || hasNumber ? words[0] : "")
        {
            case "tap": Host.Click(number); break;
            // Seconds become whole frames: with a delta of 0.02 s, 'wait 1' runs 50 frames, and
            // 'wait 0.01' rounds 0.5 to even, so no frame runs.
            case "wait" when hasNumber: frames = (int)Math.Round(number / Time.deltaTime); break;
            case "cancel" when !hasNumber: Host.Cancel(); break;
            case "music" when !hasNumber:
                // isOn is flipped before the manager is called, as a real Toggle has already
                // changed its value when its handler runs.
                musicButton.isOn = !musicButton.isOn;
                Manager.MusicButtonToggle();
                break;
            case "restart" when !hasNumber: Manager.RestartGame(); break;
            default: return "commands: tap, tap Y (height of 1920), wait S (seconds), cancel, music, restart";
        }
        // Commands other than wait advance exactly one frame, so their effect shows in the
        // returned screen; wait runs its computed count, which can be zero.
        for (int i = 0; i < frames; i++)
            Host.Frame();
        return Screen();
    }

    // What the UI shows, then a map from above around the camera: forward (+z) up, left (-x) left.
    public static string Screen()
    {
        var shown = new List<string>();
        if (instructions.gameObject.activeSelf) shown.Add("tap to start");
        if (scoreText.gameObject.activeSelf) shown.Add("score " + scoreText.text);
        // The speed-up message counts as shown whenever its text is not empty, whether or not its
        // object is active.
        if (speedUpText.text != "") shown.Add(speedUpText.text);
        if (Host.Trigger(gameOverAnim) != null) shown.Add($"game over: score {gameOverScoreText.text}, best {gameOverHiscoreText.text}");
        var c = BlockMaterial.color;
        // Invariant formatting keeps a dot as the decimal separator under any culture; a channel
        // of 0.5 prints as 0.50.
        shown.Add(FormattableString.Invariant($"music {(Manager.MusicIsOn ? "on" : "off")} | colour {c.r:0.00} {c.g:0.00} {c.b:0.00} | speed {Player.Speed} | trail {(Player.trail.activeSelf ? "on" : "off")}"));

        // Cells are keyed by rounded x and z only, so height is dropped; later marks overwrite
        // earlier ones, which makes the order of the calls below the drawing priority.
        var cells = new Dictionary<(int, int), char>();
        void Mark<T>(char symbol, Func<T, bool> shows) where T : Component
        {
            foreach (var part in Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(p => p != null && shows(p)))
                cells[((int)Math.Round(part.transform.position.x), (int)Math.Round(part.transform.position.z))] = symbol;
        }
        Mark<Block>('#', b => true);
        Mark<GemPickup>('*', g => true);
        // In this scene only the Speed Up objects get a MeshRenderer, so '>' marks speed-ups, and
        // one whose renderer is disabled is left off; a TrailRenderer is not a MeshRenderer, so
        // the trail is never matched.
        Mark<MeshRenderer>('>', r => r.enabled);
        Mark<PlayerController>('@', p => true);
        var eye = Camera.main.transform.position;
        // The 13 by 13 window leans toward -x and +z: columns run from camera x-9 to x+3, rows
        // from z+9 at the top down to z-3, where the path grows left and forward.
        int x0 = (int)Math.Round(eye.x), z0 = (int)Math.Round(eye.z);
        var rows = Enumerable.Range(-3, 13).Reverse().Select(z => new string(Enumerable.Range(-9, 13)
            .Select(x => cells.TryGetValue((x0 + x, z0 + z), out var s) ? s : '.').ToArray()));
        return string.Join(" | ", shown) + "\n" + string.Join("\n", rows);
    }

    // The scene "Game", as the engine's loader would create it, fields set by name.
    private static void Build()
    {
        var player = new GameObject(Tags.Player) { tag = Tags.Player };
        player.transform.position = new Vector3(0, 4, 0);
        Player = player.AddComponent<PlayerController>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>();
        Child(player, "Trail", Vector3.zero).AddComponent<TrailRenderer>();
        var eye = Child(player, "Main Camera", new Vector3(0, 6, 0));
        eye.tag = "MainCamera";
        eye.AddComponent<Camera>();

        var sparkles = new GameObject("Sparkles");
        sparkles.AddComponent<SparcleTimeout>();
        // The sparkle template stays inactive, so the map skips it; it is only handed to each gem
        // as sparclesPrefab.
        sparkles.SetActive(false);
        var left = BlockPrefab(sparkles);
        // Instantiate re-points the copy's gem and speedUp fields at the copy's own children,
        // while sparclesPrefab, outside the hierarchy, keeps pointing at the shared template;
        // copies stay inactive like the original.
        var top = UnityEngine.Object.Instantiate(left);
        var start = UnityEngine.Object.Instantiate(left);
        start.transform.position = new Vector3(0, 3, 0);
        start.SetActive(true);

        scoreText = NewText("Score");
        speedUpText = NewText(Tags.SpeedUpText);
        speedUpText.gameObject.tag = Tags.SpeedUpText;
        gameOverAnim = new GameObject("Game Over Panel").AddComponent<Animator>();
        gameOverScoreText = NewText("Game Over Score");
        gameOverHiscoreText = NewText("Game Over Best");
        instructions = new GameObject("Start Instructions").AddComponent<Image>();
        musicButton = new GameObject("Music Button").AddComponent<Toggle>();

        var manager = new GameObject("GameManager");
        manager.AddComponent<AudioSource>();
        Manager = manager.AddComponent<GameManager>();
        BlockMaterial = new Material();
        Set(Manager, ("blockPrefabs", new[] { left, top }), ("previousBlock", start), ("colors", Palette),
            ("blockMaterial", BlockMaterial), ("colorChangePause", 5f), ("scoreText", scoreText),
            ("gameOverScoreText", gameOverScoreText), ("gameOverHiscoreText", gameOverHiscoreText),
            ("gameOverAnim", gameOverAnim), ("gameStartInstructions", instructions), ("musicButton", musicButton));
    }

    // An inactive block: solid, a trigger over its top, spawn markers, a gem and a speed-up.
    private static GameObject BlockPrefab(GameObject sparkles)
    {
        var block = new GameObject("Block");
        // Deactivated before anything is added, so the template and all its children stay out of
        // the active scene until a copy is switched on.
        block.SetActive(false);
        var script = block.AddComponent<Block>();
        block.AddComponent<Rigidbody>().isKinematic = true;
        block.AddComponent<BoxCollider>();
        var top = block.AddComponent<BoxCollider>();
        top.isTrigger = true;
        // The trigger spans 0.5 to 1.0 above the block's centre (0.75 plus or minus 0.25) over the
        // full 1 by 1 top.
        top.center = new Vector3(0, 0.75f, 0);
        top.size = new Vector3(1, 0.5f, 1);
        var markers = Child(block, "Spawn Points", Vector3.zero);
        // Markers sit one unit left and one unit forward; GetChild follows the order children were
        // added, so Left is child 0 and Top child 1.
        Child(markers, "Left", new Vector3(-1, 0, 0));
        Child(markers, "Top", new Vector3(0, 0, 1));

        var gem = Child(block, "Gem", new Vector3(0, 1, 0));
        Set(gem.AddComponent<GemPickup>(), ("sparclesPrefab", sparkles));
        gem.AddComponent<BoxCollider>().isTrigger = true;
        gem.SetActive(false);
        var speedUp = Child(block, "Speed Up", new Vector3(0, 1, 0));
        speedUp.AddComponent<SpeedUp>();
        speedUp.AddComponent<MeshRenderer>();
        speedUp.AddComponent<BoxCollider>().isTrigger = true;
        speedUp.SetActive(false);
        Set(script, ("gem", gem), ("speedUp", speedUp));
        return block;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 offset)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.position = parent.transform.position + offset;
        return child;
    }

    private static Text NewText(string name) => new GameObject(name).AddComponent<Text>();

    private static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
