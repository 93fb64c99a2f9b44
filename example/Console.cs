/*
 * The host's commands: tap, call, key escape, wait, show and board. Each runs the command, lets a
 * second of simulated time pass (as a player would wait to see the result) and returns the text
 * that a screen would show. Tests drive the game through the same class.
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
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        try
        {
            GameObject target;
            switch (words[0])
            {
                case "tap":
                    UICamera.Tap(Target(string.Join(" ", words.Skip(1))));
                    break;
                case "hold":
                    target = Target(words[1]);
                    UICamera.Press(target, true);
                    EngineHost.Run(float.Parse(words[2], CultureInfo.InvariantCulture));
                    UICamera.Press(target, false);
                    break;
                case "drag":
                    target = Target(words[1]);
                    UICamera.Drag(target, new Vector2(Number(words[2]), Number(words[3])));
                    EngineHost.Step();
                    UICamera.Press(target, false);
                    break;
                case "scroll":
                    UICamera.Scroll(Target(words[1]), Number(words[2]));
                    break;
                case "call":
                    object result = Call(words[1], words.Skip(2).ToArray());
                    EngineHost.Run(settleTime);
                    return result == null ? "" : result + "\n";
                case "key":
                    EngineHost.PressKey(KeyCode.Escape);
                    break;
                case "wait":
                    EngineHost.Run(Number(words[1]));
                    return "";
                case "show":
                    return Show();
                case "board":
                    return BoardText();
                default:
                    return "commands: tap <object>, hold <object> <seconds>, drag <object> <dx> <dy>, scroll <object> <delta>, call <Component>.<Method> [args], key escape, wait <seconds>, show, board, quit\n";
            }
        }
        catch (Exception e)
        {
            return "error: " + (e.InnerException ?? e).Message + "\n";
        }
        EngineHost.Run(settleTime);
        return "";
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static GameObject Target(string path)
    {
        GameObject target = Find(path) ?? Find(path.Replace('_', ' '));
        if (target == null)
        {
            throw new Exception("no such object");
        }
        return target;
    }

    /// <summary>
    /// An active object by name, or by a path of names under an active object ("levelsView/Node 3").
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        GameObject root = GameObject.Find(parts[0]);
        if (root == null || parts.Length == 1)
        {
            return root;
        }
        Transform child = root.transform.Find(string.Join("/", parts.Skip(1)));
        return child == null ? null : child.gameObject;
    }

    /// <summary>
    /// What a button's EventDelegate does: calls a method on the live component of that type.
    /// </summary>
    public static object Call(string target, params string[] args)
    {
        int dot = target.LastIndexOf('.');
        Type type = typeof(GameController).Assembly.GetType(target.Substring(0, dot));
        UnityEngine.Object component = UnityEngine.Object.FindObjectOfType(type);
        if (component == null)
        {
            throw new Exception("no active " + target.Substring(0, dot));
        }
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == args.Length);
        object[] values = method.GetParameters()
            .Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        return method.Invoke(component, values);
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
        foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>())
        {
            screens.Add(popup.gameObject);
            text.AppendLine("popup: " + popup.gameObject.name);
        }
        foreach (GameObject screen in screens)
        {
            foreach (UILabel label in screen.GetComponentsInChildren<UILabel>())
            {
                if (!string.IsNullOrEmpty(label.text) && label.GetComponentInParent<LevelMapNode>() == null)
                {
                    text.AppendLine("  " + label.gameObject.name + ": " + label.text);
                }
            }
        }
        return text.ToString();
    }

    public static string BoardText()
    {
        Board board = Board.Instance;
        if (board == null || !board.gameObject.activeInHierarchy)
        {
            return "no board\n";
        }
        StringBuilder text = new StringBuilder();
        for (int y = 0; y < board.height; y++)
        {
            for (int x = 0; x < board.width; x++)
            {
                Tile tile = board.GetTile(x, y);
                string cell = tile == null ? "-" : tile.State.ToString().Substring(0, 1);
                if (tile != null && Player.Instance != null && Player.Instance.GetTile() == tile)
                {
                    cell += "@";
                }
                if (tile != null)
                {
                    foreach (BaseObject obj in tile.GetObjects())
                    {
                        cell += "+" + obj.GetType().Name;
                    }
                }
                text.Append(cell.PadRight(14));
            }
            text.AppendLine();
        }
        return text.ToString();
    }
}
