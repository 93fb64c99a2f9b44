/*
 * Test helper: starts a fresh game in this process as the host does (engine reset, its own
 * PlayerPrefs folder), and drives it through the host's commands.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
    public readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public GameConsole console;

    public Play(bool start = true)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        if (start)
        {
            Start();
        }
    }

    /// <summary>
    /// Starts (or restarts, keeping the PlayerPrefs file) the program.
    /// </summary>
    public Play Start()
    {
        EngineHost.Reset();
        console = GameConsole.Start();
        return this;
    }

    public string Do(string command)
    {
        return console.Execute(command);
    }

    public void Dispose()
    {
        EngineHost.Quit();
        EngineHost.Reset();
        if (Directory.Exists(dataDir))
        {
            Directory.Delete(dataDir, true);
        }
    }
}
