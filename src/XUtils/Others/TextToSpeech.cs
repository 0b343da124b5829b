using System.Globalization;

namespace XUtils.Others;

/// <summary>
/// Speaks through the platform's text to speech in the language set by Init. Stop cancels the
/// speech in progress.
/// </summary>
public class TextToSpeech
{
    public enum EnLangType { CZ }

    static Microsoft.Maui.Media.Locale? locale;
    static CancellationTokenSource? cts;

    /// <summary>
    /// True when the platform has a voice for the language.
    /// </summary>
    public static async Task<bool> Init(EnLangType lang)
    {
        var code = lang switch { _ => "cs" };
        var locales = await Microsoft.Maui.Media.TextToSpeech.Default.GetLocalesAsync();
        locale = locales.FirstOrDefault(l => string.Equals(l.Language, code, StringComparison.OrdinalIgnoreCase)
                                          || l.Language.StartsWith(code + "-", StringComparison.OrdinalIgnoreCase));
        return locale != null;
    }

    public static async Task Speech(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return;
        Stop();
        var tokenSource = cts = new CancellationTokenSource();
        try
        {
            await Microsoft.Maui.Media.TextToSpeech.Default.SpeakAsync(text, new Microsoft.Maui.Media.SpeechOptions { Locale = locale }, tokenSource.Token);
        }
        catch (OperationCanceledException) { }
    }

    public static void Stop()
    {
        cts?.Cancel();
    }
}
