/*
 * Holds the app's settings in one shared GlobalSetupData instance and moves them to and from the
 * platform preference store. Load reads each property under a key equal to its own name and falls
 * back to the value the property already holds; if any read throws, it wipes the whole store. Save
 * writes the same keys back, storing enums as member names and colors as packed ARGB integers.
 * Init adds a default publisher entry when the list is empty. GlobalSetupData carries the defaults
 * and raises PropertyChanged for a few properties so bindings can follow them.
 */
using Utils;
using static AppThis.Global.GlobalConsts;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using XUtils.ControlsExt.RichTextBox;
using XUtils.Others;
using static XUtils.Others.TextToSpeech;
using XUtils.Setup;

namespace AppThis.Global;

/// <summary>
/// Static access point over Data. Load, Save and Clear all work on the same store keys. Because
/// nameof supplies each key, a setting survives a restart only while its property name stays
/// unchanged.
/// </summary>
class GlobalSetup 
{
    /// <summary>
    /// The settings object read across the app. Handlers subscribed to its PropertyChanged are
    /// attached to this instance, so assigning a new object here would leave them on the old one.
    /// </summary>
    public static GlobalSetupData Data = new();

    /// <summary>
    /// Adds the publisher entry only when the list holds none. An existing list is left alone even
    /// if every entry is disabled, and calling this again once the entry exists does nothing.
    /// </summary>
    public static void Init()
    {
        if (Data.AppDataUrls.Urls.Count == 0)
            Data.AppDataUrls.Add(true, "Vydavatel aplikace", "http://people.example/appsdata");
    }

    #region ==================================================== load save
    /// <summary>
    /// Each Get passes the property's current value as its fallback, so a key that was never stored
    /// leaves the initial value from GlobalSetupData in place. All reads sit in one try block, and
    /// the first exception stops the rest. Properties above the failing line then hold stored
    /// values, those below keep what they had, and the catch erases the whole store.
    /// </summary>
    public static void Load()
    {
        try
        {
            // Enums are stored as member names and parsed back. Enum.Parse throws on a name the
            // enum no longer defines, which jumps to the catch and erases all settings. With no
            // stored value, the language falls back to the name CZ.
            Data.AppLang = Enum.Parse<EnLangType>(Preferences.Default.Get(nameof(Data.AppLang), "CZ"));
            Data.AppLangOnlyData = Preferences.Default.Get(nameof(Data.AppLangOnlyData), Data.AppLangOnlyData);
            Data.AppSpeakIntro = Preferences.Default.Get(nameof(Data.AppSpeakIntro), Data.AppSpeakIntro);
            Data.AppSpeakOthers = Preferences.Default.Get(nameof(Data.AppSpeakOthers), Data.AppSpeakOthers);
            Data.AppIntroTimeOut = Preferences.Default.Get(nameof(Data.AppIntroTimeOut), Data.AppIntroTimeOut);
            Data.AppHeaderFontSize = Preferences.Default.Get(nameof(Data.AppHeaderFontSize), Data.AppHeaderFontSize);
            // The fallback is the current value turned into its name, so a missing key goes
            // through ToString and Parse and comes back as Write, the initial value.
            Data.AppModeStartUp = Enum.Parse<EnMode>(Preferences.Default.Get(nameof(Data.AppModeStartUp), Data.AppModeStartUp.ToString()));
            // The publisher list is stored as one string, with an empty string as the fallback
            // when no key exists.
            Data.AppDataUrls.UrlsAsString = Preferences.Default.Get(nameof(Data.AppDataUrls), string.Empty);

            Data.SentsModeEnable = Preferences.Default.Get(nameof(Data.SentsModeEnable), Data.SentsModeEnable);
            Data.SentsBarFontSize = Preferences.Default.Get(nameof(Data.SentsBarFontSize), Data.SentsBarFontSize);
            Data.SentsListFontSize = Preferences.Default.Get(nameof(Data.SentsListFontSize), Data.SentsListFontSize);
            Data.SentsListNumbers = Preferences.Default.Get(nameof(Data.SentsListNumbers), Data.SentsListNumbers);
            Data.SentsItemFontSize = Preferences.Default.Get(nameof(Data.SentsItemFontSize), Data.SentsItemFontSize);
            Data.SentsItemNumbers = Preferences.Default.Get(nameof(Data.SentsItemNumbers), Data.SentsItemNumbers);
            Data.SentsFastGoto = Preferences.Default.Get(nameof(Data.SentsFastGoto), Data.SentsFastGoto);
            Data.SentsFastGotoWidth = Preferences.Default.Get(nameof(Data.SentsFastGotoWidth), Data.SentsFastGotoWidth);
            Data.SentsNumsShowYes = Preferences.Default.Get(nameof(Data.SentsNumsShowYes), Data.SentsNumsShowYes);
            Data.SentsNumsFontSize = Preferences.Default.Get(nameof(Data.SentsNumsFontSize), Data.SentsNumsFontSize);

            Data.PictsModeEnable = Preferences.Default.Get(nameof(Data.PictsModeEnable), Data.PictsModeEnable);
            Data.PictsBarFontSize = Preferences.Default.Get(nameof(Data.PictsBarFontSize), Data.PictsBarFontSize);
            Data.PictsListFontSize = Preferences.Default.Get(nameof(Data.PictsListFontSize), Data.PictsListFontSize);
            Data.PictsListNumbers = Preferences.Default.Get(nameof(Data.PictsListNumbers), Data.PictsListNumbers);
            Data.PictsItemPictsHeight = Preferences.Default.Get(nameof(Data.PictsItemPictsHeight), Data.PictsItemPictsHeight);
            Data.PictsItemPictMargin = Preferences.Default.Get(nameof(Data.PictsItemPictMargin), Data.PictsItemPictMargin);
            Data.PictsItemBordersWidth = Preferences.Default.Get(nameof(Data.PictsItemBordersWidth), Data.PictsItemBordersWidth);
            Data.PictsRotateRight = Preferences.Default.Get(nameof(Data.PictsRotateRight), Data.PictsRotateRight);
            Data.PictsFlowSeparWidth = Preferences.Default.Get(nameof(Data.PictsFlowSeparWidth), Data.PictsFlowSeparWidth);
            Data.PictsFlowLabelSize = Preferences.Default.Get(nameof(Data.PictsFlowLabelSize), Data.PictsFlowLabelSize);

            Data.WordsModeEnable = Preferences.Default.Get(nameof(Data.WordsModeEnable), Data.WordsModeEnable);
            Data.WordsBarFontSize = Preferences.Default.Get(nameof(Data.WordsBarFontSize), Data.WordsBarFontSize);
            Data.WordsListFontSize = Preferences.Default.Get(nameof(Data.WordsListFontSize), Data.WordsListFontSize);
            // When the key is absent this falls back to 40, not to the initial 45 set in
            // GlobalSetupData, so a first run shows 40.
            Data.WordsHeaderFontSize = Preferences.Default.Get(nameof(Data.WordsHeaderFontSize), 40);
            Data.WordsHeaderLineWidth = Preferences.Default.Get(nameof(Data.WordsHeaderLineWidth), Data.WordsHeaderLineWidth);
            Data.WordsItemFontSize = Preferences.Default.Get(nameof(Data.WordsItemFontSize), Data.WordsItemFontSize);
            Data.WordsItemVerLineYes = Preferences.Default.Get(nameof(Data.WordsItemVerLineYes), Data.WordsItemVerLineYes);
            Data.WordsItemVerLineWidth = Preferences.Default.Get(nameof(Data.WordsItemVerLineWidth), Data.WordsItemVerLineWidth);
            Data.WordsItemPictsHeight = Preferences.Default.Get(nameof(Data.WordsItemPictsHeight), Data.WordsItemPictsHeight);

            Data.WriteModeEnable = Preferences.Default.Get(nameof(Data.WriteModeEnable), Data.WriteModeEnable);
            Data.WritePartsUpDown = Preferences.Default.Get(nameof(Data.WritePartsUpDown), Data.WritePartsUpDown);
            // A missing key falls back to the member name Arial. EnFonts must define that name, or
            // Parse throws and the store is cleared.
            Data.WriteTextFont = Enum.Parse<EnFonts>(Preferences.Default.Get(nameof(Data.WriteTextFont), "Arial"));
            Data.WriteTextSize = Preferences.Default.Get(nameof(Data.WriteTextSize), Data.WriteTextSize);
            Data.WriteTextBold = Preferences.Default.Get(nameof(Data.WriteTextBold), Data.WriteTextBold);
            // Colors go through SetupColor.Value as a packed ARGB int. The fallback is the current
            // color packed the same way: black gives 0xFF000000, which is -16777216 as an int. The
            // setter unpacks the stored int back into a Color.
            Data.WriteTextColor.Value = Preferences.Default.Get(nameof(Data.WriteTextColor), Data.WriteTextColor.Value);
            Data.WriteTextColorDefault = Preferences.Default.Get(nameof(Data.WriteTextColorDefault), Data.WriteTextColorDefault);
            Data.WriteTextCharAddSpace = Preferences.Default.Get(nameof(Data.WriteTextCharAddSpace), Data.WriteTextCharAddSpace);
            // An absent key gives 5 here, while the property itself starts at 0.
            Data.WriteTextRowAddSpace = Preferences.Default.Get(nameof(Data.WriteTextRowAddSpace), 5);
            Data.WriteTextSpaceMultWidth = Preferences.Default.Get(nameof(Data.WriteTextSpaceMultWidth), Data.WriteTextSpaceMultWidth);
            Data.WriteCursorColor.Value = Preferences.Default.Get(nameof(Data.WriteCursorColor), Data.WriteCursorColor.Value);
            // An absent key gives 5, while the property starts at 3.
            Data.WriteCursorWidth = Preferences.Default.Get(nameof(Data.WriteCursorWidth), 5);
            Data.WriteTextRowLastSpace = Preferences.Default.Get(nameof(Data.WriteTextRowLastSpace), Data.WriteTextRowLastSpace);
            Data.WriteLeftRightEdgeWidth = Preferences.Default.Get(nameof(Data.WriteLeftRightEdgeWidth), Data.WriteLeftRightEdgeWidth);
            Data.WriteRightBarWidth = Preferences.Default.Get(nameof(Data.WriteRightBarWidth), Data.WriteRightBarWidth);
            // The selection type is stored by member name, with the current value, Shadow at
            // first, as the fallback.
            Data.WriteTextSelectType = Enum.Parse<RichTextBoxConsts.EnSelectionType>(Preferences.Default.Get(nameof(Data.WriteTextSelectType), Data.WriteTextSelectType.ToString()));
            Data.WriteTextColorFromKbd = Preferences.Default.Get(nameof(Data.WriteTextColorFromKbd), Data.WriteTextColorFromKbd);
            Data.WriteTextUpperFromKbd = Preferences.Default.Get(nameof(Data.WriteTextUpperFromKbd), Data.WriteTextUpperFromKbd);
            // A missing key falls back to the member name None. EnKbdShiftType must define it, or
            // the parse throws.
            Data.WriteTextShiftType = Enum.Parse<ModeWrite.ModeWriteConsts.EnKbdShiftType>(Preferences.Default.Get(nameof(Data.WriteTextShiftType), "None"));
            Data.WriteKeySize = Preferences.Default.Get(nameof(Data.WriteKeySize), Data.WriteKeySize);
            // This assignment goes through the WriteKbdName setter, so listeners get change
            // notices for both the name and its display form during load.
            Data.WriteKbdName = Preferences.Default.Get(nameof(Data.WriteKbdName), Data.WriteKbdName);
            Data.WriteAndroidKbdOver = Preferences.Default.Get(nameof(Data.WriteAndroidKbdOver), Data.WriteAndroidKbdOver);
            Data.WriteTimeSelectWord = Preferences.Default.Get(nameof(Data.WriteTimeSelectWord), Data.WriteTimeSelectWord);
            Data.WriteTimeSelectSents = Preferences.Default.Get(nameof(Data.WriteTimeSelectSents), Data.WriteTimeSelectSents);
            Data.WriteTimeSelectToEnd = Preferences.Default.Get(nameof(Data.WriteTimeSelectToEnd), Data.WriteTimeSelectToEnd);

            Data.GestsModeEnable = Preferences.Default.Get(nameof(Data.GestsModeEnable), Data.GestsModeEnable);
            Data.DrawModeEnable = Preferences.Default.Get(nameof(Data.DrawModeEnable), Data.DrawModeEnable);
            Data.DrawLineWidth = Preferences.Default.Get(nameof(Data.DrawLineWidth), Data.DrawLineWidth);
            Data.DrawColorActBorder = Preferences.Default.Get(nameof(Data.DrawColorActBorder), Data.DrawColorActBorder);
            Data.DrawColorNonActBorder = Preferences.Default.Get(nameof(Data.DrawColorNonActBorder), Data.DrawColorNonActBorder);

            // Assigning through the property raises PropertyChanged for OthersHomeAssistEnable
            // while loading.
            Data.OthersHomeAssistEnable = Preferences.Default.Get(nameof(Data.OthersHomeAssistEnable), Data.OthersHomeAssistEnable);

            // The fallback is the name of Touch, which matches the property's initial value.
            Data.ExtControlType = Enum.Parse<EnExtControlType>(Preferences.Default.Get(nameof(Data.ExtControlType), EnExtControlType.Touch.ToString()));
            Data.ExtControlDevName = Preferences.Default.Get(nameof(Data.ExtControlDevName), Data.ExtControlDevName);
            // An absent key gives 0, while the property starts at 1.
            Data.ExtControlVrtNextPeriod = Preferences.Default.Get(nameof(Data.ExtControlVrtNextPeriod), 0f);
            Data.ExtControlUseItmBack = Preferences.Default.Get(nameof(Data.ExtControlUseItmBack), Data.ExtControlUseItmBack);
            Data.ExtControlUseRound = Preferences.Default.Get(nameof(Data.ExtControlUseRound), Data.ExtControlUseRound);
        }
        catch
        {
            // Clears every stored key, not just the one that failed, so the next Save rewrites the
            // store from Data. Data itself is not reset. The alert needs
            // Application.Current.MainPage to be set, and tells the user the incompatible settings
            // were erased and must be set again.
            Preferences.Default.Clear();
            Application.Current.MainPage.DisplayAlert("!!! Vymazání nastavení !!!", "Bylo vymazano (nekompatibilní) nastavení aplikace, je potřeba jej obnovit!", "Ano");
        }
    }

    /// <summary>
    /// Writes each setting that Load reads, under the same nameof keys. Enums go in as names via
    /// ToString, colors as the packed int from SetupColor.Value, and the publisher list as
    /// UrlsAsString, so Load can parse each one back. A property added to one method needs the
    /// matching line in the other, or it is never stored or never restored.
    /// </summary>
    public static void Save()
    {
        Preferences.Default.Set(nameof(Data.AppLang), Data.AppLang.ToString());
        Preferences.Default.Set(nameof(Data.AppLangOnlyData), Data.AppLangOnlyData);
        Preferences.Default.Set(nameof(Data.AppSpeakIntro), Data.AppSpeakIntro);
        Preferences.Default.Set(nameof(Data.AppSpeakOthers), Data.AppSpeakOthers);
        Preferences.Default.Set(nameof(Data.AppIntroTimeOut), Data.AppIntroTimeOut);
        Preferences.Default.Set(nameof(Data.AppHeaderFontSize), Data.AppHeaderFontSize);
        Preferences.Default.Set(nameof(Data.AppModeStartUp), Data.AppModeStartUp.ToString());
        Preferences.Default.Set(nameof(Data.AppDataUrls), Data.AppDataUrls.UrlsAsString);

        Preferences.Default.Set(nameof(Data.SentsModeEnable), Data.SentsModeEnable);
        Preferences.Default.Set(nameof(Data.SentsBarFontSize), Data.SentsBarFontSize);
        Preferences.Default.Set(nameof(Data.SentsListFontSize), Data.SentsListFontSize);
        Preferences.Default.Set(nameof(Data.SentsListNumbers), Data.SentsListNumbers);
        Preferences.Default.Set(nameof(Data.SentsItemFontSize), Data.SentsItemFontSize);
        Preferences.Default.Set(nameof(Data.SentsItemNumbers), Data.SentsItemNumbers);
        Preferences.Default.Set(nameof(Data.SentsFastGoto), Data.SentsFastGoto);
        Preferences.Default.Set(nameof(Data.SentsFastGotoWidth), Data.SentsFastGotoWidth);
        Preferences.Default.Set(nameof(Data.SentsNumsShowYes), Data.SentsNumsShowYes);
        Preferences.Default.Set(nameof(Data.SentsNumsFontSize), Data.SentsNumsFontSize);

        Preferences.Default.Set(nameof(Data.PictsModeEnable), Data.PictsModeEnable);
        Preferences.Default.Set(nameof(Data.PictsBarFontSize), Data.PictsBarFontSize);
        Preferences.Default.Set(nameof(Data.PictsListFontSize), Data.PictsListFontSize);
        Preferences.Default.Set(nameof(Data.PictsListNumbers), Data.PictsListNumbers);
        Preferences.Default.Set(nameof(Data.PictsItemPictsHeight), Data.PictsItemPictsHeight);
        Preferences.Default.Set(nameof(Data.PictsItemPictMargin), Data.PictsItemPictMargin);
        Preferences.Default.Set(nameof(Data.PictsItemBordersWidth), Data.PictsItemBordersWidth);
        Preferences.Default.Set(nameof(Data.PictsRotateRight), Data.PictsRotateRight);
        Preferences.Default.Set(nameof(Data.PictsFlowSeparWidth), Data.PictsFlowSeparWidth);
        Preferences.Default.Set(nameof(Data.PictsFlowLabelSize), Data.PictsFlowLabelSize);

        Preferences.Default.Set(nameof(Data.WordsModeEnable), Data.WordsModeEnable);
        Preferences.Default.Set(nameof(Data.WordsBarFontSize), Data.WordsBarFontSize);
        Preferences.Default.Set(nameof(Data.WordsListFontSize), Data.WordsListFontSize);
        Preferences.Default.Set(nameof(Data.WordsHeaderFontSize), Data.WordsHeaderFontSize);
        Preferences.Default.Set(nameof(Data.WordsHeaderLineWidth), Data.WordsHeaderLineWidth);
        Preferences.Default.Set(nameof(Data.WordsItemFontSize), Data.WordsItemFontSize);
        Preferences.Default.Set(nameof(Data.WordsItemVerLineYes), Data.WordsItemVerLineYes);
        Preferences.Default.Set(nameof(Data.WordsItemVerLineWidth), Data.WordsItemVerLineWidth);

        Preferences.Default.Set(nameof(Data.WordsItemPictsHeight), Data.WordsItemPictsHeight);
        Preferences.Default.Set(nameof(Data.WriteModeEnable), Data.WriteModeEnable);
        Preferences.Default.Set(nameof(Data.WritePartsUpDown), Data.WritePartsUpDown);
        Preferences.Default.Set(nameof(Data.WriteTextFont), Data.WriteTextFont.ToString());
        Preferences.Default.Set(nameof(Data.WriteTextSize), Data.WriteTextSize);
        Preferences.Default.Set(nameof(Data.WriteTextBold), Data.WriteTextBold);
        Preferences.Default.Set(nameof(Data.WriteTextColor), Data.WriteTextColor.Value);
        Preferences.Default.Set(nameof(Data.WriteTextColorDefault), Data.WriteTextColorDefault);
        Preferences.Default.Set(nameof(Data.WriteTextCharAddSpace), Data.WriteTextCharAddSpace);
        Preferences.Default.Set(nameof(Data.WriteTextRowAddSpace), Data.WriteTextRowAddSpace);
        Preferences.Default.Set(nameof(Data.WriteTextSpaceMultWidth), Data.WriteTextSpaceMultWidth);
        Preferences.Default.Set(nameof(Data.WriteCursorColor), Data.WriteCursorColor.Value);
        Preferences.Default.Set(nameof(Data.WriteCursorWidth), Data.WriteCursorWidth);
        Preferences.Default.Set(nameof(Data.WriteTextRowLastSpace), Data.WriteTextRowLastSpace);
        Preferences.Default.Set(nameof(Data.WriteLeftRightEdgeWidth), Data.WriteLeftRightEdgeWidth);
        Preferences.Default.Set(nameof(Data.WriteRightBarWidth), Data.WriteRightBarWidth);
        Preferences.Default.Set(nameof(Data.WriteTextSelectType), Data.WriteTextSelectType.ToString());
        Preferences.Default.Set(nameof(Data.WriteTextColorFromKbd), Data.WriteTextColorFromKbd);
        Preferences.Default.Set(nameof(Data.WriteTextUpperFromKbd), Data.WriteTextUpperFromKbd);
        Preferences.Default.Set(nameof(Data.WriteTextShiftType), Data.WriteTextShiftType.ToString());
        Preferences.Default.Set(nameof(Data.WriteKeySize), Data.WriteKeySize);
        Preferences.Default.Set(nameof(Data.WriteKbdName), Data.WriteKbdName);
        Preferences.Default.Set(nameof(Data.WriteAndroidKbdOver), Data.WriteAndroidKbdOver);
        Preferences.Default.Set(nameof(Data.WriteTimeSelectWord), Data.WriteTimeSelectWord);
        Preferences.Default.Set(nameof(Data.WriteTimeSelectSents), Data.WriteTimeSelectSents);
        Preferences.Default.Set(nameof(Data.WriteTimeSelectToEnd), Data.WriteTimeSelectToEnd);

        Preferences.Default.Set(nameof(Data.GestsModeEnable), Data.GestsModeEnable);
        Preferences.Default.Set(nameof(Data.DrawModeEnable), Data.DrawModeEnable);
        Preferences.Default.Set(nameof(Data.DrawLineWidth), Data.DrawLineWidth);
        Preferences.Default.Set(nameof(Data.DrawColorActBorder), Data.DrawColorActBorder);
        Preferences.Default.Set(nameof(Data.DrawColorNonActBorder), Data.DrawColorNonActBorder);

        Preferences.Default.Set(nameof(Data.OthersHomeAssistEnable), Data.OthersHomeAssistEnable);

        Preferences.Default.Set(nameof(Data.ExtControlType), Data.ExtControlType.ToString());
        Preferences.Default.Set(nameof(Data.ExtControlDevName), Data.ExtControlDevName);
        Preferences.Default.Set(nameof(Data.ExtControlVrtNextPeriod), Data.ExtControlVrtNextPeriod);
        Preferences.Default.Set(nameof(Data.ExtControlUseItmBack), Data.ExtControlUseItmBack);
        Preferences.Default.Set(nameof(Data.ExtControlUseRound), Data.ExtControlUseRound);
    }

    /// <summary>
    /// Erases every key in the default preference store and leaves Data untouched. Until the next
    /// Save, a Load finds no keys and keeps Data's current values.
    /// </summary>
    public static void Clear()
    {
        Preferences.Default.Clear();
    }
    #endregion
}

/// <summary>
/// Inicialální data
/// </summary>
class GlobalSetupData : INotifyPropertyChanged
{
    #region ==================================================== hodnoty konstantní
    /// <summary>
    /// Has no initializer, so it starts at the enum's zero value. Load supplies CZ when nothing is
    /// stored.
    /// </summary>
    public EnLangType AppLang { get; set; }
    /// <summary>
    /// The initial values in this class are what Load falls back to for keys not yet stored, except
    /// where Load passes its own literal instead.
    /// </summary>
    public bool AppLangOnlyData { get; set; } = true;
    public bool AppSpeakIntro { get; set; } = true;
    public bool AppSpeakOthers { get; set; } = true;
    public bool AppIntroTimeOut { get; set; } = false;
    public int AppHeaderFontSize { get; set; } = 35;
    public EnMode AppModeStartUp { get; set; } = EnMode.Write;
    /// <summary>
    /// The publisher list that Init seeds. Save and Load move it as one string through
    /// UrlsAsString.
    /// </summary>
    public SetupUrlsUtils AppDataUrls { get; set; } = new();
    /// <summary>
    /// The enabled publishers, as the settings show them.
    /// </summary>
    public string AppDataUrlActive => string.Join("\n", AppDataUrls.Urls.Where(item => item.Enable).Select(item => item.Name + " (" + item.Url + ")"));

    public bool SentsModeEnable { get; set; } = true;
    public int SentsBarFontSize { get; set; } = 35;
    public int SentsListFontSize { get; set; } = 40;
    public bool SentsListNumbers { get; set; } = false;
    public int SentsItemFontSize { get; set; } = 40;
    public bool SentsItemNumbers { get; set; } = false;
    public bool SentsFastGoto { get; set; } = false;
    public int SentsFastGotoWidth { get; set; } = 5;
    public bool SentsNumsShowYes { get; set; } = false;
    public int SentsNumsFontSize { get; set; } = 35;

    public bool PictsModeEnable { get; set; } = true;
    public int PictsBarFontSize { get; set; } = 35;
    public int PictsListFontSize { get; set; } = 40;
    public bool PictsListNumbers { get; set; } = false;
    public int PictsItemPictsHeight { get; set; } = 25;
    public int PictsItemPictMargin { get; set; } = 0;
    public int PictsItemBordersWidth { get; set; } = 2;
    public bool PictsRotateRight { get; set; } = false;
    public int PictsFlowSeparWidth { get; set; } = 2;
    public int PictsFlowLabelSize { get; set; } = 30;

    public bool WordsModeEnable { get; set; } = true;
    public int WordsBarFontSize { get; set; } = 35;
    public int WordsListFontSize { get; set; } = 40;
    public int WordsHeaderFontSize { get; set; } = 45;
    public int WordsHeaderLineWidth { get; set; } = 5;
    public int WordsItemFontSize { get; set; } = 40;
    public bool WordsItemVerLineYes { get; set; } = false;
    public int WordsItemVerLineWidth { get; set; } = 5;
    public int WordsItemPictsHeight { get; set; } = 25;

    public bool WriteModeEnable { get; set; } = true;
    public int WritePartsUpDown { get; set; } = 30;
    /// <summary>
    /// Starts at the enum's zero value, while Load falls back to Arial instead.
    /// </summary>
    public EnFonts WriteTextFont { get; set; }
    public int WriteTextSize { get; set; } = 50;
    public bool WriteTextBold { get; set; } = false;
    /// <summary>
    /// Black until Load replaces it. What gets stored is the int form read through Value.
    /// </summary>
    public SetupColor WriteTextColor { get; set; } = new SetupColor() { Color = Colors.Black };
    public bool WriteTextColorDefault { get; set; } = false;
    public int WriteTextCharAddSpace { get; set; } = 3;
    /// <summary>
    /// Starts at 0, and Load substitutes 5 when no value is stored.
    /// </summary>
    public int WriteTextRowAddSpace { get; set; }
    public float WriteTextSpaceMultWidth { get; set; } = 1;
    public SetupColor WriteCursorColor { get; set; } = new SetupColor() { Color = Colors.Black };
    public int WriteCursorWidth { get; set; } = 3;
    public int WriteTextRowLastSpace { get; set; } = 8;
    public float WriteLeftRightEdgeWidth { get; set; } = 2;
    public float WriteRightBarWidth { get; set; } = 20;
    public RichTextBoxConsts.EnSelectionType WriteTextSelectType { get; set; } = RichTextBoxConsts.EnSelectionType.Shadow;
    public bool WriteTextColorFromKbd { get; set; } = true;
    public bool WriteTextUpperFromKbd { get; set; } = true;
    /// <summary>
    /// Holds the enum's zero value until Load runs, whose fallback is the member None.
    /// </summary>
    public ModeWrite.ModeWriteConsts.EnKbdShiftType WriteTextShiftType { get; set; }
    public int WriteKeySize { get; set; } = 50;
    /// <summary>
    /// Backing field for WriteKbdName. Writing it directly skips both change notifications.
    /// </summary>
    public string writeKbdName = string.Empty;
    /// <summary>
    /// The setter raises PropertyChanged for itself and for WriteKbdNameStr. The display form is
    /// derived from the same field and has no setter of its own, so it relies on this.
    /// </summary>
    public string WriteKbdName
    {
        get
        {
            return writeKbdName; 
        }
        set 
        { 
            writeKbdName = value;
            OnPropertyChanged(nameof(WriteKbdName));
            OnPropertyChanged(nameof(WriteKbdNameStr));
        }
    }
    /// <summary>
    /// Computed on each read from the backing field by UtilsFiles01.FileNameToNiceText, so it
    /// changes only when WriteKbdName does.
    /// </summary>
    public string WriteKbdNameStr
    {
        get
        {
            return UtilsFiles01.FileNameToNiceText(writeKbdName);
        }
    }
    public bool WriteAndroidKbdOver { get; set; } = false;
    public float WriteTimeSelectWord { get; set; } = 1;
    public float WriteTimeSelectSents { get; set; } = 2;
    public float WriteTimeSelectToEnd { get; set; } = 3;

    public bool GestsModeEnable { get; set; } = true;

    public bool DrawModeEnable { get; set; } = true;
    public int DrawLineWidth { get; set; } = 5;
    public int DrawColorActBorder { get; set; } = 2;
    public int DrawColorNonActBorder { get; set; } = 10;

    private bool othersHomeAssistEnable = false;
    /// <summary>
    /// The setter raises PropertyChanged, and CallerMemberName fills in this property's own name.
    /// </summary>
    public bool OthersHomeAssistEnable
    {
        get 
        { 
            return othersHomeAssistEnable; 
        }
        set
        {
            othersHomeAssistEnable = value;
            OnPropertyChanged();
        }
    }

    public EnExtControlType ExtControlType { get; set; } = EnExtControlType.Touch;
    public string ExtControlDevName { get; set; } = string.Empty;
    public float ExtControlVrtNextPeriod { get; set; } = 1;
    public bool ExtControlUseItmBack { get; set; } = false;
    public bool ExtControlUseRound { get; set; } = false;
    #endregion

    #region ==================================================== event
    /// <summary>
    /// Only WriteKbdName, WriteKbdNameStr through it, and OthersHomeAssistEnable raise this event.
    /// The auto-properties change silently, so a binding to them shows a new value only when it
    /// reads again.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName supplies the calling member's name when no argument is given. The
    /// null-conditional call skips raising the event when nothing is subscribed.
    /// </summary>
    public void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
