/*
 * Holds the application-wide constants and enums. These cover the version text, remote locations,
 * the names of data subdirectories, the info blocks shown to the user, the bundled default data
 * archives, and the input, mode and device-command enums. Everything here is static or const, so
 * other code reads it directly without creating an instance. For example, the sentences mode joins
 * the data root with subDirTasks and subDirSents to find its archives, and it checks
 * EnExtControlType flags to decide whether to add a back item.
 */
using XUtils.Others;
using static Utils.DataItem;

namespace AppThis.Global;

public class GlobalConsts
{
    /// <summary>
    /// Built at compile time from two literals, so it is a true const. The app info block repeats
    /// it as its Version item.
    /// </summary>
    public const string APP_VER = "V" + "01.15.000";

    public const string WWWProjects = "http://projects.example/apps/hlavni.html";
    public const string AdrWwwAppDownloadBase = "http://projects.example/appsdatato";

    public const string dirAppName = "mujdruhyhlas";

    /// <summary>
    /// Folder names that callers combine under the app data root with Path.Combine. The sentences
    /// mode reads from tasks/sents and uses temp as its working folder. kbds and abvs sit one level
    /// deeper, under write.
    /// </summary>
    public const string subDirTasks = "tasks";
    public const string subDirTemp = "temp";
    public const string subDirSents = "sents";
    public const string subDirPicts = "picts";
    public const string subDirWords = "words";
    public const string subDirWrite = "write";
    public const string subDirWriteKbds = "kbds";
    public const string subDirWriteAbvs = "abvs";
    public const string subDirGests = "gests";

    public const string appIndex = "B";

    public static void Init() { }

    /// <summary>
    /// The initializer runs when the type is first touched. The Version row reuses APP_VER, so the
    /// two cannot drift apart. Only the Projects row sets ValueType to Link; every other row keeps
    /// its default value type and is centred.
    /// </summary>
    public static InfoBlockUniData infoBlockApp = new InfoBlockUniData()
    {
        Header = "Informace o aplikaci",
        Items = new List<InfoBlockUniItem>()
        {
            new InfoBlockUniItem { Name = "Název (plný)", Value = "Můj-Druhý-Hlas", ShowType = InfoBlockUniItem.EnShowType.Center  },
            new InfoBlockUniItem { Name = "Název (krátký)", Value = "MujDruhyHlas", ShowType = InfoBlockUniItem.EnShowType.Center  },
            new InfoBlockUniItem { Name = "Popis", Value = "Alternativní komunikace", ShowType = InfoBlockUniItem.EnShowType.Center },
            new InfoBlockUniItem { Name = "Cílový systém", Value = "Google / Android", ShowType = InfoBlockUniItem.EnShowType.Center },
            new InfoBlockUniItem { Name = "Verze", Value = APP_VER, ShowType = InfoBlockUniItem.EnShowType.Center },

            new InfoBlockUniItem { Name = "Projekty", Value = WWWProjects, ValueType = InfoBlockUniItem.EnValueType.Link, ShowType = InfoBlockUniItem.EnShowType.Center },
        }
    };
    /// <summary>
    /// Has the same shape as infoBlockApp, with plain centred text rows and no link rows.
    /// </summary>
    public static InfoBlockUniData infoBlockAuthors = new InfoBlockUniData()
    {
        Header = "Informace o autorech",
        Items = new List<InfoBlockUniItem>()
        {
            new InfoBlockUniItem { Name = "Název (jméno)", Value = "Karel Ukázka (Ing., Ph.D.)", ShowType = InfoBlockUniItem.EnShowType.Center},
            new InfoBlockUniItem { Name = "Popis (činnost)", Value = "Tvorba SW/HW", ShowType = InfoBlockUniItem.EnShowType.Center},
            new InfoBlockUniItem { Name = "Firma (značka)", Value = "ExampleSoft", ShowType = InfoBlockUniItem.EnShowType.Center},
            new InfoBlockUniItem { Name = "Kontakt", Value = "info@maker.example / podpora@maker.example / autor@maker.example", ShowType = InfoBlockUniItem.EnShowType.Center},
        }
    };

    /// <summary>
    /// Each default array holds exactly one bundled archive. Its Dir is a relative path under
    /// FilesExt that mirrors the matching subDir constants, for example FilesExt/write/kbds for
    /// subDirWrite plus subDirWriteKbds. The bracketed tags in each file name follow one common
    /// pattern.
    /// </summary>
    public static Utils.DefaultItem[] defFilesSents = {
        new Utils.DefaultItem { Dir = "FilesExt/sents", Name = "Vety Demo A [Pub=ExampleSoft][Ver=V01.00.000][Lng=CZ].zip" } };

    public static Utils.DefaultItem[] defFilesPicts = {
        new Utils.DefaultItem { Dir = "FilesExt/picts", Name = "Obrazky Demo A (Sgl) [Pub=ExampleSoft][Ver=V01.00.000][Lng=CZ].zip" } };

    public static Utils.DefaultItem[] defFilesWords = {
        new Utils.DefaultItem { Dir = "FilesExt/words", Name = "Slova Demo A [Pub=ExampleSoft][Ver=V01.00.000][Lng=CZ].zip" } };

    public static Utils.DefaultItem[] defFilesWrtKbds = {
        new Utils.DefaultItem { Dir = "FilesExt/write/kbds", Name = "Vychozi Typ C [Pub=ExampleSoft][Ver=V01.00.001][Lng=CZ].zip" } };

    public static Utils.DefaultItem[] defFilesWrtAbvs = {
        new Utils.DefaultItem { Dir = "FilesExt/write/abvs", Name = "Vychozi A [Pub=ExampleSoft][Ver=V01.00.000][Lng=CZ].zip" } };

    public static Utils.DefaultItem[] defFilesGests = {
        new Utils.DefaultItem { Dir = "FilesExt/gests", Name = "Metro Typ A [Pub=ExampleSoft][Ver=V01.00.000][Lng=CZ].zip" } };

    /// <summary>
    /// Uses explicit values, so a stored number keeps pointing to the same font even if the members
    /// are reordered.
    /// </summary>
    public enum EnFonts
    {
        Arial = 0, Serif = 1, Condensed = 2, Toboto = 3
    }

    /// <summary>
    /// The underscore members are single capability bits. The public choices build on each other
    /// starting from Touch (0b0001): Keys = 0b0011, KeysSpecs = 0b0111 and KeysSpecsExt = 0b1111.
    /// Because of this, HasFlag(_ExtDev) is true only for KeysSpecsExt.
    /// </summary>
    [Flags()]
    public enum EnExtControlType
    {
        _None = 0b0000,
        _NormKeys = 0b0010,
        _SpecKey = 0b0100,
        _ExtDev = 0b1000,

        [XUtils.Attributes.Description(Name = "Myš / Dotyk", Description = "Pouze myš nebo dotyk (bez klávesnice).")]
        Touch = 0b0001,
        [XUtils.Attributes.Description(Name = "Myš / Dotyk + Běžná klávesnice", Description = "Myš / dotyk s běžnou klávesnicí (šipky / enter / ...).")]
        Keys = Touch | _NormKeys,
        [XUtils.Attributes.Description(Name = "Myš / Dotyk + Klávesnice + Speciální klávesy", Description = "Myš / dotyk s běžnou klávesnicí a tlačítky F")]
        KeysSpecs = Touch | _NormKeys | _SpecKey,
        [XUtils.Attributes.Description(Name = "Myš / Dotyk + Klávesnice + Speciální klávesy + ExtDev", Description = "Myš / dotyk s běžnou klávesnicí, tlačítky F a ext. zařízením")]
        KeysSpecsExt = Touch | _NormKeys | _SpecKey | _ExtDev
    }

    /// <summary>
    /// Each input is one bit, so all eight fit in the byte base type and several can be combined.
    /// InDirMask is 15, the four direction bits together, so a value can be masked down to its
    /// direction part.
    /// </summary>
    public enum EnExtControl : byte
    {
        None = 0,
        InLeft = 1,
        InRight = 2,
        InUp = 4,
        InDown = 8,
        InDirMask = InLeft | InRight | InUp | InDown,
        InHit = 16,
        InEsc = 32,
        InHome = 64,
        InNext = 128
    }

    /// <summary>
    /// Values 1–6 are the user-facing modes with display names. None and the values from 11 up are
    /// marked Enable = false, which keeps them apart as non-selectable entries.
    /// </summary>
    public enum EnMode
    {
        [XUtils.Attributes.Description(Enable = false)] None = 0,
        [XUtils.Attributes.Description(Name = "Věty", Description = "Vyslovavání celých vět")] Sents = 1,
        [XUtils.Attributes.Description(Name = "Obrázky", Description = "Obrázky na slova / věty")] Picts = 2,
        [XUtils.Attributes.Description(Name = "Slova", Description = "Sestavení věty pomocí slov")] Words = 3,
        [XUtils.Attributes.Description(Name = "Psaní", Description = "Psaní libovolného textu")] Write = 4,
        [XUtils.Attributes.Description(Name = "Gesta", Description = "Vysvětlení pomocí gest")] Gests = 5,
        [XUtils.Attributes.Description(Name = "Kreslení", Description = "Co neřeknu to nakreslím")] Draw = 6,

        [XUtils.Attributes.Description(Enable = false)] Prev = 11,
        [XUtils.Attributes.Description(Enable = false)] Next = 12,
        [XUtils.Attributes.Description(Enable = false)] ThisOut = 13,
        [XUtils.Attributes.Description(Enable = false)] ThisIn = 14,
        [XUtils.Attributes.Description(Enable = false)] ReDraw = 16,
    }

    /// <summary>
    /// SetOut sits at 11, apart from the on/off pair 1–2.
    /// </summary>
    public enum EnExtDevCmds
    {
        None = 0,

        Disable = 1,
        Enable = 2,
        SetOut = 11
    }
}
