/*
 * Acts only when the extra text is "HomeAssistant", sending the parameters through
 * HomeAssistantUtils.SendMsg.
 */
namespace Utils;

internal class UtilsExtraPrms
{
    public static async Task ExtraPrms(string extraText, string extraPrms)
    {
        if (string.IsNullOrWhiteSpace(extraText)) return;

        if (extraText == "HomeAssistant")
        {
            await HomeAssistantUtils.SendMsg(extraPrms);
        }
    }
}
