/*
 * The start: a console host that plays the engine's part. It registers the scenes and resources,
 * loads "Main", runs frames and reads one command a line from standard input, printing what a
 * screen would show. The commands are in Console.cs.
 */
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        GameConsole console = GameConsole.Start();
        string line;
        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            Console.Write(console.Execute(line));
        }
        EngineHost.Quit();
        return 0;
    }
}
