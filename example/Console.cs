/*
 * The host's commands: tap, hold, drag, scroll, type, call, key escape, pause, resume, wait, show
 * and board. Each runs the command, lets a second of simulated time pass (as a player would wait
 * to see the result) and returns the text that a screen would show. Tests drive the game through
 * the same class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class GameConsole
{
    public static float settleTime = 1f;

    public static GameConsole Start()
    {
        MainScene.Register();
        Application.LoadLevel("Main");
        EngineHost.Run(settleTime);
        return new GameConsole();
    }

    public string Execute(string line)
    {
        // Splitting drops empty entries, so runs of spaces count as one separator. A blank or
        // whitespace-only line returns "" without letting any time pass.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        // Any exception is returned as "error: <message>" text instead of escaping. This covers a
        // missing word (index out of range), a bad number, an unknown object and a failing call.
        // On an error no settle time runs.
        try
        {
            GameObject target;
            switch (words[0])
            {
                case "tap":
                    // Every word after "tap" is joined back with single spaces, so a name
                    // containing spaces can be tapped as typed: "tap Node 3" looks up "Node 3".
                    UICamera.Tap(Target(string.Join(" ", words.Skip(1))));
                    break;
                case "hold":
                    target = Target(words[1]);
                    UICamera.Press(target, true);
                    // The press stays down for the given number of simulated seconds before the
                    // board snapshot is taken.
                    EngineHost.Run(Number(words[2]));
                    // A tile held lights the next moves from it: the board as it is before the release.
                    string held = target.GetComponent<Tile>() != null ? BoardText() : "";
                    UICamera.Press(target, false);
                    EngineHost.Run(settleTime);
                    // Settle time has already run here, so the method returns before the shared
                    // settle at the end.
                    return held;
                case "drag":
                    target = Target(words[1]);
                    // With exactly three words, the third word names an object. The drag vector is
                    // then the world-position difference from the target to that object. Otherwise
                    // the third and fourth words are dx and dy: "drag a 10 0" gives (10, 0) with
                    // nothing under it. So "drag a 10" looks for an object named "10".
                    GameObject over = words.Length == 3 ? Target(words[2]) : null;
                    UICamera.Drag(target, over == null ? new Vector2(Number(words[2]), Number(words[3])) : (Vector2)(over.transform.position - target.transform.position), over);
                    // Exactly one frame runs with the drag applied before the press is released.
                    EngineHost.Step();
                    UICamera.Press(target, false);
                    break;
                case "scroll":
                    UICamera.Scroll(Target(words[1]), Number(words[2]));
                    break;
                case "type":
                    // The text is written straight into the label. Because the line was split on
                    // spaces, repeated spaces in the text collapse to one.
                    Target(words[1]).GetComponent<UILabel>().text = string.Join(" ", words.Skip(2));
                    break;
                case "call":
                    object result = Call(words[1], words.Skip(2).ToArray());
                    EngineHost.Run(settleTime);
                    // A null result prints nothing. Any other result prints its ToString form
                    // followed by a newline.
                    return result == null ? "" : result + "\n";
                case "key":
                    // The word after "key" is never read, so any "key" command presses Escape.
                    EngineHost.PressKey(KeyCode.Escape);
                    break;
                case "pause":
                case "resume":
                    EngineHost.Pause(words[0] == "pause");
                    break;
                case "wait":
                    // Only the requested seconds run. The method returns before the extra settle
                    // time that most commands get.
                    EngineHost.Run(Number(words[1]));
                    return "";
                case "show":
                    return Show();
                case "board":
                    return BoardText();
                default:
                    // "quit" is listed but never reaches this switch, because Program's input loop
                    // stops on it first.
                    return "commands: tap <object>, hold <object> <seconds>, drag <object> <dx> <dy>, drag <object> <other object>, scroll <object> <delta>, type <object> <text>, call <Component>.<Method> [args], key escape, pause, resume, wait <seconds>, show, board, quit\n";
            }
        }
        catch (Exception e)
        {
            // Reflection's Invoke wraps a thrown exception in a TargetInvocationException. Showing
            // the inner message reports what the called method actually threw.
            return "error: " + (e.InnerException ?? e).Message + "\n";
        }
        // Commands that break out of the switch all share this settle before returning "".
        EngineHost.Run(settleTime);
        return "";
    }

    static float Number(string word)
    {
        // The invariant culture makes "0.5" parse the same on any machine. A comma decimal such as
        // "0,5" fails and comes back as an error.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static GameObject Target(string path)
    {
        // Command words cannot contain spaces. So underscores stand for them: "Node_3" finds "Node
        // 3" when no object is literally named "Node_3".
        GameObject target = Find(path) ?? Find(path.Replace('_', ' '));
        if (target == null)
        {
            throw new Exception("no such object");
        }
        return target;
    }

    /// <summary>
    /// An active object by name, or by a path of names under an active object ("levelsView/Node 3");
    /// a name ending in #N is the N-th active object of that name (or path) in hierarchy order.
    /// </summary>
    public static GameObject Find(string path)
    {
        int hash = path.LastIndexOf('#');
        int n;
        // A '#' at index 0 is not treated as a suffix, since hash must be positive. A non-numeric
        // suffix also falls through to a plain lookup.
        if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n))
        {
            // Matching "/name" against "/" plus each full path makes only whole names match. For
            // "Node 3#2", "/levels/Node 3" ends with "/Node 3" but "/levels/XNode 3" does not. N
            // of zero or less gives null through ElementAtOrDefault.
            string end = "/" + path.Substring(0, hash);
            return InHierarchyOrder(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
                .Where(t => ("/" + PathOf(t)).EndsWith(end)).Select(t => t.gameObject).ElementAtOrDefault(n - 1);
        }
        string[] parts = path.Split('/');
        // The first part is found by GameObject.Find. Any remaining parts are resolved by
        // transform.Find relative to it, so "levelsView/Node 3" searches under levelsView.
        GameObject root = GameObject.Find(parts[0]);
        if (root == null || parts.Length == 1)
        {
            return root;
        }
        Transform child = root.transform.Find(string.Join("/", parts.Skip(1)));
        return child == null ? null : child.gameObject;
    }

    static IEnumerable<Transform> InHierarchyOrder(IEnumerable<Transform> level)
    {
        // Only active transforms are yielded, each before its children (depth first). Children are
        // visited only beneath an active parent.
        foreach (Transform t in level.Where(t => t.gameObject.activeInHierarchy))
        {
            yield return t;
            foreach (Transform child in InHierarchyOrder(t.Cast<Transform>()))
            {
                yield return child;
            }
        }
    }

    static string PathOf(Transform t)
    {
        // The path is built recursively from the root down, joining names with '/': for example
        // "UI Root/MainViewManager/levelsView".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>
    /// What a button's EventDelegate does: calls a method on the live component of that type.
    /// </summary>
    public static object Call(string target, params string[] args)
    {
        // The last dot separates the type name from the method name. "GameController.Restart"
        // looks up the type "GameController" in the game's assembly. A target without a dot fails
        // in Substring and becomes an error.
        int dot = target.LastIndexOf('.');
        Type type = typeof(GameController).Assembly.GetType(target.Substring(0, dot));
        UnityEngine.Object component = UnityEngine.Object.FindObjectOfType(type);
        if (component == null)
        {
            throw new Exception("no active " + target.Substring(0, dot));
        }
        // The first method with that name and the same parameter count is chosen, public or not.
        // If none matches, First throws and the caller gets an error line.
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == args.Length);
        object[] values = method.GetParameters().Select((p, i) => Argument(args[i], p.ParameterType)).ToArray();
        return method.Invoke(component, values);
    }

    // An enum by its name, a component by the name of the object that carries it, else a value.
    static object Argument(string word, Type type)
    {
        // Each word is converted according to its parameter's type, in order.
        if (type.IsEnum)
        {
            return Enum.Parse(type, word);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            // The component's object is looked up through Target, so underscores, paths and #N
            // suffixes work for arguments too.
            return Target(word).GetComponent(type);
        }
        // Plain values go through Convert with the invariant culture: "3" becomes an int and
        // "true" a bool.
        return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    public static string Show()
    {
        StringBuilder text = new StringBuilder();
        List<GameObject> screens = new List<GameObject>();
        if (MainViewManager.Instance != null && MainViewManager.Instance.currentView != null)
        {
            screens.Add(MainViewManager.Instance.currentView);
            text.AppendLine("view: " + MainViewManager.Instance.currentView.name);
        }
        // The start goals show over the level as a popup does, without being one.
        foreach (MonoBehaviour popup in UnityEngine.Object.FindObjectsOfType<Popup>().Concat<MonoBehaviour>(UnityEngine.Object.FindObjectsOfType<StartGoalsPopup>()))
        {
            screens.Add(popup.gameObject);
            text.AppendLine("popup: " + popup.gameObject.name);
        }
        foreach (GameObject screen in screens)
        {
            foreach (UILabel label in screen.GetComponentsInChildren<UILabel>())
            {
                // Empty labels are skipped. Labels under map nodes or start goals are also
                // skipped, because those are summarised by the "map" and "goal" lines instead.
                if (!string.IsNullOrEmpty(label.text) && label.GetComponentInParent<LevelMapNode>() == null && label.GetComponentInParent<StartGoal>() == null)
                {
                    text.AppendLine("  " + label.gameObject.name + ": " + label.text);
                }
            }
            foreach (StartGoal goal in screen.GetComponentsInChildren<StartGoal>())
            {
                text.AppendLine("  goal: " + goal.sprite.spriteName + " " + goal.label.text + " " + goal.commandLabel.text);
            }
            LevelCompletedView completed = screen.GetComponent<LevelCompletedView>();
            if (completed != null)
            {
                // Counts how many of the three star objects are active, from 0 to 3.
                text.AppendLine("  stars: " + new[] { completed.star1, completed.star2, completed.star3 }.Count(star => star.activeSelf));
            }
            // Each shown node of a level the game has: number, state, stars, and who stands on it.
            IEnumerable<string> nodes = screen.GetComponentsInChildren<LevelMapNode>()
                .Where(node => node.levelNumberLabel.text != "" && LevelManager.Instance.GetLevel(node.levelNumber) != null).Select(Node);
            if (nodes.Any())
            {
                text.AppendLine("  map: " + string.Join(", ", nodes));
            }
        }
        return text.ToString();
    }

    static string Node(LevelMapNode node)
    {
        // The line starts with the node's number and its state name in lower case. A star count
        // and an avatar name may follow: "4 <state> 2* [texture]".
        string text = node.levelNumberLabel.text + " " + node.State.ToString().ToLowerInvariant();
        if (node.starsRoot.activeSelf)
        {
            // Stars are counted only while the stars root is shown. A star counts if its sprite is
            // the full one.
            text += " " + new[] { node.starSprite1, node.starSprite2, node.starSprite3 }.Count(star => star.spriteName == "star_small_full") + "*";
        }
        if (node.avatarRoot.activeSelf && node.avatarTexture.mainTexture != null)
        {
            text += " [" + node.avatarTexture.mainTexture.name + "]";
        }
        return text;
    }

    public static string BoardText()
    {
        Board board = Board.Instance;
        // Returns "no board" when there is no board instance or when it is inactive.
        if (board == null || !board.gameObject.activeInHierarchy)
        {
            return "no board\n";
        }
        StringBuilder text = new StringBuilder();
        // Rows are the outer loop, so each output line is one row, starting at y = 0.
        for (int y = 0; y < board.height; y++)
        {
            for (int x = 0; x < board.width; x++)
            {
                Tile tile = board.GetTile(x, y);
                // A missing tile prints "-". Otherwise the cell starts with the first letter of
                // the tile's state name.
                string cell = tile == null ? "-" : tile.State.ToString().Substring(0, 1);
                if (tile != null && Player.Instance != null && Player.Instance.GetTile() == tile)
                {
                    cell += "@";
                }
                // The "*" mark comes from the tile's move marker alpha being 0.5, within 0.01.
                // This is what the held-tile snapshot shows.
                if (tile != null && Math.Abs(tile.tileMove.alpha - 0.5f) < 0.01f)
                {
                    cell += "*";
                }
                if (tile != null)
                {
                    foreach (BaseObject obj in tile.GetObjects())
                    {
                        // Each object on the tile adds its class name, so a tile with a crystal
                        // reads like "X+Crystal".
                        cell += "+" + obj.GetType().Name;
                    }
                }
                // Cells are padded to 14 characters so columns line up. A longer cell pushes the
                // rest of its row to the right.
                text.Append(cell.PadRight(14));
            }
            text.AppendLine();
        }
        return text.ToString();
    }
}
