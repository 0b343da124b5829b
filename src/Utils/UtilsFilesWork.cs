using System.Net;
using System.Text;
using System.IO.Compression;
using Microsoft.Maui.Graphics;
using XUtils.Others;
using XUtils.Setup;
using XUtils.XPlatform;
using XUtils.Controls;

namespace Utils;

public class DefaultItem
{
    public string Name { get; set; } = string.Empty;
    public object? Tag { get; set; }
    public string Dir { get; set; } = string.Empty;
}

/// <summary>
/// Popisuje nejrůznější práce se soubory - stažení, mazání, výchozí, ZIP
/// </summary>
class UtilsFilesWork
{
    private static string downloadTasksVer = "ver1";
    private static string downloadTasksInfoFile = "files-to-download-v1.txt";

    private static Color colorLocal = Colors.LightGreen;
    private static Color colorWebFile = Colors.LightBlue;            // barva pro URL data, ale ještě nestažené
    private static Color colorWebAll = Color.FromRgb(180,180,255);   // barva pro URL - stáhnout všechna data, která ještě nejsou stažená
    private static Color colorDefFile = Color.FromRgb(255, 255, 180);// barva pro default data (obsažená v aplikaci),ale ještě nepoužitá
    private static Color colorDefAll = Color.FromRgb(255, 255, 100); // barva pro default - použít všechna data, která ještě nejsou použitá
    private static Color colorDelAll = Color.FromRgb(255, 180, 180); // barva pro lokální - odstranit všechny personalizovaná data

    public enum EnAction { None, Select, Download, Remove, Default, ZipOut, ZipIn, Location }
    public enum EnSelectType { Single, Many }
    public enum EnDoneSelect { Cancel, OK, Failed }
    public enum EnDoneShow { OK, NoItems, Failed }
    public enum EnTargetType { Dirs = 1, Files = 2, All = Dirs | Files }

    public delegate void DelDone(EnDoneSelect done, object? obj = null);

    /// <summary>
    /// Hlavní rozcestník pro důležité akce
    /// </summary>
    /// <param name="action">Akce (viz. enum EnAction)</param>
    /// <param name="header">Hlavička, která se zobrazí v titulku stránky</param>
    /// <param name="urls">Adresy, které se přičtou za www-adresu u EnAction.Download</param>
    /// <param name="webDir">Výchozí WWW adresa, která se použije pri akci EnAction.Download</param>
    /// <param name="dataDir">Lokální adresář</param>
    /// <param name="select">Jestli mají pracovat s minimálné jedním prvek z výběru nebo se všemi prvky</param>
    /// <param name="lang">Pro jaký jazyk 'extrahovat' informace</param>
    /// <param name="defaultFiles">Seznam výchozích dat / souborů, co se nepoužive pri akci EnAction.Default</param>
    /// <param name="delDone">metoda, která se zavolá po skončení akce (např. uživatel zvolil ne OK nebo Cancel)</param>
    /// <returns></returns>
    public static async Task<EnDoneShow> Main(EnAction action, string header, SetupUrlItem[]? urls, string webDir, string dataDir, 
        EnSelectType select = EnSelectType.Many, string? lang = null, DefaultItem[]? defaultFiles = null, DelDone? delDone = null)
    {
        // The "VERX" placeholder in the web path is replaced by the download format version, so
        // the server folder and the info file name change together when the version string
        // changes.
        webDir = webDir.Replace("VERX", downloadTasksVer);

        EnDoneShow done = EnDoneShow.OK;
        switch (action)
        {
            case EnAction.Select:
                done = await SelectFromLocal(header, dataDir, select, lang, delDone); break;
            case EnAction.Download:
                done = await DownloadToLocal(header, urls, webDir, dataDir, select, lang, delDone); break;
            case EnAction.Remove:
                done = await RemoveFromLocal(header, dataDir, lang); break;
            case EnAction.Default:
                done = await DefaultFromLocal(header, defaultFiles, dataDir, lang, delDone); break;
            case EnAction.ZipOut:
                done = await ZipOutInFromLocal(header, dataDir, false, lang); break;
            case EnAction.ZipIn:
                done = await ZipOutInFromLocal(header, dataDir, true, lang); break;
            case EnAction.Location:
                PlatformUtils.ShowFileExplorerOnDir(dataDir); break;
            default: break;
        }

        return done;
    }

    /// <summary>
    /// Výběr z lokálních dat / souborů (ID data jsou v seznamu, jen před použitím je nutno je 'použít')
    /// </summary>
    /// <param name="header">Hlavička, která se zobrazí v titulku okna</param>
    /// <param name="localDir">Lokální adresář dat</param>
    /// <param name="select">Jestli se má vybrat minimálně jedno ID (Single) nebo více ID (Many)</param>
    /// <param name="lang">Jazyk</param>
    /// <param name="delDone">Volba, když se výběr skončí</param>
    public static async Task<EnDoneShow> SelectFromLocal(string? header, string localDir, EnSelectType select, string? lang, DelDone? delDone)
    {
        string[]? names = GetAllDirsAndFiles(localDir);
        if (names == null || names.Length == 0)
        {
            await Application.Current.MainPage.DisplayAlert("Výběr!", "Nejsou žádné položky na výběr!", "OK");
            return EnDoneShow.NoItems;
        }

        List<DataShowItemUni01> showItems = CreateItemsToSelection(names, lang)!;
        // All() is used only to run the assignment on each item; the lambda returns true so every
        // item is visited.
        showItems.All(item => { item.Background = colorLocal; return true; });

        // Can still be empty when every name was rejected by FileNameToNiceText.
        if (showItems.Count == 0)
            return EnDoneShow.NoItems;

        CtrlInCPSelectItem picker = new CtrlInCPSelectItem(new DataInOutUni01(){
            Text = "Výběr aktivních dat / souboru" + (header == null ? "" : " - " + header),
            ItemsToSelect = showItems,
            OnSelect = async (DataInOutUni01 data) =>
            {
                // A null selection or the Cancel entry both report Failed, never Cancel, to the
                // caller.
                if (data.ItemSelected != null && ((DataShowItemUni01)data.ItemSelected).ItemType != DataShowItemUni01.EnItemType.Cancel)
                {
                    delDone?.Invoke(EnDoneSelect.OK, (string)((DataShowItemUni01)data.ItemSelected).Value!);
                }
                else
                {
                    delDone?.Invoke(EnDoneSelect.Failed);
                }
                // The handler is cleared after the first call so a second tap cannot report the
                // result twice.
                data.OnSelect = null;
            }
        });

        await Application.Current.MainPage.Navigation.PushModalAsync(picker);
        return EnDoneShow.OK;
    }

    /// <summary>
    /// Stažení dat / souborů
    /// </summary>
    /// <param name="header">Hlavička, která se zobrazí v titulku okna</param>
    /// <param name="urls">Seznam adres, které se pridají k <paramref name="sourceUrl"/></param>
    /// <param name="sourceUrl">URL (spolu s každou z <paramref name="urls"/>, odkud se stáhnou data / soubory</param>
    /// <param name="targetLocalDir">Lokální adresář pro stažení</param>
    /// <param name="select">Jestli se má vybrat minimálně data / soubor (Single) nebo více data / soubor (Many)</param>
    /// <param name="lang">Jazyk dat / souboru</param>
    /// <param name="delDone">Volba, když se stahování skončí</param>
    /// <returns></returns>
    public static async Task<EnDoneShow> DownloadToLocal(string? header, SetupUrlItem[]? urls, string? sourceUrl, string targetLocalDir, 
        EnSelectType select, string? lang, DelDone? delDone)
    {
        if (urls == null || urls.Length == 0)
        {
            return EnDoneShow.NoItems;
        }

        try
        {
            string? infoFromWeb = null;
            List<DataShowItemUni01> showItems = new List<DataShowItemUni01>();

            // Počtem zpracovaných adres prochází
            foreach (SetupUrlItem uItem in urls)
            {
                // Pokud nemíří o oddělovač, tak jej přidá
                if (showItems.Count > 0 && showItems[showItems.Count - 1].ItemType != DataShowItemUni01.EnItemType.Separator)
                {
                    showItems.Add(new DataShowItemUni01(){ ItemType = DataShowItemUni01.EnItemType.Separator});
                }
                // Přidá popis URL
                showItems.Add(new DataShowItemUni01()
                {
                    Name = "----- Vydavatel:  " + uItem.Name + " -----",
                    Description = "WWW:  " + uItem.Url,
                    ItemType = DataShowItemUni01.EnItemType.Info,
                    Background = Colors.Transparent
                });

                // Stáhne popis dostupných dat / souboru
                try
                {
                    // A fresh client per publisher with no-cache policy makes the listing reflect
                    // the current server file rather than a stale copy.
                    using var client = new WebClient();
                    client.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                    // The listing lives at publisher URL + shared source path + fixed info file
                    // name; Path.Combine joins them, so the separator inserted is the platform's
                    // one.
                    infoFromWeb = client.DownloadString(Path.Combine(uItem.Url, sourceUrl, downloadTasksInfoFile));
                }
                catch (Exception)
                {
                    // Any failure for one publisher only marks that publisher as invalid; the loop
                    // continues with the next one.
                    infoFromWeb = null;
                }

                // Pokud se popis dat / souboru povedl stáhnout
                if (infoFromWeb != null)
                {
                    // Vytvoří seznam dostupných dat / souborů
                    List<DataShowItemUni01> itemsToSelect = CreateItemsToSelection(infoFromWeb.Split('\n').Select(item => item.Trim(new char[]{' ', '\n', '\r'})).ToArray(), lang)!;

                    // Kolektory pro matchování, která data jsou staženo a která ne
                    StringBuilder allOn = new StringBuilder();  // všechna data dostupná na adrese
                    StringBuilder allOff = new StringBuilder(); // data, u kterých ještě není stažen 

                    // projde všechna data / soubor dostupná na adrese
                    foreach (DataShowItemUni01 odi in itemsToSelect)
                    {
                        // položky, jejichž název míří mimo cílový adresář, se vynechají
                        if (odi.ItemType != DataShowItemUni01.EnItemType.Info && !IsInsideDir(targetLocalDir, (string)odi.Value!))
                            continue;

                        // The publisher is stored on each entry because the picker callback needs
                        // it to rebuild the download URL for that entry alone.
                        odi.Tag = uItem;    // položce se nastaví s jakou URL adresou je spojována
                        showItems.Add(odi); // a přidá se do zobrazovaného seznamu

                        if (odi.ItemType != DataShowItemUni01.EnItemType.Info)
                        {
                            // pokud je soubor lokální, tak jej tak označí
                            if (File.Exists(Path.Combine(targetLocalDir, (string)odi.Value!)))
                            {
                                odi.Background = colorLocal;
                                odi.Description += " (již staženo)";
                            }
                            // pokud jej však lokální nemá, tak ch... jej na stáhnutí
                            else
                            {
                                odi.Background = colorWebFile;

                                // Names are joined with "|" so one "All" entry can carry a whole
                                // list; the callback splits on the same character, so a name
                                // containing "|" would be split in two.
                                if (allOff.Length > 0) allOff.Append("|");
                                allOff.Append((string)odi.Value!);
                            }
                            // allOn collects every name that passed the directory check,
                            // downloaded or not; allOff only the missing ones, so allOff is always
                            // a subset of allOn.
                            if (allOn.Length > 0) allOn.Append("|");
                            allOn.Append((string)odi.Value!);
                        }
                    }

                    // Pokud je umožněn 'mnohonásobný' výběr souboru
                    if (select == EnSelectType.Many)
                    {
                        // Pokud je co stáhnou, tak přidá možnost 'Stáhnout pouze ještě nestažená data / soubory'
                        if (allOff.Length > 0)
                        {
                            showItems.Add(new DataShowItemUni01()
                            { 
                                Name = "[Stáhnout pouze ještě nestažená data / soubory tohoto vydavatele]", 
                                Value = allOff.ToString(), 
                                Background = colorWebAll, 
                                ItemType = DataShowItemUni01.EnItemType.All, 
                                Tag = uItem 
                            });
                        }
                        // Pokud jsou adresy, tak přidá možnost 'Stáhnout všechny (i již stažená) data / soubory'
                        if (allOn.Length > 0)
                        {
                            showItems.Add(new DataShowItemUni01()
                            {
                                Name = "[Stáhnout všechny (i již stažená) data / soubory tohoto vydavatele]", 
                                Value = allOn.ToString(), 
                                Background = colorWebAll, 
                                ItemType = DataShowItemUni01.EnItemType.All, 
                                Tag = uItem
                            });
                        }
                    }
                }
                // Pokud se popis dat / souboru nepovedl stáhnout
                else
                {
                    showItems.Add(new DataShowItemUni01()
                    {
                        Name = "!!! Adresa tohoto vydavatele není platná !!!",
                        ItemType = DataShowItemUni01.EnItemType.Info
                    });
                }
            }

            CtrlInCPSelectItem picker = new CtrlInCPSelectItem(new DataInOutUni01(){
                Text = "Data / soubory pro stažení z WWW" + (header == null ? "" : " - " + header),
                ItemsToSelect = showItems,
                OnSelect = async (DataInOutUni01 data) =>
                {
                    // Cleared first so a repeated tap during the awaited downloads and alerts
                    // cannot start a second run.
                    data.OnSelect = null;

                    // ItemSelected is assumed non-null here; the later null check only guards the
                    // single-item branch.
                    if (((DataShowItemUni01)data.ItemSelected!).ItemType == DataShowItemUni01.EnItemType.Cancel)
                    {
                        delDone?.Invoke(EnDoneSelect.Cancel); 
                        return;
                    }

                    if (((DataShowItemUni01)data.ItemSelected).ItemType == DataShowItemUni01.EnItemType.All)
                    {
                        DataShowItemUni01 dataShowItem = (DataShowItemUni01)data.ItemSelected;
                        string[] names = ((string)dataShowItem.Value!).Split("|");
                        int done = 0;
                        foreach (string name in names)
                        {
                            // Each name from the "All" entry is downloaded from the publisher
                            // stored in its Tag; one failure shows an alert but does not stop the
                            // rest.
                            if (!DataFromWeb.DownLoadFileFromWWW(Path.Combine(((SetupUrlItem)dataShowItem.Tag!).Url, sourceUrl), name, targetLocalDir, name))
                            {
                                await Application.Current.MainPage.DisplayAlert("Stažení dat / souborů", "Nepovedlo se stáhnout data / soubor '" + name + "'!", "OK");
                            }
                            else
                            {
                                done++;
                            }
                        }
                        await Application.Current.MainPage.DisplayAlert("Stažení data / souborů", "Počet skutečně stažených dat / souborů: " + done, "OK");
                        // OK is reported if at least one file arrived, e.g. 3 of 5 downloaded
                        // still gives OK.
                        delDone?.Invoke(done > 0 ? EnDoneSelect.OK : EnDoneSelect.Failed);
                    }
                    else if (data.ItemSelected != null)
                    {
                        DataShowItemUni01 dataShowItem = (DataShowItemUni01)data.ItemSelected;
                        bool done = DataFromWeb.DownLoadFileFromWWW(Path.Combine(((SetupUrlItem)dataShowItem.Tag!).Url, sourceUrl), (string)dataShowItem.Value!, targetLocalDir, (string)dataShowItem.Value!);
                        await Application.Current.MainPage.DisplayAlert("Stažení dat / souboru", "Data / soubor '" + (string)dataShowItem.Value! + "' se " + (done ? "" : "ne") +  "povedlo stáhnout!", "OK");
                        delDone?.Invoke(done ? EnDoneSelect.OK : EnDoneSelect.Failed);
                    }
                }
            });

            await Application.Current.MainPage.Navigation.PushModalAsync(picker);
            // OK means the picker was shown, not that anything was downloaded; the outcome arrives
            // later through delDone.
            return EnDoneShow.OK;
        }
        catch (Exception ex)
        {
            await Application.Current.MainPage.DisplayAlert("!!! Exception !!!", "Chyba při stahování dat / souborů!\n" + ex.ToString(), "OK");
            return EnDoneShow.Failed;
        }
    }


    /// <summary>
    /// Odstranění lokálních dat / souborů
    /// </summary>
    /// <param name="header">Hlavička, která se zobrazí v titulku stránky</param>
    /// <param name="localDir">Cílový lokální adresář, ze kterého se mají odstranit data / soubory</param>
    /// <param name="lang">Jazyk odstraňovaných dat / souborů</param>
    /// <returns></returns>
    public static async Task<EnDoneShow> RemoveFromLocal(string? header, string localDir, string? lang)
    {
        // GetAllDirsAndFiles returns null for an empty or unreadable folder, and
        // CreateItemsToSelection then returns null too, which leads to the no-items alert.
        var itemsInfo = CreateItemsToSelection(GetAllDirsAndFiles(localDir)!, lang);
        if (itemsInfo == null)
        {
            await Application.Current.MainPage.DisplayAlert("!!! Odstranění (všech) dat / souborů !!!", "Nejsou žádná data / soubory na odstranění!", "Ano");
            return EnDoneShow.NoItems;
        }
        itemsInfo.All(item => { item.Background = colorLocal; return true; });
        itemsInfo.Add(new DataShowItemUni01() { Name = "[Odstranit všechna data / soubory]", Background = colorDelAll, ItemType = DataShowItemUni01.EnItemType.All });
        
        CtrlInCPSelectItem picker = new CtrlInCPSelectItem(new DataInOutUni01(){
            Text = "Odstranění dat / souborů" + (header == null ? "" : " - " + header),
            ItemsToSelect = itemsInfo,
            OnSelect = async (DataInOutUni01 data) =>
            {
                data.OnSelect = null;

                // zrušit
                if (((DataShowItemUni01)data.ItemSelected!).ItemType == DataShowItemUni01.EnItemType.Cancel)
                {
                    return;
                }

                // odstranit všechna data / soubory
                if (((DataShowItemUni01)data.ItemSelected).ItemType == DataShowItemUni01.EnItemType.All)
                {
                    if (await Application.Current.MainPage.DisplayAlert("!!! Odstranění všech dat / souborů !!!", "Skutečně odstranit všechny data / soubory?", "Ano", "Ne") == true)
                    {
                        // The whole folder is deleted recursively and recreated empty, so later
                        // code can still rely on it existing.
                        Directory.Delete(localDir, true);
                        Directory.CreateDirectory(localDir);
                    }
                }
                // odstranit jedno data / soubor
                else  if (data.ItemSelected != null)
                {
                    if (await Application.Current.MainPage.DisplayAlert("!!! Odstranění dat / souborů !!!", "Skutečně odstranit data / soubor '" + ((DataShowItemUni01)data.ItemSelected).Name + "'", "Ano", "Ne") == true)
                    {
                        string toDelete = Path.Combine(localDir, (string)((DataShowItemUni01)data.ItemSelected).Value!);
                        // Names not ending in ".zip" may be directories; any file is deleted as a
                        // file, whatever its extension.
                        if (!toDelete.EndsWith(".zip") && Directory.Exists(toDelete))
                        {
                            Directory.Delete(toDelete, true);
                        }
                        if (File.Exists(toDelete))
                        {
                            File.Delete(toDelete);
                        }
                    }
                }
            }
        });

        await Application.Current.MainPage.Navigation.PushModalAsync(picker);
        return EnDoneShow.OK;
    }

    public static async Task<EnDoneShow> ZipOutInFromLocal(string? header, string localDir, bool zipIn, string? lang)
    {
        // Packing (zipIn) offers directories only; unpacking offers files only.
        var itemsInfo = CreateItemsToSelection(GetAllDirsAndFiles(localDir, zipIn ? EnTargetType.Dirs : EnTargetType.Files)!, lang);
        if (itemsInfo == null)
        {
            await Application.Current.MainPage.DisplayAlert("!!! " + (!zipIn ? "Zip-Out souborů" : "Zip-In adresářů") + " !!!", "Nejsou žádné " + (!zipIn ? "soubory pro Zip-Out" : "adresáře pro Zip-In"), "Ano");
            return EnDoneShow.NoItems;
        }
        itemsInfo.All(item => { item.Background = colorLocal; return true; });
        
        CtrlInCPSelectItem picker = new CtrlInCPSelectItem(new DataInOutUni01(){
            Text = (!zipIn ? "Zip-Out souborů (rozbalení)" : "Zip-In adresářů (zabalení)") + (header == null ? "" : " - " + header),
            ItemsToSelect = itemsInfo,
            OnSelect = async (DataInOutUni01 data) =>
            {
                data.OnSelect = null;

                if (((DataShowItemUni01)data.ItemSelected!).ItemType == DataShowItemUni01.EnItemType.Cancel)
                {
                    return;
                }

                if (!zipIn)
                {
                    string zipFile = Path.Combine(localDir, (string)((DataShowItemUni01)data.ItemSelected).Value!);
                    // Archives are unpacked into the data folder itself; files that already exist
                    // there are overwritten by the archive's.
                    ZipFile.ExtractToDirectory(zipFile, Path.Combine(localDir), true);
                }
                else
                {
                    // The archive is written next to the folder as "<name>.zip";
                    // includeBaseDirectory is true, so unpacking it later recreates the folder by
                    // name.
                    ZipFile.CreateFromDirectory(Path.Combine(localDir, (string)((DataShowItemUni01)data.ItemSelected).Value!),
                        Path.Combine(localDir, (string)((DataShowItemUni01)data.ItemSelected).Value! + ".zip"), CompressionLevel.Optimal, true);
                }
            }
        });

        await Application.Current.MainPage.Navigation.PushModalAsync(picker);
        return EnDoneShow.OK;
    }


    /// <summary>
    /// Ze seznamu zobrazí vstupní / výchozí data / soubory
    /// </summary>
    /// <param name="header">Hlavička, která se zobrazí v titulku stránky</param>
    /// <param name="defaultFiles">Vstupní / výchozí data / soubory</param>
    /// <param name="localDir">Cílový lokální adresář, který do kterého se mají výchozí data / soubory nakopírovat</param>
    /// <param name="lang">Jazyk data / souboru</param>
    /// <returns></returns>
    public static async Task<EnDoneShow> DefaultFromLocal(string? header, DefaultItem[]? defaultFiles, string localDir, string? lang, DelDone? delDone = null)
    {
        if (defaultFiles == null)
            return EnDoneShow.NoItems;

        var items = new List<DataShowItemUni01>();

        foreach (DefaultItem fi in defaultFiles)
        {
            var item = CreateItemToSelection(fi.Name, lang);
            if (item != null)
            {
                // "Used" means a file of the same name already exists in the local folder; it is
                // stored in Tag so the "All" handler can skip those files without checking again.
                bool used = File.Exists(Path.Combine(localDir, fi.Name));
                fi.Tag = used;
                // The package subfolder travels in the item's Tag because the single-item branch
                // copies using only the selected item.
                item.Tag = fi.Dir;
                item.Background = used ? colorLocal : colorDefFile;
                item.ItemType = DataShowItemUni01.EnItemType.Item;
                if (used)
                {
                    item.Description += " (již použito)";
                }
                items.Add(item);
            }
        }

        // The "All" entries carry a bool in Value: false copies only unused files, true copies
        // every file again.
        items.Add(new DataShowItemUni01() { Name = "[Použít pouze ještě nepoužitá výchozí data]", Background = colorDefAll, Value = false, ItemType = DataShowItemUni01.EnItemType.All });
        items.Add(new DataShowItemUni01() { Name = "[Použít všechna (i jíž použitá) výchozí data]", Background = colorDefAll, Value = true, ItemType = DataShowItemUni01.EnItemType.All });

        CtrlInCPSelectItem picker = new CtrlInCPSelectItem(new DataInOutUni01(){
            Text = "Vychozí data / soubory (obsažená v aplikaci)" + (header == null ? "" : " - " + header),
            ItemsToSelect = items,
            OnSelect = async (DataInOutUni01 data) =>
            {
                data.OnSelect = null;
                if (((DataShowItemUni01)data.ItemSelected!).ItemType == DataShowItemUni01.EnItemType.Cancel)
                {
                    delDone?.Invoke(EnDoneSelect.Cancel);
                    return;
                }

                if (((DataShowItemUni01)data.ItemSelected).ItemType == DataShowItemUni01.EnItemType.All)
                {
                    int count = 0;

                    foreach (DefaultItem fi in defaultFiles)
                    {
                        // Only files whose copy succeeded are counted.
                        if ((bool)((DataShowItemUni01)data.ItemSelected).Value! || !((bool)fi.Tag!))
                        {
                            if (await FileInternalToExternal(fi.Dir, fi.Name, localDir, fi.Name))
                                ++count;
                        }
                    }
                    await Application.Current.MainPage.DisplayAlert("Výchozí data", "Použitých dat / souborů: " + count, "OK");
                }
                else if (data.ItemSelected != null)
                {
                    string fileName = (string)((DataShowItemUni01)data.ItemSelected).Value!;
                    bool done = await FileInternalToExternal((string)((DataShowItemUni01)data.ItemSelected).Tag!, fileName, localDir, fileName);
                    await Application.Current.MainPage.DisplayAlert("Výchozí data", (done ? "Použitá" : "Nepovedlo se použít") + " data / soubor\n'" + ((DataShowItemUni01)data.ItemSelected).Name, "OK");
                    delDone?.Invoke(done ? EnDoneSelect.OK : EnDoneSelect.Failed, fileName);
                }
            }
        });

        await Application.Current.MainPage.Navigation.PushModalAsync(picker);
        return EnDoneShow.OK;
    }

    /// <summary>
    /// Directories come first, then files, each group sorted on its own; an empty or unreadable
    /// folder gives null, never an empty array.
    /// </summary>
    public static string[]? GetAllDirsAndFiles(string localDir, EnTargetType targetType = EnTargetType.All)
    {
        List<string>? list = new List<string>();
        try
        {
            if (targetType.HasFlag(EnTargetType.Dirs))
            {
                var dirs = Directory.GetDirectories(localDir).Select(item => Path.GetFileName(item)).ToArray();
                Array.Sort(dirs);
                list.AddRange(dirs);
            }
            if (targetType.HasFlag(EnTargetType.Files))
            {
                var files = Directory.GetFiles(localDir).Select(item => Path.GetFileName(item)).ToArray();
                Array.Sort(files);
                list.AddRange(files);
            }
        }
        catch
        {
            list = null;
        }

        return list == null || list.Count == 0 ? null : list.ToArray();
    }

    /// <summary>
    /// Vytvoření seznamu pro výběr dat / souborů
    /// </summary>
    /// <param name="names">Všechny názvy pro data / soubory (adresářů a soubory v adresáři)</param>
    /// <param name="lang">Jazyk</param>
    /// <returns></returns>
    public static List<DataShowItemUni01>? CreateItemsToSelection(string[] names, string? lang = null)
    {
        // Null and empty input both give null, but input whose names are all rejected gives an
        // empty list.
        if (names == null || names.Length == 0)
            return null;

        List<DataShowItemUni01> items = new List<DataShowItemUni01>();
        foreach (string name in names)
        {
            var item = CreateItemToSelection(name, lang);
            if (item != null)
            {
                items.Add(item);
            }
        }

        return items;
    }

    public static DataShowItemUni01? CreateItemToSelection(string name, string? lang = null)
    {
        // A null nice text excludes the name from every list built here.
        var text = UtilsFiles01.FileNameToNiceText(name, lang);
        if (text == null)
            return null;

        string description;
        // Any extension other than zip, xml or txt, including none, is described as a directory.
        string extName = Path.GetExtension(name).ToLower().Trim(new char[]{' ', '.'});
        switch (extName)
        {
            case "zip": description = "[Soubor ZIP - balik]"; break;
            case "xml": description = "[Soubor XML - konfigurace]"; break;
            case "txt": description = "[Soubor TXT - textovy popis]"; break;
            default: description = "[Adresář]"; break;
        }

        return new DataShowItemUni01()
        {
            Name = text,
            Description = description,
            Value = name
        };
    }

    private static bool IsInsideDir(string baseDir, string name)
    {
        try
        {
            // An empty base directory is treated as the current directory so GetFullPath does not
            // throw on it.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // Forcing exactly one trailing separator makes the prefix check compare whole
            // directory names; without it a base of "/x/data" would accept "/x/database/file".
            root = Path.TrimEndingDirectorySeparator(root) + Path.DirectorySeparatorChar;
            // Combining a rooted or ".."-laden name can resolve outside root; the ordinal prefix
            // test against root plus a trailing separator rejects that, and also rejects sibling
            // folders whose names merely start with the same text (e.g. "data" vs "data2").
            string full = Path.GetFullPath(Path.Combine(root, name));
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static async Task<bool> FileInternalToExternal(string intDir, string intName, string extDir, string extName)
    {
        // Creates the target folder first so File.Create does not fail when the data folder has
        // not been made yet.
        Directory.CreateDirectory(extDir);
        try
        {
            using var inputStream = await FileSystem.Current.OpenAppPackageFileAsync(Path.Combine(intDir, intName));
            using var outputStream = File.Create(Path.Combine(extDir, extName));
            await inputStream.CopyToAsync(outputStream);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }
}
