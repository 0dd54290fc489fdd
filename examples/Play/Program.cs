// The start: does what the Unity editor's saved scene and prefabs and the player's window would do for the
// main scene (or the level editor scene), and no more. Commands are read from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _SmashCube;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>UI objects that sit inside another; the rest sit in mainCanvas.</summary>
    static readonly Dictionary<string, string> uiParents = new Dictionary<string, string>
    {
        ["mainCanvasContainer"] = "", ["characterSelectorContainer"] = "", ["mainCanvas"] = "mainCanvasContainer",
        ["characterSelectionUI"] = "characterSelectorContainer", ["dailyRewardBtnText"] = "dailyRewardBtn",
        ["soundOnBtn"] = "settingsUI", ["soundOffBtn"] = "settingsUI", ["musicOnBtn"] = "settingsUI", ["musicOffBtn"] = "settingsUI",
        ["currentLevelText"] = "gameplayUI", ["ballProgressController"] = "gameplayUI", ["characterBtn"] = "gameplayUI",
    };

    /// <summary>Panels that the scene keeps hidden until the game shows them.</summary>
    static readonly string[] hiddenAtLoad = { "rewardUI", "agreemetnUI", "newBestScore" };

    public static void Main(string[] args)
    {
        var ui = BuildScene(args.Length > 0 ? args[0] : "Main");
        Host.Frame();
        ui.OnOpeningFinished();
        PrintScreen(ui);
        for (string line; (line = Console.ReadLine()) != null; PrintScreen(ui))
        {
            Console.WriteLine("> " + line);
            try
            {
                Run(ui, line.Trim());
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException inner ? inner.InnerException : e);
            }
        }
    }

    /// <summary>
    /// A UIManager method's name is that button's click; type, swipe, wait and menu do the rest of the window's
    /// part.
    /// </summary>
    static void Run(UIManager ui, string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }

        var rest = line.Length > words[0].Length ? line.Substring(words[0].Length + 1) : "";
        switch (words[0])
        {
            case "type":
                ui.levelInputField.text = rest;
                return;
            case "wait":
                Host.Run(float.Parse(rest));
                return;
            case "swipe":
                Swipe(words.Skip(1).Select(float.Parse).ToArray());
                return;
            case "menu":
                var target = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == words[1])?.gameObject
                    ?? throw new ArgumentException("no active object named " + words[1]);
                var item = rest.Substring(words[1].Length).Trim();
                var method = target.GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == target)
                    .SelectMany(c => c.GetType().GetMethods().Select(m => (c, m)))
                    .First(p => p.m.GetCustomAttribute<ContextMenu>()?.menuItem == item);
                method.m.Invoke(method.c, null);
                Host.Frame();
                return;
        }

        var click = typeof(UIManager).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
        if (click == null)
        {
            Console.WriteLine("unknown command: " + words[0]);
            return;
        }

        click.Invoke(ui, null);
        Host.Frame();
    }

    /// <summary>Drags through the screen points, one frame each, and lets go on the last.</summary>
    public static void Swipe(params float[] xy)
    {
        for (int i = 0; i + 1 < xy.Length; i += 2)
        {
            Input.SetMouse(new Vector3(xy[i], xy[i + 1], 0), true);
            Host.Frame();
        }

        Input.SetMouse(Input.mousePosition, false);
        Host.Frame();
    }

    /// <summary>The game state, the active UI objects, every active Text and the target's place on the screen.</summary>
    static void PrintScreen(UIManager ui)
    {
        Console.WriteLine("state: " + GameManager.Instance.GameState);
        var shown = typeof(UIManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(f => f.GetValue(ui)).OfType<Object>()
            .Select(o => o is Component c ? c.gameObject : (GameObject)o).Where(g => g.activeInHierarchy)
            .Select(g => g.name + (g.GetComponent<Button>()?.interactable == false ? " (locked)" : ""));
        Console.WriteLine("ui: " + string.Join(", ", shown));
        foreach (var text in Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
        {
            Console.WriteLine($"  {text.name}: {text.text}");
        }

        var camera = Object.FindObjectOfType<Camera>();
        if (GameManager.Instance.target != null && camera != null)
        {
            var point = camera.WorldToScreenPoint(GameManager.Instance.target.position);
            Console.WriteLine($"target on screen: {point.x:F0} {point.y:F0}");
        }
    }

    /// <summary>
    /// Loads the scene: the prefabs under an inactive holder, then the scene objects, each awoken once all of
    /// its components are on, as a saved scene would be.
    /// </summary>
    public static UIManager BuildScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var holder = prefabs.transform;

        var ground = Make("Ground", null);
        ground.transform.position = new Vector3(0, -0.5f, 20);
        ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 60);
        var outside = Make("OutsideDetector", null);
        outside.transform.position = new Vector3(0, 8, 15);
        var outsideBox = outside.AddComponent<BoxCollider>();
        outsideBox.size = new Vector3(30, 20, 40);
        outsideBox.isTrigger = true;
        outside.AddComponent<OutsideDetector>();

        var game = Make("GameManager", null);
        game.AddComponent<ObstacleGroup>().obstacles = new[] { Pendulum(holder), Movable(holder), PingPong(holder) };
        game.AddComponent<AdjustmentGroup>().adjustments = new[] { Make("Stand", holder).AddComponent<Adjustment>() };
        game.AddComponent<VoxelGroup>().voxelProducts = new[] { Product("Cube", holder, false), Product("RotatingCube", holder, true) };
        game.AddComponent<SlowMotion>();
        var sound = game.AddComponent<SoundManager>();
        Set(sound, "sfxSource", game.AddComponent<AudioSource>());
        Set(sound, "musicSource", game.AddComponent<AudioSource>());
        sound.background = Sound("music", 60);
        sound.button = Sound("click", 0.1f);
        sound.gameWin = Sound("win", 1);
        sound.gameOver = Sound("lose", 1);
        game.AddComponent<CoinManager>();
        game.AddComponent<DailyRewardController>();
        game.AddComponent<AdManager>();
        game.AddComponent<GameManager>().playerPrefab = Player(holder);

        var canvas = Make("Canvas", null);
        var ui = canvas.AddComponent<UIManager>();
        var fields = typeof(UIManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        var objects = fields.ToDictionary(f => f.Name, f => new GameObject(f.Name));
        foreach (var field in fields)
        {
            var go = objects[field.Name];
            uiParents.TryGetValue(field.Name, out var parent);
            go.transform.SetParent(parent == "" ? canvas.transform : objects[parent ?? "mainCanvas"].transform);
            go.SetActive(!hiddenAtLoad.Contains(field.Name));
            field.SetValue(ui, field.FieldType == typeof(GameObject) ? go : go.AddComponent(field.FieldType));
        }

        objects["rewardUI"].AddComponent<RewardUIController>();

        foreach (var sceneObject in new[] { ground, outside, game, canvas })
        {
            sceneObject.SetActive(true);
        }

        return ui;
    }

    /// <summary>A new object, inactive until its components are on.</summary>
    static GameObject Make(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.SetActive(parent != null);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>Sets a private [SerializeField], as Unity's serializer does.</summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static Sound Sound(string clip, float length)
    {
        return new Sound { clip = new AudioClip { name = clip, length = length } };
    }

    /// <summary>The player with its aim line, the camera child that follows the ball, and the ball to throw.</summary>
    static PlayerController Player(Transform holder)
    {
        var root = Make("Player", holder);
        var player = root.AddComponent<PlayerController>();
        var aim = root.GetComponent<AimLine>();
        Set(aim, "distance", 0.02f);
        Set(aim, "curve", AnimationCurve.Linear(0, 0, 1, 1));

        var view = Make("Camera", root.transform);
        view.transform.localPosition = new Vector3(0, 0.2f, -1.5f);
        view.AddComponent<Camera>();
        player.camController = view.AddComponent<CameraController>();
        Set(player.camController, "player", root.transform);

        var ball = Make("Ball", root.transform);
        ball.transform.localScale = Vector3.one * 0.3f;
        ball.AddComponent<MeshRenderer>();
        ball.SetActive(false);
        Set(player, "projectile", ball);
        return player;
    }

    /// <summary>3×3×3 unit pieces around the product's origin; the bottom layer is the root.</summary>
    static VoxelProduct Product(string name, Transform holder, bool rotatable)
    {
        var root = Make(name, holder);
        var product = root.AddComponent<VoxelProduct>();
        var cells = new List<Vector3Int>();
        for (int x = 0; x < 3; x++)
        for (int y = 0; y < 3; y++)
        for (int z = 0; z < 3; z++)
        {
            var piece = Make($"Piece{x}{y}{z}", root.transform);
            piece.transform.localPosition = new Vector3(x - 1, y - 1, z - 1);
            piece.AddComponent<MeshRenderer>();
            piece.AddComponent<BoxCollider>();
            piece.AddComponent<VoxelPiece>().SetInternalPosition(new Vector3Int(x, y, z), product);
            if (y == 0)
            {
                cells.Add(new Vector3Int(x, y, z));
            }
        }

        product.SetXYZ(3, 3, 3);
        product.SetLayer();
        Set(product, "root", cells);
        var label = Make("PieceLeft", root.transform);
        label.transform.localPosition = new Vector3(0, 2, 0);
        label.AddComponent<Text>();
        Set(product, "pieceLeftUI", label.AddComponent<VoxelPieceLeft>());
        if (rotatable)
        {
            root.AddComponent<VoxelRotatable>();
        }

        return product;
    }

    /// <summary>No joint holds it: the impulse sends it off sideways.</summary>
    static GameObject Pendulum(Transform holder)
    {
        var go = Make("Pendulum", holder);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Pendulum>().velocityThreshold = 2;
        go.GetComponent<Rigidbody>().useGravity = false;
        return go;
    }

    static GameObject Movable(Transform holder)
    {
        var go = Make("MovableObject", holder);
        go.AddComponent<BoxCollider>();
        var movable = go.AddComponent<MovableObject>();
        Set(movable, "moveRange", new MoveRange());
        Set(movable, "speed", 0.5f);
        return go;
    }

    /// <summary>A block bouncing inside a frame of four walls.</summary>
    static GameObject PingPong(Transform holder)
    {
        var go = Make("PingPong", holder);
        foreach (var (x, y, width, height) in new[] { (-2f, 0f, 0.2f, 3f), (2f, 0f, 0.2f, 3f), (0f, 1.5f, 4f, 0.2f), (0f, -1.5f, 4f, 0.2f) })
        {
            var wall = Make("Wall", go.transform);
            wall.transform.localPosition = new Vector3(x, y, 0);
            wall.transform.localScale = new Vector3(width, height, 1);
            wall.AddComponent<BoxCollider>();
        }

        var block = Make("Block", go.transform);
        block.transform.localScale = Vector3.one * 0.5f;
        block.AddComponent<BoxCollider>();
        block.AddComponent<Rigidbody>().useGravity = false;
        block.AddComponent<PingPongVoxel>();
        return go;
    }
}
