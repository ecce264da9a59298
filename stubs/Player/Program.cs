// The Player: does the host's part. Builds the game through SceneMain, runs the player loop and reads commands.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        SceneMain.Build();
        Engine.Step();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
            Engine.errors.Clear();
        }
        return 0;
    }

    /// <summary>Runs one command line; see README for the commands.</summary>
    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "wait":
                int frames = (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) / Time.deltaTime);
                for (int i = 0; i < frames; i++) Engine.Step();
                break;
            case "click":
                Click(Find(w[1]), w[2], w.Length > 3 ? w[3] : null);
                break;
            case "down":
            case "up":
            case "tap":
                GameObject target = Find(w[1]);
                if (w.Length > 3) Input.mousePosition = new Vector3(Num(w[2]), Num(w[3]), 0);
                var data = new PointerEventData { position = Input.mousePosition };
                EventSystem.current.GetComponent<StandaloneInputModule>().Remember(data);
                if (w[0] == "down") ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
                else if (w[0] == "up") ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
                else ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Num(w[1]), Num(w[2]), 0);
                break;
            case "screen":
                if (w.Length > 1) Print(Find(w[1]).transform, w[1]);
                else foreach (GameObject root in Engine.Roots) if (root.activeInHierarchy) Print(root.transform, root.name);
                break;
            case "seed":
                UnityEngine.Random.InitState(int.Parse(w[1]));
                break;
            default:
                throw new ArgumentException("unknown command " + w[0]);
        }
        foreach (Exception e in Engine.errors) Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
    }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Find(string path)
    {
        GameObject go = Engine.Find(path);
        if (go == null) throw new ArgumentException("no active object at " + path);
        return go;
    }

    /// <summary>Calls a public method on the object's components, as a Button's persistent call does.</summary>
    static void Click(GameObject go, string method, string arg)
    {
        foreach (Component c in go.GetComponents())
        {
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != method || ps.Length != (arg == null ? 0 : 1)) continue;
                object[] values = arg == null ? new object[0] : new[] { Convert(arg, ps[0].ParameterType) };
                try { m.Invoke(c, values); }
                catch (TargetInvocationException e) { Engine.errors.Add(e.InnerException); }
                return;
            }
        }
        throw new ArgumentException("no public " + method + " on " + go.name);
    }

    static object Convert(string arg, Type type)
    {
        if (arg.StartsWith("@")) return Find(arg.Substring(1));
        if (type.IsEnum) return Enum.Parse(type, arg);
        if (type == typeof(string)) return arg;
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static void Print(Transform t, string path)
    {
        string s = path + " " + t.position;
        Text text = t.gameObject.GetComponent<Text>();
        if (text != null) s += " text=\"" + text.text.Replace("\n", "\\n") + "\"";
        Image image = t.gameObject.GetComponent<Image>();
        if (image != null)
        {
            if (image.sprite != null) s += " sprite=" + image.sprite.name;
            if (image.fillAmount != 1f) s += " fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
            if (!image.enabled) s += " hidden";
        }
        Scrollbar bar = t.gameObject.GetComponent<Scrollbar>();
        if (bar != null) s += " value=" + bar.value.ToString("0.00", CultureInfo.InvariantCulture);
        Console.WriteLine(s);
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf) Print(child, path + "/" + child.gameObject.name);
        }
    }
}
