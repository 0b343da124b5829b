/*
 * Tests media items in packs built by Device. Sound and video stored inside a pack are written out
 * to DataDir/temp before they play, and a local path that does not exist fails. The "!!!" overlay,
 * which offers to stop playback, is expected to close when playback stops or fails.
 */
namespace MujDruhyHlas.Tests;

public class MediaTests
{
    static string Device()
    {
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        // Zvuk plays media/zvuk.wav from inside the pack, while Film points to an absolute path,
        // /nikde/film.mp4, that does not exist.
        AppRun.Pack(dir, "sents", "Media", ("Main.txt", "#THEME Média;Média\n#FILE S.txt\n"),
            ("S.txt", "#GROUP Zvuky;Zv\nZvuk;;AudioData[Path media/zvuk.wav]\nFilm;;VideoLocal[Path /nikde/film.mp4]\n"), ("media/zvuk.wav", "RIFF0000WAVE"));
        // A picture pack whose single NONE cell plays a video stored in the pack.
        AppRun.Pack(dir, "picts", "MediaP", ("Main.txt", "#THEME Obr;Obr\n#FILE G.txt\n"),
            ("G.txt", "#GROUP G;G\n#TYPE SINGLE\nNONE;;VideoData[Path video/film.mp4]\n"), ("video/film.mp4", "0000ftyp"));
        return dir;
    }

    [Fact]
    public void AudioFromPack_ExtractedAndPlayed_TapStopsIt()
    {
        using var app = new AppRun(Device());
        app.Do("tap Intro");
        app.Do("tap Věty");
        var screen = app.Do("tap Zvuk");
        // The extracted file is named MediaTemp and keeps the source's extension, so the bytes can
        // be compared with the packed text.
        var temp = Path.Combine(app.DataDir, "temp", "MediaTemp.wav");
        Assert.Contains("MEDIA-OPENED: File: " + temp, screen);
        Assert.Equal("RIFF0000WAVE", File.ReadAllText(temp));
        Assert.Contains("!!! Zastavit prehravani 00m00s / 00m00s !!!", screen);
        screen = app.Do("tap Zastavit prehravani");
        Assert.Contains("MEDIA-STOP", screen);
        // Stopping prints MEDIA-STOP and closes the overlay.
        Assert.DoesNotContain("!!!", screen);
    }

    [Fact]
    public void MissingLocalVideo_FailsAndCloses()
    {
        using var app = new AppRun(Device());
        app.Do("tap Intro");
        app.Do("tap Věty");
        var screen = app.Do("tap Film");
        Assert.Contains("MEDIA-FAILED: File: /nikde/film.mp4", screen);
        // A failed open leaves no overlay.
        Assert.DoesNotContain("!!!", screen);
    }

    [Fact]
    public void VideoFromPicturePack_Opens()
    {
        using var app = new AppRun(Device());
        app.Do("tap Intro");
        app.Do("tap Obrázky");
        Assert.Contains("MEDIA-OPENED: File: " + Path.Combine(app.DataDir, "temp", "MediaTemp.mp4"), app.Do("tap image:1"));
    }
}
