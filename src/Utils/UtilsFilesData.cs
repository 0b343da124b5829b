/*
 * Reads content from an opened target that is either a folder or a .zip archive, through one set
 * of read methods. TargetOpen stores the target in static fields shared by every method, so all
 * Target read calls use the most recent open. TargetClose releases the archive and can delete the
 * temp folder. Inside an archive, entries are looked up under a folder named like the archive
 * without ".zip". Media from an archive is extracted to a file in the temp folder, because the
 * media source is built from a file path.
 */
using System.IO.Compression;
using XUtils.Xml;

namespace Utils;

/// <summary>
/// Podporuje práci v rámci souboru MPP a nebo jako samostatný soubor
/// </summary>
internal class UtilsFilesData
{
    /// <summary>
    /// After TargetOpen, openDir is set for a folder target and openZip for an archive, never both.
    /// </summary>
    static string? openDir;
    static ZipArchive? openZip;

    /// <summary>
    /// zipFileName is the archive name minus ".zip" and forms the entry path prefix. dirTempUnZip
    /// is where media gets extracted.
    /// </summary>
    static string? zipFileName;
    static string? dirTempUnZip;

    /// <summary>
    /// Resets the shared state and chooses the mode by a case-sensitive ".zip" suffix. It returns
    /// false only when the archive cannot be opened.
    /// </summary>
    public static bool TargetOpen(string targetDir, string targetName, string? dirTemp = null)
    {
        dirTempUnZip = dirTemp;

        openDir = null;
        openZip = null;
        zipFileName = null;

        if (!targetName.EndsWith(".zip"))
        {
            // The folder's existence is not checked, so a folder target always yields true here.
            openDir = Path.Combine(targetDir, targetName);
        }
        else
        {
            try
            {
                // "Show.zip" sets zipFileName to "Show", so later lookups use entries named
                // "Show/<name>". A failed open is caught and leaves both modes null.
                openZip = ZipFile.Open(Path.Combine(targetDir, targetName), ZipArchiveMode.Read);
                zipFileName = targetName.Substring(0, targetName.Length - 4);
            }
            catch { openZip = null; }
        }

        return (openDir != null || openZip != null);
    }

    /// <summary>
    /// Folder files are deserialized directly. Archive entries must match "zipFileName/targetName"
    /// exactly, and backslashes are not converted here. The result is null when nothing is open or
    /// no entry matches.
    /// </summary>
    public static T? TargetReadXmlToClass<T>(string targetName) where T : class, new()
    {
        if (openDir != null)
        {
            return XmlSerialization03.XmlFileToClass<T>(Path.Combine(openDir, targetName));
        }
        else if (openZip != null)
        {
            ZipArchiveEntry? xmlEntry = openZip.Entries.FirstOrDefault(item => item.FullName == zipFileName + "/" + targetName);
            if (xmlEntry != null)
            {
                using (Stream sr = xmlEntry.Open())
                {
                    return XmlSerialization03.XmlStreamToClass<T>(sr);
                }
            }
        }

        return default;
    }

    public static string[]? TargetReadTxtLines(string targetName)
    {
        if (openDir != null)
        {
            // Both branches decode as UTF-8, and the archive branch collects the lines one
            // ReadLine at a time.
            return File.ReadLines(Path.Combine(openDir!, targetName), System.Text.Encoding.UTF8).ToArray();
        }

        if (openZip != null)
        {
            ZipArchiveEntry? entry = openZip.Entries.FirstOrDefault(item => item.FullName == zipFileName + "/" + targetName);
            if (entry != null)
            {
                using (Stream sr = entry.Open())
                using (StreamReader streamReader = new StreamReader(sr, System.Text.Encoding.UTF8))
                {
                    List<string> lines = new();
                    string? line;

                    while ((line = streamReader.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }

                    return lines.ToArray();
                }
            }
        }

        return null;
    }

    public static string? TargetReadTxtString(string targetName)
    {
        if (openDir != null)
        {
            // Returns the whole file, or for an archive the whole entry decoded as UTF-8. The
            // result is null without a target or entry.
            return File.ReadAllText(Path.Combine(openDir!, targetName));
        }

        if (openZip != null)
        {
            ZipArchiveEntry? entry = openZip.Entries.FirstOrDefault(item => item.FullName == zipFileName + "/" + targetName);
            if (entry != null)
            {
                using (Stream sr = entry.Open())
                using (StreamReader streamReader = new StreamReader(sr, System.Text.Encoding.UTF8))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        return null;
    }

    public static Microsoft.Maui.Controls.Image? TargetReadImage(string name)
    {
        if (openDir != null)
        {
            // Folder images get no layout options; archive images below get FillAndExpand.
            return new Microsoft.Maui.Controls.Image() { Source = Microsoft.Maui.Controls.ImageSource.FromFile(Path.Combine(openDir, name)) };
        }
        else if (openZip != null)
        {
            // Archive entry names use '/', so Windows-style separators in name are converted
            // before the lookup.
            name = name.Replace('\\', '/');

            ZipArchiveEntry? entry = openZip.Entries.FirstOrDefault(item => item.FullName == zipFileName + "/" + name);

            if (entry == null) return null;

            // The entry is copied into memory while the archive is readable. The factory calls
            // ToArray later, after the using has closed memoryStream; MemoryStream.ToArray still
            // works on a closed stream, and every load gets a fresh stream.
            using (MemoryStream memoryStream = new())
            {
                using (Stream stream = entry.Open()) stream.CopyTo(memoryStream);

                return new Microsoft.Maui.Controls.Image()
                {
                    Source = Microsoft.Maui.Controls.ImageSource.FromStream(() => new MemoryStream(memoryStream.ToArray())),
                    HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
                    VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand
                };
            }
        }

        return null;
    }

    public static Microsoft.Maui.Controls.ImageSource? TargetReadImageSource(string name)
    {
        if (openDir != null)
        {
            return Microsoft.Maui.Controls.ImageSource.FromFile(Path.Combine(openDir, name));
        }
        else if (openZip != null)
        {
            name = name.Replace('\\', '/');

            ZipArchiveEntry? entry = openZip.Entries.FirstOrDefault(item => item.FullName == zipFileName + "/" + name);

            if (entry == null) return null;

            using (MemoryStream memoryStream = new())
            {
                using (Stream stream = entry.Open()) stream.CopyTo(memoryStream);
                // This uses the same in-memory copy as TargetReadImage, so the source stays usable
                // after the archive closes.
                return Microsoft.Maui.Controls.ImageSource.FromStream(() => new MemoryStream(memoryStream.ToArray()));
            }
        }

        return null;
    }

    public static Stream? TargetReadImageStream(string name)
    {
        if (openDir != null)
        {
            // The caller owns and must dispose the returned stream in both modes.
            return File.OpenRead(Path.Combine(openDir, name));
        }
        else if (openZip != null)
        {
            name = name.Replace('\\', '/');

            ZipArchiveEntry? entry = openZip.Entries.FirstOrDefault(item => item.FullName == zipFileName + "/" + name);

            if (entry == null) return null;

            using (MemoryStream copyStream = new())
            {
                using (Stream stream = entry.Open()) stream.CopyTo(copyStream);
                // ToArray copies just the data written, not the whole internal buffer.
                return new MemoryStream(copyStream.ToArray());
            }
        }

        return null;
    }

    /// <summary>
    /// Only the archive is released here; openDir and zipFileName are left as they are.
    /// </summary>
    public static void TargetClose(bool clearTemp = true)
    {
        if (openZip != null)
        {
            openZip.Dispose();
            openZip = null;
        }

        if (dirTempUnZip != null)
        {
            // Passing false keeps extracted media. Otherwise the temp folder is deleted
            // recursively with all its files.
            if (clearTemp && Directory.Exists(dirTempUnZip))
            {
                Directory.Delete(dirTempUnZip, true);
            }
        }
    }

    public static CommunityToolkit.Maui.Views.MediaSource? TargetReadMediaSource(string name)
    {
        if (openDir != null)
        {
            return CommunityToolkit.Maui.Views.MediaSource.FromFile(Path.Combine(openDir, name));
        }
        
        if (openZip != null)
        {
            name = name.Replace('\\', '/');

            ZipArchiveEntry? entry = openZip.Entries.FirstOrDefault(item => item.FullName == zipFileName + "/" + name);

            if (entry == null) return null;
            // Extraction needs the temp folder passed to TargetOpen, so without one nothing is
            // returned; the folder is created if it does not exist.
            if (dirTempUnZip == null || Directory.CreateDirectory(dirTempUnZip) == null) return null;

            // Every extraction reuses the name MediaTemp plus the entry's extension, so "clip.mp4"
            // becomes MediaTemp.mp4 and replaces the previous file.
            string fileTemp = Path.Combine(dirTempUnZip, "MediaTemp" + Path.GetExtension(name));
            // ExtractToFile without overwrite throws if the file exists, so the old copy is
            // deleted first.
            if (File.Exists(fileTemp)) File.Delete(fileTemp);
            entry.ExtractToFile(fileTemp);
            if (!File.Exists(fileTemp)) return null;

            return CommunityToolkit.Maui.Views.MediaSource.FromFile(fileTemp);
        }

        return null;
    }
}
