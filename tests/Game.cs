/*
 * Drives the game for the tests as a player would. Start points HOGLET_DATA at a save folder,
 * clears the engine and the static tables, lets the caller write files into that folder, then
 * seeds the random generator, builds the scene and runs one step. Every later action goes through
 * Do, which hands each command line to Player.Run and asserts that the engine logged no errors;
 * Wait is Do with a wait command. The assembly attribute runs tests one at a time, because all
 * these helpers share static state.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the Player does, on a fresh save folder, and runs Player commands.
/// </summary>
static class Game
{
    public static string DataDir;

    /// <summary>
    /// A fresh start; prepare runs on the save folder before the game reads it.
    /// </summary>
    public static void Start(Action<string> prepare = null, bool keepSave = false)
    {
        if (!keepSave)
        {
            // Each test gets a new GUID-named folder, so no test sees another's prefs.txt; with
            // keepSave the previous DataDir and its saved files are used again.
            DataDir = Path.Combine(Path.GetTempPath(), "hoglet-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
        }
        Environment.SetEnvironmentVariable("HOGLET_DATA", DataDir);
        UnityEngine.Debug.quiet = true;
        Engine.Reset();
        Social.boards.Clear();
        UserData.EnemyAniDic.Clear(); UserData.EnemyDic.Clear(); UserData.FoodDic.Clear(); UserData.GoodDic.Clear();
        UserData.ItemDic.Clear(); UserData.MedalDic.Clear(); UserData.MedalAttrDic.Clear(); UserData.NpcDic.Clear();
        UserData.StoryDic.Clear(); UserData.bIntroStory = false; UserData.AI = 0;
        if (prepare != null) prepare(DataDir);
        Engine.Reset();
        // A fixed seed makes the scene build the same way on every run; a test can reseed later
        // with the seed command.
        UnityEngine.Random.InitState(12345);
        SceneMain.Build();
        Engine.Step();
        NoErrors();
    }

    /// <summary>
    /// From the title through the intro story into play.
    /// </summary>
    public static void StartPlaying(Action<string> prepare = null)
    {
        Start(prepare);
        UserData.bIntroStory = true;
        Do("click Canvas/PanelIntro OnClick", "wait 2");
    }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            // Errors are cleared before each line, so a failure belongs to the command that just
            // ran.
            Engine.errors.Clear();
            Player.Run(line);
            NoErrors();
        }
    }

    public static void Wait(float seconds) { Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

    public static void NoErrors()
    {
        Assert.Empty(Engine.errors);
    }

    public static void ClearDots()
    {
        foreach (MapObject dot in PanelPlay.Instance.dotList) UnityEngine.Object.Destroy(dot.gameObject);
        PanelPlay.Instance.dotList.Clear();
    }

    /// <summary>
    /// A dot of that type just beside the hoglet, the only one on the minimap.
    /// </summary>
    public static void PutDot(EMapType type)
    {
        ClearDots();
        MapObject dot = UnityEngine.Object.Instantiate(PanelPlay.Instance.dot_hoglet.gameObject).GetComponent<MapObject>();
        dot.transform.SetParent(Find("Canvas/PanelPlay/miniMap").transform);
        dot.Show(type);
        // Thirty units to the right of the hoglet, on the same row.
        dot.SetPosition(Global.Instance.MainChar.x + 30, Global.Instance.MainChar.y);
        PanelPlay.Instance.dotList.Add(dot);
    }

    public static GameObject Find(string path) { return Engine.Find(path); }
    public static T Get<T>(string path) { GameObject go = Engine.Find(path); Assert.NotNull(go); return go.GetComponent<T>(); }

    public static object Field(object target, string name)
    {
        // Walks from the runtime type up through its base types, because DeclaredOnly finds only
        // fields declared on the type itself; this reaches private fields inherited from a base
        // class. It throws MissingFieldException if no level has the name.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
        }
        throw new MissingFieldException(name);
    }

    public static void SetPrefs(string dir, string lines)
    {
        var sb = new System.Text.StringBuilder();
        foreach (string line in lines.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = line.IndexOf('=');
            // Each "key=value" line becomes a "key\tvalue" line of prefs.txt, split at the first
            // '='; values are written as given, without the escaping that PlayerPrefs.Save
            // applies.
            sb.Append(line.Substring(0, eq)).Append('\t').Append(line.Substring(eq + 1)).Append('\n');
        }
        File.WriteAllText(Path.Combine(dir, "prefs.txt"), sb.ToString());
    }
}
