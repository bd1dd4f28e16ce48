using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own save folder and a fresh engine.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "n5-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Seed = 1;
        Host.Reset(dataPath);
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

    public void Dispose()
    {
        Host.Reset(dataPath);
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
