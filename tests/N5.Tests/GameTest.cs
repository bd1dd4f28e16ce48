using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own save folder and a fresh engine.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "n5-tests", Guid.NewGuid().ToString("N"));

    /// <summary>The game's static fields as a new process holds them, taken before any test runs.</summary>
    static readonly List<KeyValuePair<FieldInfo, object>> firstStatics = TakeStatics();

    protected GameTest()
    {
        Host.Seed = 1;
        Host.Reset(dataPath);
        foreach (KeyValuePair<FieldInfo, object> pair in firstStatics)
        {
            pair.Key.SetValue(null, pair.Value);
            if (pair.Value is IList list && !(list is Array))
                list.Clear();
        }
    }

    static List<KeyValuePair<FieldInfo, object>> TakeStatics()
    {
        List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Type type in typeof(N5Start).Assembly.GetTypes())
            if (!type.ContainsGenericParameters)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
        return statics;
    }

    /// <summary>Boots the start's scene and runs the given seconds of frames.</summary>
    protected void Boot(string scene = "S1_Load", float seconds = 0f)
    {
        N5Start.Boot(scene, dataPath);
        if (seconds > 0f)
            Host.Run(seconds);
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
            N5Start.Command(command);
    }

    /// <summary>Runs frames until the active Button or Toggle of that name can be tapped (at most the given seconds), then presses it.</summary>
    protected void PressWhenReady(string name, float seconds = 30f)
    {
        for (int i = 0; i < seconds * 60f && !Array.Exists((UnityEngine.UI.Selectable[])UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.UI.Selectable)),
            s => s.name == name && s.interactable); i++)
            Host.Frame();
        Run("press " + name);
    }

    /// <summary>Runs the commands and returns what the game and the phone printed meanwhile.</summary>
    protected string Said(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter said = new StringWriter();
        Console.SetOut(said);
        try { Run(commands); }
        finally { Console.SetOut(console); }
        return said.ToString();
    }

    protected static string Saved(string key)
    {
        return GameSaveData.GetString(key, null);
    }

    public void Dispose()
    {
        Host.Reset(dataPath);
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
