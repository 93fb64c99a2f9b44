/*
 * Test helper: the game-server stand-in (stubs/server, built with the tests) runs once per test
 * process on a free local port, and http_proxy points at it before the game makes any request
 * (HttpClient reads that setting once per process), so the game's fixed server names reach it in
 * every test. It is stopped when the process exits. A test that needs the server calls Ensure().
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

public static class Server
{
    static Process process;

    [ModuleInitializer]
    internal static void Init()
    {
        Ensure();
    }

    /// <summary>
    /// Starts the server if it isn't running; returns the proxy address the game's requests go to.
    /// </summary>
    public static string Ensure()
    {
        if (process == null)
        {
            string framework = Path.GetFileName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
            string configuration = typeof(Server).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>().Configuration;
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "stubs", "server", "Server.csproj")))
            {
                root = root.Parent;
            }
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(root.FullName, "stubs", "server", "bin", configuration, framework, "Server.dll"));
            start.ArgumentList.Add("0");
            process = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => process.Kill();
            string line = process.StandardOutput.ReadLine() ?? throw new Exception("game server stand-in did not start");
            Environment.SetEnvironmentVariable("http_proxy", "http://localhost:" + line.Substring("port ".Length));
            Environment.SetEnvironmentVariable("no_proxy", null);
        }
        return Environment.GetEnvironmentVariable("http_proxy");
    }
}
