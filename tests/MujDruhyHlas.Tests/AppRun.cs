using System.Diagnostics;
using System.IO.Compression;

namespace MujDruhyHlas.Tests;

/// <summary>
/// The app started as a user starts it: the host program on a device folder of its own, driven
/// by the host's commands; each command returns what the host printed (the screen, speech, ...).
/// </summary>
public sealed class AppRun : IDisposable
{
    readonly Process process;
    public string Dir { get; }
    public string DataDir => Path.Combine(Dir, "external", "Documents", "Data");
    public string Output { get; private set; } = "";

    /// <param name="preferences">settings stored before the start, as the app stores them</param>
    public AppRun(string? dir = null, params (string key, string value)[] preferences)
    {
        Dir = dir ?? Directory.CreateTempSubdirectory("mdh-").FullName;
        if (preferences.Length > 0)
            File.WriteAllText(Path.Combine(Dir, "preferences.json"), System.Text.Json.JsonSerializer.Serialize(preferences.ToDictionary(p => p.key, p => p.value)));
        var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" \"{Dir}\"")
        { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        process = Process.Start(psi)!;
        Output = Read();
    }

    /// <summary>A pack put into the device's data before the start: files given by name and text.</summary>
    public static void Pack(string dir, string mode, string name, params (string file, string text)[] files)
    {
        var target = Path.Combine(dir, "external", "Documents", "Data", "tasks", mode);
        Directory.CreateDirectory(target);
        using var zip = ZipFile.Open(Path.Combine(target, name + ".zip"), ZipArchiveMode.Create);
        foreach (var (file, text) in files)
            using (var w = new StreamWriter(zip.CreateEntry(name + "/" + file).Open())) w.Write(text);
    }

    /// <summary>Leaves the intro and copies every bundled default pack through the settings.</summary>
    public static AppRun WithDefaults(params (string key, string value)[] preferences)
    {
        var app = new AppRun(null, preferences);
        foreach (var command in new[] { "tap Intro", "tap Set", "tap Obecné", "tap Výchozí Vše", "answer OK", "back" }) app.Do(command);
        return app;
    }

    string Read()
    {
        var sb = new System.Text.StringBuilder();
        var task = Task.Run(() =>
        {
            string? line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != "> ready") sb.AppendLine(line);
        });
        if (!task.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException(sb.ToString());
        return sb.ToString();
    }

    public string Do(string command)
    {
        process.StandardInput.WriteLine(command);
        return Output = Read();
    }

    public void Dispose()
    {
        try { process.StandardInput.WriteLine("quit"); if (!process.WaitForExit(5000)) process.Kill(); } catch { }
    }
}
