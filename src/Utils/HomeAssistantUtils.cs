/*
 * Loads connection settings for an HTTP server from an XML file in a configuration folder, and
 * posts automation requests to that server. Init must run first: it fills the static setup that
 * SendMsg reads, and SendMsg returns false while setup is null or Enable is false. When no
 * matching file exists, Init writes a default settings file and reports false. SendMsg takes its
 * target path and entity name from a bracketed parameter string.
 */
using System.Text.RegularExpressions;
using XUtils.Xml;

namespace Utils;

internal class HomeAssistantUtils
{
    public static bool Enable { get; set; } = true;

    public const string cfgDirName = "homeassistant";
    public const string cfgFileName = "HomeAssistCfg";

    public static HomeAssistantSetup? setup = null;

    /// <summary>
    /// Only the first file that Directory.GetFiles returns for HomeAssistCfg*.xml is loaded. Any
    /// exception, such as a missing folder, makes Init return false.
    /// </summary>
    public static bool Init(string fileCfgPath)
    {
        if (!Enable) return false;

        try
        {
            string[] files = Directory.GetFiles(fileCfgPath, cfgFileName + "*.xml");

            if (files == null || files.Length <= 0)
            {
                // The defaults are an empty Address and AccessToken and Port 8123. They are saved
                // as HomeAssistCfg.xml, and setup keeps them after the false return.
                setup = new()
                {
                };
                XmlSerialization03.ClassToXmlFile(Path.Combine(fileCfgPath, cfgFileName + ".xml"), setup);
                return false;
            }

            setup = XmlSerialization03.XmlFileToClass<HomeAssistantSetup>(files[0]);

            return setup != null;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Deletes every file matching the same pattern as Init, waiting 100 ms after each one. It
    /// leaves setup unchanged and lets I/O exceptions propagate.
    /// </summary>
    public static async Task<bool> ClearAll(string fileCfgPath)
    {
        string[] files = Directory.GetFiles(fileCfgPath, cfgFileName + "*.xml");

        foreach (string file in files)
        {
            File.Delete(file);
            await Task.Delay(100);
        }

        return true;
    }

    public static async Task<bool> SendMsg(string prms)
    {
        if (!Enable) return false;
        if (setup == null) return false;

        string? service = null;
        string? value = null;

        // For "[Srv=a/b][Val=lamp]", service becomes "a/b" and value becomes "lamp". A later
        // duplicate key overwrites an earlier one, and other keys are ignored.
        foreach (Match m in UtilsFiles01.regexPairItemEqualItem.Matches(prms))
        {
            switch (m.Groups["key"].Value)
            {
                case "Srv":
                    service = m.Groups["value"].Value;
                    break;
                case "Val":
                    value = m.Groups["value"].Value;
                    break;
            }
        }

        try
        {
            var url = "http://" + setup.Address + ":" + setup.Port + "/api/" + service;

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + setup.AccessToken);

            // The body is JSON of the form {"entity_id":"automation.<Val>"}.
            var content = new StringContent(System.Text.Json.JsonSerializer.Serialize(new { entity_id = "automation." + value }), System.Text.Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync(url, content);

            // The response body is read and discarded, so true means only that no exception
            // occurred, whatever the HTTP status.
            await response.Content.ReadAsStringAsync();

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}

/// <summary>
/// Settings serialized to and from the XML file. Port is a string because it is concatenated
/// straight into the URL.
/// </summary>
public class HomeAssistantSetup
{
    public string Address { get; set; } = String.Empty;

    public string Port { get; set; } = "8123";

    public string AccessToken { get; set; } = String.Empty;


}
