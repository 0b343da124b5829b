/*
 * Holds app-wide static state and prepares the on-device data folders. AppInit fixes the data root
 * and builds the task folder tree. CreateDirectory and CreateDataDefault build every path from
 * that root, so they expect AppInit to have run first. CreateDataDefault copies bundled default
 * files into the subfolder for each requested category and reports what it copied. AppClose
 * removes the temp folder when the window is destroyed.
 */
using System.Text;
using Android.OS;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using SharpHook;
using MujDruhyHlas;
using static AppThis.Global.GlobalConsts;
using static Utils.UtilsFilesWork;

namespace AppThis.Global;

internal class GlobalStatic
{
    public static bool AppActivationState { get; set; } = false;
    /// <summary>
    /// Set true and false by the window's Activated and Deactivated handlers.
    /// </summary>
    public static bool AppActive { get; set; } = false;
    public static EnMode Mode { get; set; } = EnMode.None;

    public static string dirAppDataBase = string.Empty;
    public static SharpHook.TaskPoolGlobalHook hook = new();

    public static MainPage? mainPage = null;

    public static async Task AppInit() {
        dirAppDataBase = FileSystem.Current.AppDataDirectory;
        // Overrides the value just set: the root is a "Data" folder inside the app's external
        // Documents directory, and the ! means a null from GetExternalFilesDir throws here.
        dirAppDataBase = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDocuments)!.AbsolutePath, "Data");

        // Directory.CreateDirectory also makes missing parents, so "tasks" and "write" need no
        // separate call.
        CreateDirectory("tasks", "sents");
        CreateDirectory("tasks", "picts");
        CreateDirectory("tasks", "words");
        CreateDirectory("tasks", "write");
        CreateDirectory("tasks", "write", "kbds");
        CreateDirectory("tasks", "write", "abvs");
        CreateDirectory("tasks", "gests");
        CreateDirectory("homeassistant");
    }

    public static void AppClose() {
        string dirAppTemp = Path.Combine(dirAppDataBase, "temp");
        if (Directory.Exists(dirAppTemp)) {
            // The delete is recursive, so everything under temp goes too; the Exists check keeps a
            // missing folder from throwing.
            Directory.Delete(dirAppTemp, true);
        }
    }

    /// <summary>
    /// Vytvoří novou podsložku
    /// </summary>
    /// <param name="subDirPaths">Hierarchie podadresářů</param>
    private static void CreateDirectory(params string[] subDirPaths) {
        // For example, ("tasks","write","kbds") becomes tasks/write/kbds under the data root.
        string subDirPath = Path.Combine(subDirPaths);
        if (!Path.Exists(Path.Combine(dirAppDataBase, subDirPath))) {
            Directory.CreateDirectory(Path.Combine(dirAppDataBase, subDirPath));
        }
    }

    /// <summary>
    /// Vytvoří v externím adresáři default data
    /// </summary>
    /// <param name="type">Sents, Picts, Words, WriteKbds, WriteAbvs, Gests, All</param>
    /// <returns>String report, co bylo vytvořeno</returns>
    public static async Task<string> CreateDataDefault(string type) {
        CreateDirectory("tasks");
        
        StringBuilder sb = new();

        // Matches are exact and case-sensitive: "All" runs every block and gives a six-line
        // report, while an unknown type copies nothing and returns an empty string.
        if (type == "Sents" || type == "All") {
            foreach (var d in defFilesSents)
                await FileInternalToExternal(d.Dir, d.Name, Path.Combine(dirAppDataBase, "tasks", "sents"), d.Name);
            sb.Append("Věty\n");
        }
        if (type == "Picts" || type == "All") {
            foreach (var d in defFilesPicts)
                await FileInternalToExternal(d.Dir, d.Name, Path.Combine(dirAppDataBase, "tasks", "picts"), d.Name);
            sb.Append("Obrázky\n");
        }
        if (type == "Words" || type == "All") {
            foreach (var d in defFilesWords)
                await FileInternalToExternal(d.Dir, d.Name, Path.Combine(dirAppDataBase, "tasks", "words"), d.Name);
            sb.Append("Slova\n");
        }
        if (type == "WriteKbds" || type == "All") {
            foreach (var d in defFilesWrtKbds)
                await FileInternalToExternal(d.Dir, d.Name, Path.Combine(dirAppDataBase, "tasks", "write", "kbds"), d.Name);
            sb.Append("Psaní - Klávesnice\n");

            // Points the setup at the first bundled keyboard file; this index throws if that list
            // is empty.
            GlobalSetup.Data.WriteKbdName = defFilesWrtKbds[0].Name;
        }
        if (type == "WriteAbvs" || type == "All") {
            foreach (var d in defFilesWrtAbvs)
                await FileInternalToExternal(d.Dir, d.Name, Path.Combine(dirAppDataBase, "tasks", "write", "abvs"), d.Name);
            sb.Append("Psaní - Zkratky\n");
        }
        if (type == "Gests" || type == "All") {
            foreach (var d in defFilesGests)
                await FileInternalToExternal(d.Dir, d.Name, Path.Combine(dirAppDataBase, "tasks", "gests"), d.Name);
            sb.Append("Gesta\n");
        }
        return sb.ToString();
    }
}
