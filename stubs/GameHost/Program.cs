// Stand-in for the engine's player: loads TitleScene, runs frames of 1/60 s and reads typed commands
// (key, hold, mouse, click, set, wait, show, quit) from standard input. The tests drive it the same way.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

public static class GameHost
{
    public const float FrameTime = 1f / 60f;

    /// <summary>Starts the game afresh: every object gone, prefabs and scenes built, TitleScene loaded.</summary>
    public static void Start(int seed = 0)
    {
        Engine.Reset(seed);
        Build.Layers();
        Prefabs.Load();
        Scenes.Register();
        Engine.LoadScene("TitleScene");
    }

    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "key":
                Hold(Enum.Parse<KeyCode>(words[1], true), FrameTime);
                break;
            case "hold":
                Hold(Enum.Parse<KeyCode>(words[1], true), Number(words[2]));
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
                break;
            case "click":
                Input.mousePosition = ((RectTransform)Find(rest).transform).ScreenCenter();
                Hold(KeyCode.Mouse0, FrameTime);
                break;
            case "set":
                Find(rest.Substring(0, rest.LastIndexOf(' '))).GetComponent<Slider>().value = Number(words[^1]);
                break;
            case "wait":
                Engine.Run(Number(words[1]), FrameTime);
                break;
            case "show":
                return Show();
            default:
                return $"unknown command: {words[0]}\n";
        }
        return "";
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        Engine.Run(Mathf.Max(seconds, FrameTime), FrameTime);
        Input.SetKey(key, false);
        Engine.Frame(FrameTime);   // the release, so that the next press is a new one
    }

    /// <summary>
    /// The active object at path, read as GameObject.Find reads it; "Name[i]" picks the i-th of the
    /// siblings that share that name, as Show prints them.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        foreach (Transform start in Engine.FindAll<Transform>().Where(t => Segment(t) == parts[0] || t.name == parts[0]))
        {
            Transform t = start;
            foreach (string part in parts.Skip(1))
            {
                t = t?.children.FirstOrDefault(c => c.gameObject.activeSelf && (Segment(c) == part || c.name == part));
            }
            if (t != null) return t.gameObject;
        }
        throw new ArgumentException("no active object at " + path);
    }

    static string Segment(Transform t)
    {
        if (t.parent == null) return t.name;
        var twins = t.parent.children.Where(c => c.name == t.name).ToList();
        return twins.Count > 1 ? $"{t.name}[{twins.IndexOf(t)}]" : t.name;
    }

    public static string PathOf(Transform t) => t.parent == null ? Segment(t) : PathOf(t.parent) + "/" + Segment(t);

    /// <summary>The scene's name, every active text and every active filled image, in hierarchy order.</summary>
    public static string Show()
    {
        var screen = new StringBuilder($"scene: {SceneManager.GetActiveScene().name}\n");
        foreach (Graphic g in Engine.FindAll<Graphic>().Where(g => g.enabled))
        {
            if (g is TMP_Text text) screen.Append($"{PathOf(g.transform)}: {text.text.Replace("\r\n", " | ").Replace("\n", " | ")}\n");
            else if (g is Image image && image.type == Image.Type.Filled)
                screen.Append($"{PathOf(g.transform)}: {image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture)}\n");
        }
        return screen.ToString();
    }

    static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start(Environment.TickCount);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            try
            {
                Console.Write(Execute(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }
}
