// The host's part for Cannon Balls 3D on the engine stand-in of stubs/: the prefabs, scene 0, the frames, the physics
// contacts and the player's input, taken as typed commands, one a line. After each command it prints what a player sees.
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Filled once by MakeAssets while Host still treats new objects as assets, so they outlast
    /// scene loads and are handed to every scene that BuildScene makes.
    /// </summary>
    static Transform ballPrefab, layerPrefab;
    static ParticleSystem explosionPrefab;
    static Material[] materials;
    static AudioClip[] clips;
    /// <summary>
    /// Balls that have already been given a contact. Because HashSet.Add returns false for a ball
    /// already in the set, Step sends each ball at most one OnCollisionEnter. Nothing here ever
    /// removes a ball.
    /// </summary>
    static readonly HashSet<Ball> met = new HashSet<Ball>();

    public static void Main(string[] args)
    {
        Launch(args);
        Console.WriteLine(Status());
        string line;
        // Input stops at end of input, or at a line that reads quit once trimmed. Status is
        // printed after every other line, including lines that fail.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Run(line);
            Console.WriteLine(Status());
        }
    }

    // Options: --platform NAME (a RuntimePlatform, WindowsEditor unless given), --installed PACKAGE,...
    public static void Launch(params string[] args)
    {
        // Resets the platform and the package list, so each Launch starts from the defaults
        // whatever an earlier run set.
        Application.platform = RuntimePlatform.WindowsEditor;
        AndroidJavaObject.InstalledPackages.Clear();
        // Options are read in pairs, and unknown names are skipped. A last option with no value is
        // ignored. For example, --platform Android --installed a,b gives Android with the packages
        // a and b.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--platform")
            {
                // Enum.Parse throws on a name that RuntimePlatform lacks, which stops Launch.
                Application.platform = Enum.Parse<RuntimePlatform>(args[i + 1]);
            }
            if (args[i] == "--installed")
            {
                AndroidJavaObject.InstalledPackages.AddRange(args[i + 1].Split(','));
            }
        }
        // Only WindowsEditor counts as the editor, so OSXPlayer, IPhonePlayer and Android all give
        // false.
        Application.isEditor = Application.platform == RuntimePlatform.WindowsEditor;

        // Order matters: the assets are made before scene 0 loads, so they stay out of the scene.
        Host.Launch(MakeAssets, BuildScene);
        // Runs one frame so that the components BuildScene added get Awake and Start before the
        // first Status.
        Step(1);
    }

    static void MakeAssets()
    {
        ballPrefab = Make<Rigidbody>("Ball").transform;
        // The prefab's fireSpeed goes to each clone, because Instantiate copies its components
        // memberwise.
        ballPrefab.gameObject.AddComponent<Ball>().fireSpeed = 40;

        layerPrefab = Make<Renderer>("Layer").transform;
        layerPrefab.gameObject.tag = "TowerLayer";
        // Each layer clone carries these two children, and Contact finds them by name.
        foreach (string side in new[] { "SideFront", "SideBack" })
        {
            Transform sideTransform = Make<Renderer>(side).transform;
            sideTransform.gameObject.tag = "EnemySide";
            sideTransform.parent = layerPrefab;
        }

        explosionPrefab = Make<ParticleSystem>("Explosion");
        explosionPrefab.gameObject.AddComponent<AutoDestroyParticles>();

        // Fourteen materials, named Material0 to Material13.
        materials = Enumerable.Range(0, 14).Select(i => new Material { name = "Material" + i }).ToArray();
        clips = new[] { "Hit", "Win", "Lose" }.Select(name => new AudioClip { name = name }).ToArray();
    }

    static void BuildScene()
    {
        Make<Renderer>("PlaneBackground");
        // Step and Status look up Tower by name, so it must stay in the scene.
        new GameObject("Tower");

        GameObject game = new GameObject("Game");

        GameController controller = game.AddComponent<GameController>();
        controller.ballPrefab = ballPrefab;
        controller.layerPrefab = layerPrefab;
        controller.explosionPrefab = explosionPrefab;
        controller.materials = materials;

        GameUI ui = game.AddComponent<GameUI>();
        ui.currentLevelText = Make<Text>("CurrentLevelText");
        ui.gameOverText = Make<Text>("GameOverText");
        ui.nextLevelButton = Make<Button>("NextLevelButton");
        ui.restartLevelButton = Make<Button>("RestartLevelButton");
        ui.reviveButton = Make<Button>("ReviveButton");
        Make<Image>("Icon").transform.parent = ui.reviveButton.transform;
        Make<Text>("Text").transform.parent = ui.reviveButton.transform;
        ui.adRemoveButton = Make<Button>("AdRemoveButton");
        ui.homePanel = new GameObject("HomePanel").transform;
        ui.gameOverPanel = new GameObject("GameOverPanel").transform;
        // The game-over panel starts hidden. The home and link panels start shown.
        ui.gameOverPanel.gameObject.SetActive(false);
        ui.linkPanel = new GameObject("LinkPanel").transform;
        ui.sfxToggle = Make<Toggle>("SfxToggle");

        game.AddComponent<AudioManager>().sounds = clips.Select(clip => new Sound { name = clip.name, clip = clip, volume = 1f, pitch = 1f }).ToArray();
        game.AddComponent<Purchaser>();
    }

    /// <summary>
    /// Made before the first load, the object is an asset. Made later, it joins the scene.
    /// </summary>
    static T Make<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    public static void Run(string command)
    {
        // The table is built again for each command, because a scene load replaces these objects
        // with new ones.
        GameController game = GameController.Instance;
        Purchaser purchaser = UnityEngine.Object.FindObjectOfType<Purchaser>();
        Toggle sfxToggle = game.GameUI.sfxToggle;
        Dictionary<string, Action> buttons = new Dictionary<string, Action>
        {
            ["play"] = game.OnPlay,
            ["revive"] = game.OnRevive,
            ["restart"] = game.OnRestart,
            ["next"] = game.OnNextlevel,
            ["home"] = game.OnHome,
            ["rate"] = game.OnRate,
            ["facebook"] = game.OnLinkFacebook,
            ["instagram"] = game.OnLinkInstagram,
            ["twitter"] = game.OnLinkTwitter,
            ["youtube"] = game.OnLinkYoutube,
            ["website"] = game.OnLinkWebsite,
            ["removeads"] = purchaser.BuyAdRemove,
            ["restore"] = purchaser.RestorePurchases,
            ["sfx"] = () => game.Sfx = sfxToggle.isOn = !sfxToggle.isOn
        };

        // For "hold 0.5", timed is true and frames = 30. For "wait 2", frames = 120. For "hold x",
        // timed is false and the help is printed. The invariant culture makes the decimal point a
        // dot on any system.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds = 0f;
        bool timed = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
        int frames = (int)Math.Round(seconds * 60f);

        if (words.Length == 1 && buttons.TryGetValue(words[0], out Action press))
        {
            press();
            Step(1);
        }
        else if (words.Length == 1 && words[0] == "tap" || timed && words[0] == "hold")
        {
            // Mouse button 0 on the editor, a touch on Android
            Input.MouseButtonHeld = true;
            Input.touchCount = 1;
            // At least one frame is stepped. "tap", "hold 0" and a negative hold all press for
            // exactly one frame.
            Step(Math.Max(frames, 1));
            Input.MouseButtonHeld = false;
            Input.touchCount = 0;
        }
        else if (timed && words[0] == "wait")
        {
            // A zero or negative wait steps no frames.
            Step(frames);
        }
        else
        {
            Console.WriteLine("commands: tap, hold S, wait S, " + string.Join(", ", buttons.Keys) + ", quit");
        }
    }

    // Each frame begins with the contacts: a ball that has reached the tower and met nothing yet meets the lowest layer
    static void Step(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Transform tower = GameObject.Find("Tower").transform;
            foreach (Ball ball in UnityEngine.Object.FindObjectsOfType<Ball>())
            {
                // met.Add runs only once the first two tests pass. A ball that reaches an empty
                // tower is therefore not recorded, and it can still meet a later layer.
                if (ball.transform.position.z >= 14f && tower.childCount > 0 && met.Add(ball))
                {
                    // Sent before Host.Frame, so the contact is already there when that frame's
                    // Update runs.
                    ball.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = Contact(tower.GetChild(0)) });
                }
            }
            Host.Frame();
        }
    }

    // The red side that faces the cannon, else the layer
    static GameObject Contact(Transform layer)
    {
        // Examples: an angle of 350 gives SideFront, 170 gives SideBack, and 90 gives the layer
        // itself.
        int angle = Angle(layer);
        if (angle <= 20 || angle >= 340)
        {
            return layer.Find("SideFront").gameObject;
        }
        if (Math.Abs(angle - 180) <= 20)
        {
            return layer.Find("SideBack").gameObject;
        }
        return layer.gameObject;
    }

    // The Tower's yaw plus the layer's own, 0 to 359
    static int Angle(Transform layer)
    {
        // layer.parent is the Tower. The two yaws are added because these transforms pass no
        // rotation from parent to child.
        float yaw = layer.parent.rotation.eulerAngles.y + layer.rotation.eulerAngles.y;
        // For a yaw of -30: -30 % 360 = -30, plus 360 = 330. For 400: 40 + 360 = 400, and 400 %
        // 360 = 40. The cast cuts off fractions, so 359.7 gives 359.
        return (int)(yaw % 360f + 360f) % 360;
    }

    public static string Status()
    {
        GameUI ui = GameController.Instance.GameUI;
        List<string> panels = new List<string>();
        if (ui.homePanel.gameObject.activeSelf)
        {
            panels.Add("home");
        }
        if (ui.gameOverPanel.gameObject.activeSelf)
        {
            string[] names = { "next", "restart", "revive" };
            Button[] shown = { ui.nextLevelButton, ui.restartLevelButton, ui.reviveButton };
            // names[i] pairs with shown[i], so the active buttons are listed in the order next,
            // restart, revive.
            panels.Add("gameover " + ui.gameOverText.text + string.Concat(names.Where((name, i) => shown[i].gameObject.activeSelf).Select(name => " " + name)));
        }
        if (ui.linkPanel.gameObject.activeSelf)
        {
            panels.Add("links");
        }

        Transform tower = GameObject.Find("Tower").transform;
        string angle = tower.childCount > 0 ? Angle(tower.GetChild(0)).ToString() : "-";
        // With no panel shown, the middle part is empty. With no layers, the angle reads "-".
        return "status: " + ui.currentLevelText.text + " | " + string.Join(", ", panels) + " | layers " + tower.childCount + " | angle " + angle;
    }
}
