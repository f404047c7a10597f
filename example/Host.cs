// The host's part: runs the game's frames and turns a player's commands into the input, button
// presses and screen prints that a device and the engine would give.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const string Help =
        "frames N | click WORD | level N | arrow N | play | steer V | view | sound V | music V | tilt X | tap X Y [N] | drag DX DY | key escape | pause | focus | show";

    /// <summary>Registers the scene layouts and loads the first scene, as the player does at start.</summary>
    public static void Start(string scene = "GameLoad")
    {
        Scenes.Register();
        Runtime.LoadScene(scene);
    }

    static T Find<T>() where T : Component => Runtime.All<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; each one but frames and show is followed by one frame.</summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg = words.Length > 1 ? words[1] : "";
        var args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "frames": Runtime.Frames(int.Parse(arg)); return "";
            case "show": return Show();
            case "click": Find<GameUi>().OnClick(arg); break;
            case "level":
                GameObject.Find("Canvas").transform.GetChild(2).GetChild(1).GetChild(0).GetChild(int.Parse(arg))
                    .GetComponent<Button>().onClick.Invoke();
                break;
            case "arrow": Find<GameUi>().OnclickLeftRight(int.Parse(arg)); break;
            case "play": Find<GameUi>().LoadGamePlay(); break;
            case "steer": Find<GameUi>().Steer(Num(arg)); break;
            case "view": Find<carcamera>().ChangeAng(1); break;
            case "sound": Slider(1).value = Num(arg); break;
            case "music": Slider(3).value = Num(arg); break;
            case "tilt": Input.acceleration = new Vector3(Num(arg), 0f, 0f); break;
            case "tap":
                Input.mousePosition = new Vector3(Num(args[0]), Num(args[1]), 0f);
                Input.SetMouseButton(0, true);
                for (int i = args.Length > 2 ? int.Parse(args[2]) : 1; i > 0 && !Application.HasQuit; i--)
                    Runtime.Frame();
                Input.SetMouseButton(0, false);
                break;
            case "drag":
                Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                Input.SetMouseButton(0, true);
                for (int i = 0; i < 10 && !Application.HasQuit; i++)
                {
                    Runtime.Frame();
                    Input.mousePosition += new Vector3(Num(args[0]) / 10f, Num(args[1]) / 10f, 0f);
                }
                Input.SetMouseButton(0, false);
                break;
            case "key":
                if (arg != "escape") return "unknown key: " + arg;
                Input.PressKey(KeyCode.Escape);
                break;
            case "pause": Runtime.Broadcast("OnApplicationPause", true); break;
            case "focus": Runtime.Broadcast("OnApplicationFocus", true); break;
            default: return "unknown command: " + line + "\ncommands: " + Help;
        }
        if (!Application.HasQuit) Runtime.Frame();
        return "";
    }

    static Slider Slider(int index) =>
        GameObject.Find("Canvas").transform.GetChild(7).GetChild(1).GetChild(index).GetComponent<Slider>();

    public static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>
    /// Where the car is against its route, at its progress point: metres off the centre line and the
    /// heading's angle from the route's direction, as the road ahead would show it on a phone.
    /// </summary>
    static string Route(WaypointFollow follow)
    {
        var p = follow.circuit.GetRoutePoint(follow.progressDistance);
        var right = Vector3.Cross(Vector3.up, p.direction);
        var forward = follow.transform.forward;
        float offset = Vector3.Dot(follow.transform.position - p.position, right);
        float angle = Mathf.Atan2(Vector3.Dot(forward, right), Vector3.Dot(forward, p.direction)) * Mathf.Rad2Deg;
        return "route: " + Side(offset, " m") + " of the centre line, heading " + Side(angle, " deg") + " of the route";
    }

    static string Side(float value, string unit) =>
        Mathf.Abs(value).ToString("0.0", CultureInfo.InvariantCulture) + unit + (value < 0f ? " left" : " right");

    /// <summary>The screen, in a race the player's car against its route, and each shown text, sprite and bar with its object's path.</summary>
    public static string Show()
    {
        var sb = new StringBuilder("screen: " + GameUi.Scr + "\n");
        var car = GameUi.Scr == GameUi.GameScr.GamePlayScr ? Find<CarUserControl>() : null;
        if (car != null)
            sb.Append(Route(car.GetComponent<WaypointFollow>())).Append('\n');
        foreach (var o in Runtime.Objects.Where(o => o.activeInHierarchy))
        {
            var text = o.GetComponent<Text>();
            if (text != null && text.enabled && text.text != "") sb.Append(Path(o.transform)).Append(": ").Append(text.text).Append('\n');
            var image = o.GetComponent<Image>();
            if (image == null || !image.enabled) continue;
            if (Scenes.Bars.Contains(image))
                sb.Append(Path(o.transform)).Append(": bar ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
            else if (image.sprite != null)
                sb.Append(Path(o.transform)).Append(": [").Append(image.sprite.name).Append("]\n");
        }
        return sb.ToString().TrimEnd('\n');
    }
}
