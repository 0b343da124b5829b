/*
 * Runs python3 with a stubs script as a local server on an OS-chosen port, reads that port from
 * the first output line, and then keeps collecting later lines in the background. Publisher and
 * HomeAssistant build the two kinds, Url joins loopback with Port, and Dispose kills the process.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace MujDruhyHlas.Tests;

/// <summary>A stand-in server of stubs/ started on a free port of this machine; Lines is what it printed.</summary>
public sealed class StubServer : IDisposable
{
    readonly Process process;
    public int Port { get; }
    public List<string> Lines { get; } = new();

    public static string StubsDir
    {
        get
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "Publisher"))) dir = dir.Parent!;
            return Path.Combine(dir.FullName, "stubs");
        }
    }

    StubServer(string args)
    {
        // The -u flag makes Python unbuffered, so the port line arrives at once.
        process = Process.Start(new ProcessStartInfo("python3", "-u " + args) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false })!;
        var first = Task.Run(() => process.StandardOutput.ReadLine() ?? "");
        if (!first.Wait(TimeSpan.FromSeconds(20))) throw new TimeoutException(args);
        // Port 0 in the arguments lets the OS pick; e.g. "port 8123" on the first line gives 8123.
        Port = int.Parse(Regex.Match(first.Result, @"(listening|port) (\d+)").Groups[2].Value);
        // Reading goes on until the stream ends, with each append locked on Lines.
        Task.Run(() => { string? line; while ((line = process.StandardOutput.ReadLine()) != null) lock (Lines) Lines.Add(line); });
    }

    /// <summary>The publisher: Python's own http.server serving stubs/Publisher.</summary>
    public static StubServer Publisher() => new($"-m http.server 0 --bind 127.0.0.1 --directory \"{Path.Combine(StubsDir, "Publisher")}\"");

    public static StubServer HomeAssistant() => new($"\"{Path.Combine(StubsDir, "HomeAssistant", "server.py")}\" 0");

    public string Url => "http://127.0.0.1:" + Port;

    public void Dispose()
    {
        // Any failure to kill, such as an exited process, is ignored.
        try { process.Kill(); } catch { }
    }
}
