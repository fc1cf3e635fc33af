// The host's part of the game, and no more: it lays out the scene objects that the code looks up by name,
// as Unity's scenes would, runs the engine stand-in's player loop, and reads typed commands (README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class StartProgram
{
    public static void Main()
    {
        // UTF-8 output lets node text that is not ASCII print as it is.
        Console.OutputEncoding = Encoding.UTF8;
        // Boot builds every scene object before any input is read. The loop then runs each input
        // line until input ends or Command returns false. Quit runs after either exit.
        Boot();
        string line;
        while ((line = Console.ReadLine()) != null && Command(line, Console.Out))
        {
        }
        PlayerLoopRunner.Quit();
    }

    /// <summary>
    /// The first scene: the object holding MainEntry with its UIRoot, UICamera and HUDRoot, and an event system; and the scenes it loads.
    /// </summary>
    public static GameObject Boot()
    {
        // GameMain holds the UI nodes, and DontDestroyOnLoad keeps it alive across the Login and
        // Game scenes registered below.
        var main = new GameObject("GameMain");
        var uiRoot = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        uiRoot.transform.SetParent(main.transform);
        var uiCamera = new GameObject("UICamera", typeof(Camera));
        uiCamera.transform.SetParent(main.transform);
        // The canvas renders through UICamera, the camera made beside it under GameMain.
        uiRoot.GetComponent<Canvas>().worldCamera = uiCamera.GetComponent<Camera>();
        var hudRoot = new GameObject("HUDRoot");
        hudRoot.transform.SetParent(main.transform);
        new GameObject("Elements").transform.SetParent(hudRoot.transform);
        new GameObject("HUDCamera", typeof(Camera)).transform.SetParent(hudRoot.transform);
        var eventSystem = new GameObject("EventSystem", typeof(EventSystem));
        eventSystem.transform.SetParent(main.transform);
        UnityEngine.Object.DontDestroyOnLoad(main);

        // Each scene is registered as a factory, so its objects are made only when SceneManager
        // loads it; Login makes no objects at all.
        SceneManager.Register("Login", () => new GameObject[0]);
        SceneManager.Register("Game", () => new[] { MapRoot() });
        // MainEntry is attached last, so the UI nodes and both scene factories already exist when
        // the component is added.
        main.AddComponent<MainEntry>();
        return main;
    }

    // the map scene: MapRoot with a disabled MapEntry (GameMapStage enables it) and the nodes MapModel and BattleModel look up
    private static GameObject MapRoot()
    {
        var root = new GameObject("MapRoot");
        foreach (var name in new[] { "GroundTransform", "ActorTransform", "BuildTransform", "EffectTransform", "AStarTransform", "MathTransform" })
        {
            new GameObject(name).transform.SetParent(root.transform);
        }
        var battle = new GameObject("BattleTransform");
        battle.transform.SetParent(root.transform);
        new GameObject("BattleCamera", typeof(Camera)).transform.SetParent(battle.transform);
        var grid = new GameObject("GameTilemap", typeof(Grid));
        grid.transform.SetParent(root.transform);
        // The grid is isometric, and each cell spans twice MapType.MapCellOffset on every axis.
        grid.GetComponent<Grid>().cellLayout = GridLayout.CellLayout.Isometric;
        grid.GetComponent<Grid>().cellSize = 2 * MapType.MapCellOffset;
        new GameObject("Tilemap", typeof(Tilemap)).transform.SetParent(grid.transform);
        var camera = new GameObject("GameCamera", typeof(Camera));
        // The MainCamera tag makes this the camera that Camera.main returns.
        camera.tag = "MainCamera";
        camera.transform.SetParent(root.transform);
        root.AddComponent<MapEntry>().enabled = false;
        return root;
    }

    /// <summary>
    /// Runs one typed command; false once the run should end.
    /// </summary>
    public static bool Command(string line, TextWriter output)
    {
        // Empty entries are dropped, so runs of spaces count as one separator and a blank line
        // does nothing.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        switch (words[0])
        {
            case "screen":
                // With no path, the whole UI tree under UIRoot prints. A path that matches nothing
                // prints nothing, because Print returns on null.
                Print(words.Length > 1 ? Find(words[1]) : Singleton<UIManager>.Instance.UIRoot.gameObject, output);
                break;
            case "click":
            case "press":
            case "release":
                // words[1] is read without a length check, so click, press and release need a node
                // path as the second word.
                var target = Find(words[1]);
                if (target == null)
                {
                    output.WriteLine("no node " + words[1]);
                    break;
                }
                if (words[0] == "click")
                {
                    EventSystem.Click(target);
                }
                else if (words[0] == "press")
                {
                    EventSystem.Press(target);
                }
                else
                {
                    EventSystem.Release(target);
                }
                // One loop step lets the pointer event's effects run before the next command is
                // read.
                PlayerLoopRunner.Step();
                break;
            case "type":
                // the player focuses the field, types the text (the rest of the line) and leaves it
                var field = Find(words[1])?.GetComponents<InputField>().FirstOrDefault();
                if (field == null)
                {
                    output.WriteLine("no input field " + words[1]);
                    break;
                }
                // A limit of three parts keeps the spaces inside the typed text; e.g. 'type
                // Form/Field hello world' sets the text to 'hello world'.
                var parts = line.Trim().Split(' ', 3);
                field.ActivateInputField();
                // When nothing follows the path, the field is set to empty.
                field.text = parts.Length > 2 ? parts[2] : "";
                field.DeactivateInputField();
                PlayerLoopRunner.Step();
                break;
            case "scroll":
                // Number parses with the invariant culture, so decimals use a dot whatever the
                // machine's locale.
                Input.SetScroll(Number(words[1]));
                PlayerLoopRunner.Step();
                break;
            case "pause":
                PlayerLoopRunner.Pause(Number(words[1]));
                PlayerLoopRunner.Step();
                break;
            case "mouse":
                // mouse takes an action, then x and y. 'move' only sets the position, 'down'
                // presses button 0 and any other action releases it; e.g. 'mouse up 10 20' moves
                // to (10, 20) and releases.
                Input.SetMousePosition(Number(words[2]), Number(words[3]));
                if (words[1] != "move")
                {
                    Input.SetMouseButton(0, words[1] == "down");
                }
                PlayerLoopRunner.Step();
                break;
            case "key":
                // Key names are matched to KeyCode members ignoring case, so 'escape' and 'Escape'
                // both parse.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                PlayerLoopRunner.Step();
                break;
            case "wait":
                // Unlike the input commands, wait hands its number to Run instead of taking a
                // single Step.
                PlayerLoopRunner.Run(Number(words[1]));
                break;
            case "quit":
                // Only quit makes Command return false, which ends the loop in Main.
                return false;
            default:
                output.WriteLine("unknown command " + words[0]);
                break;
        }
        return true;
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    // a node by its path from a root object, as `screen` prints it; NAME[i] is the i-th of the siblings named NAME
    public static GameObject Find(string path)
    {
        // The first segment is matched among objects with no parent, each later one among the
        // previous node's direct children; e.g. 'GameMain/UIRoot' finds UIRoot under the root
        // GameMain.
        Transform node = null;
        foreach (var segment in path.Split('/'))
        {
            int bracket = segment.IndexOf('[');
            string name = bracket < 0 ? segment : segment.Substring(0, bracket);
            // The index is the text between '[' and the last character; e.g. 'Item[2]' gives the
            // name 'Item' and the index 2.
            int index = bracket < 0 ? 0 : int.Parse(segment.Substring(bracket + 1, segment.Length - bracket - 2));
            var nodes = node == null
                ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
                : Enumerable.Range(0, node.childCount).Select(node.GetChild);
            // ElementAtOrDefault gives null when fewer siblings share the name, and that ends the
            // search with null.
            node = nodes.Where(t => t.name == name).ElementAtOrDefault(index);
            if (node == null)
            {
                return null;
            }
        }
        return node.gameObject;
    }

    private static void Print(GameObject go, TextWriter output)
    {
        // Inactive nodes are skipped with their whole subtree, so only active objects appear in
        // the output.
        if (go == null || !go.activeInHierarchy)
        {
            return;
        }
        var line = new StringBuilder(PathOf(go.transform));
        // GetComponents, not GetComponent: a placeholder node would make the asked component
        var text = go.GetComponents<Text>().FirstOrDefault();
        if (text != null)
        {
            line.Append(" \"").Append(text.text).Append('"');
        }
        var button = go.GetComponents<Button>().FirstOrDefault();
        var gameButton = go.GetComponents<GameButton>().FirstOrDefault();
        if (button != null || gameButton != null)
        {
            // When a GameButton is present, its enabled flag decides. Otherwise a Button counts as
            // enabled only when it is both enabled and interactable.
            bool enabled = gameButton != null ? gameButton.enabled : button.enabled && button.interactable;
            line.Append(enabled ? " [button]" : " [button disabled]");
        }
        // Only nodes outside any canvas get a world position, such as the map objects.
        if (go.GetComponentInParent<Canvas>() == null)
        {
            line.Append(" at ").Append(go.transform.position);
        }
        var camera = go.GetComponents<Camera>().FirstOrDefault();
        if (camera != null)
        {
            // Camera size prints with the invariant culture, matching the dot decimals that Number
            // reads back.
            line.Append(" size ").Append(camera.orthographicSize.ToString(CultureInfo.InvariantCulture));
        }
        output.WriteLine(line);
        // Children print depth-first in sibling order, each after its parent.
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Print(go.transform.GetChild(i).gameObject, output);
        }
    }

    private static string PathOf(Transform t)
    {
        // PathOf builds the same form that Find accepts. A [i] suffix appears only when siblings
        // share a name, with i the node's place among them; e.g. the second of two 'Item' children
        // prints as Parent/Item[1].
        if (t.parent == null)
        {
            return t.name;
        }
        var twins = Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).Where(c => c.name == t.name).ToList();
        return PathOf(t.parent) + "/" + t.name + (twins.Count > 1 ? "[" + twins.IndexOf(t) + "]" : "");
    }
}
