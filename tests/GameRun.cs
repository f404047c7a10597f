// Runs the game as the example starts it: fresh statics and saved data, the example's scene
// layouts, frames and commands.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameRun
{
    static readonly Type[] Stateful =
    {
        typeof(GameShop), typeof(GameUi), typeof(GameOver), typeof(GameController), typeof(CarUserControl),
        typeof(AdManager), typeof(GoogleMobileAds.Api.RewardBasedVideoAd), typeof(Time), typeof(Input),
        typeof(Application), typeof(UnityEngine.Random), typeof(PlayerPrefs), typeof(AndroidJavaObject)
    };

    static readonly (FieldInfo field, object value)[] Initial = Stateful
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null))).ToArray();

    /// <summary>A fresh install: the static state as at the first start, no saved data.</summary>
    public static void Reset()
    {
        foreach (var (f, v) in Initial)
            f.SetValue(null, v is Array a ? a.Clone() : v == null || v is string || v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType(), true));
        UnityEngine.Random.InitState(1);
        Log.Clear();
        Debug.Output = line => Log.AppendLine(line);
    }

    /// <summary>What the game printed since the last reset.</summary>
    public static readonly System.Text.StringBuilder Log = new System.Text.StringBuilder();

    /// <summary>Boots from GameLoad to the menu, as the example starts (fresh: a new install).</summary>
    public static void Boot(bool fresh = true)
    {
        if (fresh) Reset();
        Host.Start();
        Runtime.Frames(600);
        Assert.Equal("Ui", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    public static string Do(params string[] commands) => string.Join("\n", commands.Select(Host.Run));

    public static GameObject Obj(string path)
    {
        var parts = path.Split('/');
        var t = Runtime.Objects.First(o => o.name == parts[0] && o.transform.parent == null).transform;
        foreach (var p in parts.Skip(1)) t = int.TryParse(p, out int i) ? t.GetChild(i) : t.Find(p);
        return t.gameObject;
    }

    public static string Text(string path) => Obj(path).GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>Starts a race on a level from the menu: the level list, the mode screen, the shop, play, then the intro.</summary>
    public static void Race(int level)
    {
        Do("click Next", "level " + level, "click NextFromMode", "play");
        Until(() => GameUi.Scr == GameUi.GameScr.GamePlayScr, 2000);
        Assert.StartsWith("Track", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>Runs frames, steering when drive is set, until done; fails if it is not within frames.</summary>
    public static void Until(Func<bool> done, int frames, bool drive = false)
    {
        for (int i = 0; i < frames && !done(); i++) if (drive) Drive(1); else Runtime.Frame();
        Assert.True(done(), "within " + frames + " frames");
    }

    /// <summary>Runs frames while tilting the device toward the route ahead, as a player steers.</summary>
    public static void Drive(int frames)
    {
        for (int i = 0; i < frames && !Application.HasQuit; i++)
        {
            var local = Player.InverseTransformPoint(Player.GetComponent<WaypointFollow>().target.position);
            Input.acceleration = new Vector3(Mathf.Clamp(Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg / 20f, -1f, 1f), 0f, 0f);
            Runtime.Frame();
        }
    }

    public static Transform Player => Obj("Player").transform.GetChild(GameShop.mCarSel);
}
