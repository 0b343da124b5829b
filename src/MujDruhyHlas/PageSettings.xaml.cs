/*
 * Code-behind for the tabbed settings page, bound to GlobalSetup.Data, which is saved when the
 * page is left. OnAppearing sets up the page once and then refreshes the external device, data URL
 * and HomeAssistantUtils labels on every visit. Activation buttons write or remove the
 * "Activation" preference, and a timed pair of touch gestures unlocks ServiceActivation. The
 * per-category data buttons pass their ClassId, parsed as EnAction, to UtilsFilesWork.Main,
 * together with a remote folder, a local folder under dirAppDataBase/tasks and the category's
 * default file list.
 */
using AppThis;
using AppThis.Global;
using CommunityToolkit.Maui.Core;
using MujDruhyHlas;
using System.Threading.Tasks;
using System;
using Utils;
using XUtils.Controls;
using XUtils.Others;
using XUtils.Security;
using XUtils.Setup;
using static XUtils.Security.SecurityUtils;
using XUtils.XPlatform;
using static Utils.UtilsFilesWork;
using XUtils.Commun.USBHID;

namespace MujDruhyHlas;

public partial class PageSettings : ContentPage
   {
   /// <summary>
   /// Each header string holds two labels separated by '|'; tabs.Init in OnAppearing attaches them
   /// to slTabHeaders.
   /// </summary>
   TabControlUtils tabs = new()
      {
      Headers = new string[]
         {
         "Info|Info", "Obecné|Common", "Věty|Sents", "Obrázky|Picts",
         "Slova|Words", "Psaní|Write", "Gesta|Gests", "Kresleni|Draw", "Další|Others"
         }
      };

   /// <summary>
   /// Guards the one-time setup in OnAppearing, because the page can appear many times while the
   /// instance lives.
   /// </summary>
   bool first = true;
   /// <summary>
   /// Static, so it survives this page instance: once the settings are cleared, no later
   /// OnDisappearing calls GlobalSetup.Save, so the cleared preferences are not written back before
   /// the restart.
   /// </summary>
   static bool setupCleared;

   USBHIDInfo extDevSelectedInfo;

   public PageSettings()
      {
      InitializeComponent();
      // The template is built in code and used by the URL list; its delete button carries the
      // SetupUrlItem that WebAdrActionOnClicked reads from CommandParameter.
      lvWebAdr.ItemTemplate = CreateWebAdrTemplate();
      }

   protected override async void OnAppearing()
      {
      base.OnAppearing();

      // Speech, tabs, info blocks, title, binding and platform-specific controls are set only on
      // the first appearance.
      if (first)
         {
         ibBack.Source = "app_back_en.png";

         if (GlobalSetup.Data.AppSpeakOthers)
            {
            Thread.Sleep(500);
            XUtils.Others.TextToSpeech.Speech("Nastavení aplikace");
            }

         tabs.Init(this, slTabHeaders);
         InfoBlockUni.ShowInfoBlock(true, slInfoBlocks, false,
              GlobalConsts.infoBlockApp, GlobalConsts.infoBlockAuthors
              );

         Title = "Nastavení (" + PlatformUtils.SystemTypeAsString + ")";

         BindingContext = GlobalSetup.Data;

         // The buttons that show data folders are enabled only when the platform string equals the
         // Windows value, and the app-size frame below is shown under the same test.
         bPictsDataShow.IsEnabled = bWordsDataShow.IsEnabled
            = bSentsDataShow.IsEnabled = bWrtKbdsDataShow.IsEnabled
            = bWrtAbvsDataShow.IsEnabled = PlatformUtils.SystemTypeAsString == PlatformUtils.EnPlatformStr.Windows;

         fOthersAppSize.IsVisible = PlatformUtils.SystemTypeAsString == PlatformUtils.EnPlatformStr.Windows;

         ShowActivationInfo();

         ShowHomeAssistInfo();

         first = false;
         }

      // The steps below run on every appearance, so values changed on other pages show up when the
      // user returns.
      pExtDevSelect.Value = string.IsNullOrWhiteSpace(GlobalSetup.Data.ExtControlDevName)
         ? "(Nenastaveno)" : GlobalSetup.Data.ExtControlDevName;

      // Raising the change by hand makes bindings to AppDataUrlActive read the value again.
      GlobalSetup.Data.OnPropertyChanged(nameof(GlobalSetup.Data.AppDataUrlActive));

      lOthersHAIp.Text = "IP: " + (HomeAssistantUtils.setup == null || string.IsNullOrWhiteSpace(HomeAssistantUtils.setup.Address)
         ? "---" : HomeAssistantUtils.setup.Address + " / " + HomeAssistantUtils.setup.Port);

      lOthersHAToken.Text = "Token: " + (HomeAssistantUtils.setup == null || string.IsNullOrWhiteSpace(HomeAssistantUtils.setup.AccessToken)
         ? "---" : HomeAssistantUtils.setup.AccessToken);
      // The full token is also put in the tooltip, so it can still be read when the label is cut
      // short.
      ToolTipProperties.SetText(lOthersHAToken, lOthersHAToken.Text);

      // Each visit starts in Local mode, and the null sender makes InfoActivateModeClicked only
      // refresh the label without advancing.
      activateType = EnActivateType.Local;
      InfoActivateModeClicked(null, null);
      }

   protected override void OnDisappearing()
      {
      base.OnDisappearing();
      // Settings are saved whenever the page is left, unless they were cleared. The Home Assistant
      // switch is applied at the same time, not while it is toggled.
      if (!setupCleared) GlobalSetup.Save();
      // The HomeAssistantUtils.Enable setter receives the saved switch value here, once per
      // departure.
      HomeAssistantUtils.Enable = GlobalSetup.Data.OthersHomeAssistEnable;
      }


   #region Aktivace

   EnActivateType activateType = EnActivateType.Local;

   /// <summary>
   /// A real click moves to the next enum value by integer increment and wraps from End back to
   /// Local, so End is never shown; for example, if Service comes right before End, the next click
   /// after Service gives Local.
   /// </summary>
   void InfoActivateModeClicked(object sender, EventArgs e)
      {
      if (sender != null)
         {
         activateType = (EnActivateType)((int)activateType + 1);

         if (activateType == EnActivateType.End)
            {
            activateType = EnActivateType.Local;
            }
         }

      infActType.Text = "Typ aktivace: '" + activateType + "'";
      }

   async void InfoActivateOnClicked(object sender, EventArgs e)
      {
      // ActivationStart is given the current mode and the entered user code; an empty result is
      // taken as a rejected code.
      string activationStored = ActivationStart(activateType, infUsrCode.Text);
      if (string.IsNullOrWhiteSpace(activationStored))
         {
         await DisplayAlert("!!! Aktivace !!!", "Chybný kód uživatele!", "OK");
         // After a rejected code, only the first 7 characters are kept, the same length as the
         // base part that ServiceActivation checks for before the '-'.
         if (infUsrCode.Text != null && infUsrCode.Text.Length > 7)
            {
            infUsrCode.Text = infUsrCode.Text[..7];
            }
         }

      // The result is stored even when empty, and ShowActivationInfo then shows whatever state is
      // stored.
      Preferences.Default.Set("Activation", activationStored);

      ShowActivationInfo();
      }

   void InfoDeActivateOnClicked(object sender, EventArgs e)
      {
      Preferences.Default.Remove("Activation");
      ShowActivationInfo();
      }

   async void InfoDevIdOnClicked(object sender, EventArgs e)
      {
      await Clipboard.Default.SetTextAsync(infActiveCode.Text);
      }

   /// <summary>
   /// Shared by the two touch handlers: the start time of the current press, and whether the first
   /// gesture has succeeded.
   /// </summary>
   DateTime activeServiceTimeStart = DateTime.Now;
   bool activeServiceNextPhase = false;

   /// <summary>
   /// First gesture: a press that is released after more than 5 and less than 10 seconds arms the
   /// second gesture; any other hold length disarms it.
   /// </summary>
   void TouchBehavior_CurrentTouchStateChanged1(object sender, TouchStateChangedEventArgs e)
      {
      if (e.State == TouchState.Pressed)
         {
         activeServiceTimeStart = DateTime.Now;
         activeServiceNextPhase = false;
         }

      if (e.State == TouchState.Default)
         {
         TimeSpan time = DateTime.Now - activeServiceTimeStart;
         activeServiceNextPhase = 5.0 < time.TotalSeconds && time.TotalSeconds < 10.0;
         }
      }

   /// <summary>
   /// Second gesture: the press must begin less than 10 seconds after the first press started, and
   /// must itself be held more than 5 and less than 10 seconds. For example, if the first hold
   /// lasts 6 s and the second press begins at 7 s and is held 6 s, ServiceActivation runs.
   /// </summary>
   async void TouchBehavior_CurrentTouchStateChanged2(object sender, TouchStateChangedEventArgs e)
      {
      if (!activeServiceNextPhase)
         {
         return;
         }

      if (e.State == TouchState.Pressed)
         {
         // The time is still measured from the first press, so a late second press disarms the
         // sequence.
         activeServiceNextPhase = (DateTime.Now - activeServiceTimeStart).TotalSeconds < 10.0;

         if (activeServiceNextPhase)
            {
            activeServiceTimeStart = DateTime.Now;
            }
         }

      if (e.State == TouchState.Default)
         {
         TimeSpan time = DateTime.Now - activeServiceTimeStart;
         if (5.0 < time.TotalSeconds && time.TotalSeconds < 10.0)
            {
            await ServiceActivation();
            }

         // Disarmed after every release, so each service activation needs both gestures again.
         activeServiceNextPhase = false;
         }
      }

   /// <summary>
   /// Does nothing unless the activation mode was cycled to Service before the gestures.
   /// </summary>
   async Task ServiceActivation()
      {
      if (activateType != EnActivateType.Service)
         {
         return;
         }

      // Identifikace aplikace
      if (SecurityUtils.CodeType == EnCodeType.Admin)
         {
         // Admin path: takes a system ident (up to 10 chars) and a base (up to 7 chars), both
         // upper-cased, and shows the base followed by the generated code after CrcCorrection
         // FirstPlus.
         string systemIdent = await DisplayPromptAsync("Tvorba 'UserCode' 1/3", "Zadej 'SystemIdent'?", "OK", "Cancel", maxLength: 10);

         if (!string.IsNullOrWhiteSpace(systemIdent))
            {
            string userCodeBase = await DisplayPromptAsync("Tvorba 'UserCode' 2/3", "Zadej 'UserCodeBase'?", "OK", "Cancel", maxLength: 7);

            if (!string.IsNullOrWhiteSpace(userCodeBase))
               {
               string answer = SecurityUtils.CreateUserCode(userCodeBase.ToUpper()!, systemIdent.ToUpper()!);
               answer = SecurityUtils.CrcCorrection(answer, SecurityUtils.EnCrcAction.FirstPlus);
               await DisplayAlert("Tvorba 'UserCode' 3/3", "UserCode = " + userCodeBase.ToUpper() + answer, "OK");
               }
            }
         }

      // Obnovení původní hodnoty kódu uživatele
      else if (!GlobalStatic.AppActivationState)
         {
         string text = infUsrCode.Text;

         // Non-admin path, only while the app is not activated: the entry must be 11 characters
         // with '-' at index 7, meaning the 7-character base, the dash and 3 check characters.
         if (string.IsNullOrWhiteSpace(text) || text.Length != 11 || text[7] != '-')
            {
            return;
            }

         string systemIdent = SecurityUtils.GetSystemIdent();

         // Kontrola budoucího kódu
         string crc = text.Substring(8, 3);
         // FirstMinus is applied to the three check characters, which must then equal the system
         // ident characters at indexes 1, 3 and 6; otherwise the entry is left unchanged.
         crc = SecurityUtils.CrcCorrection(crc, SecurityUtils.EnCrcAction.FirstMinus);
         if (crc[0] != systemIdent[1] || crc[1] != systemIdent[3] || crc[2] != systemIdent[6])
            {
            return;
            }

         // The entry is cut to the base, and a new code is built for this system and appended
         // after FirstPlus; if CreateUserCode returns empty, only the base remains.
         infUsrCode.Text = text = infUsrCode.Text[..7];

         crc = SecurityUtils.CreateUserCode(text.ToUpper()!, systemIdent.ToUpper()!);
         if (!string.IsNullOrWhiteSpace(crc))
            {
            crc = SecurityUtils.CrcCorrection(crc, SecurityUtils.EnCrcAction.FirstPlus);
            infUsrCode.Text = text.ToUpper() + crc;
            }
         }
      }
   #endregion


   #region Obecné
   async void CommonSetupClearOnClicked(object sender, EventArgs e)
      {
      if (await DisplayAlert("!!! Vymazání nastavení !!!",
         "Vymazat všechna nastavení aplikace (mimo aktivace)?", "Ano", "Ne"))
         {
         // The activation value is saved before Clear, which removes every preference, and is
         // written back afterwards, so only activation survives.
         string? activationStore = null;
         if (Preferences.ContainsKey("Activation"))
            {
            activationStore = Preferences.Default.Get<string>("Activation", null);
            }

         Preferences.Default.Clear();
         setupCleared = true;

         if (activationStore != null)
            {
            Preferences.Default.Set("Activation", activationStore);
            }

         await DisplayAlert("!!! Vymazání nastavení !!!",
            "Nyní je potřeba aplikaci ukončit a opět spustit!", "Ano");
         }
      }

   async void CommonDataClearOnClicked(object sender, EventArgs e)
      {
      if (await DisplayAlert("!!! Odstranění všech dat !!!",
         "Odstranit všechna data z aplikace?", "Ano", "Ne"))
         {
         // The whole tasks folder is deleted recursively, including the keyboard files, so the
         // selected keyboard name is reset as well.
         string tasksDir = Path.Combine(GlobalStatic.dirAppDataBase, "tasks");
         if (Directory.Exists(tasksDir))
            {
            Directory.Delete(tasksDir, true);
            }

         GlobalSetup.Data.WriteKbdName = string.Empty;
         }
      }

   void CommonShowDirOnClicked(object sender, EventArgs e)
      {
      PlatformUtils.ShowFileExplorerOnDir(Path.Combine(GlobalStatic.dirAppDataBase, "tasks"));
      }
   #endregion

   #region Data WebAdr
   void WebAdrActionOnClicked(object sender, EventArgs e)
      {
      Button but = (Button)sender;

      // ClassId picks the action: "Add" adds a placeholder entry and "Del" removes the row's item;
      // any other id is ignored.
      switch (but.ClassId)
         {
         case "Add":
            GlobalSetup.Data.AppDataUrls.Add(false, "---", "-----");
            break;

         case "Del":
            var setupUrlItem = (SetupUrlItem)but.CommandParameter;
            GlobalSetup.Data.AppDataUrls.Remove(setupUrlItem);
            break;

         default:
            break;
         }
      }
   #endregion Data WebAdr

   #region Data Default
   async void CommonDataDefaultOnClicked(object sender, EventArgs e)
      {
      // The button's ClassId selects which default data set is created, and the returned text
      // lists what was used.
      string done = await GlobalStatic.CreateDataDefault(((Button)sender).ClassId);

      await DisplayAlert("Výchozí data", "Byla použita následující výchozí data:\n\n" + done, "OK");
      }
   #endregion

   #region Sents
   async void SentsDataActionOnClicked(object sender, EventArgs e)
      {
      // Enum.Parse throws if a button's ClassId is not an EnAction name, so each button must carry
      // one.
      EnAction action = Enum.Parse<EnAction>(((Button)sender).ClassId);

      // Only Download receives the enabled data URLs; other actions get null. The first path is
      // the remote folder and the second the local one.
      await Utils.UtilsFilesWork.Main(action, "Věty",
           action == EnAction.Download ? GlobalSetup.Data.AppDataUrls.Urls.Where(item => item.Enable).ToArray() : null,
           Path.Combine("mujdruhyhlas", "tasks", "VERX", "sents"),
           Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "sents"),
           EnSelectType.Many, null, GlobalConsts.defFilesSents);
      }
   #endregion

   #region Picts
   async void PictsDataActionOnClicked(object sender, EventArgs e)
      {
      EnAction action = Enum.Parse<EnAction>(((Button)sender).ClassId);

      await Utils.UtilsFilesWork.Main(action, "Obrázky",
           action == EnAction.Download ? GlobalSetup.Data.AppDataUrls.Urls.Where(item => item.Enable).ToArray() : null,
           Path.Combine("mujdruhyhlas", "tasks", "VERX", "picts"),
           Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "picts"),
           EnSelectType.Many, null, GlobalConsts.defFilesPicts);
      }
   #endregion

   #region Words
   async void WordsDataActionOnClicked(object sender, EventArgs e)
      {
      EnAction action = Enum.Parse<EnAction>(((Button)sender).ClassId);

      await Utils.UtilsFilesWork.Main(action, "Slova",
           action == EnAction.Download ? GlobalSetup.Data.AppDataUrls.Urls.Where(item => item.Enable).ToArray() : null,
           Path.Combine("mujdruhyhlas", "tasks", "VERX", "words"),
           Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "words"),
           EnSelectType.Many, null, GlobalConsts.defFilesWords);
      }
   #endregion

   #region WrtKbds
   async void WrtKbdsDataActionOnClicked(object sender, EventArgs e)
      {
      EnAction action = Enum.Parse<EnAction>(((Button)sender).ClassId);

      await Utils.UtilsFilesWork.Main(action, "Klávesnice",
           action == EnAction.Download ? GlobalSetup.Data.AppDataUrls.Urls.Where(item => item.Enable).ToArray() : null,
           Path.Combine("mujdruhyhlas", "tasks", "VERX", "write", "kbds"),
           Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "write", "kbds"),
           action == EnAction.Select ? EnSelectType.Single : EnSelectType.Many, null,
           GlobalConsts.defFilesWrtKbds, (done, obj) =>
           {
              // Only an OK result from Select or Default changes WriteKbdName, and the callback's
              // object is taken to be the chosen keyboard name.
              if (done == EnDoneSelect.OK)
                 {
                 if (action == EnAction.Select)
                    {
                    GlobalSetup.Data.WriteKbdName = (string)obj;
                    }

                 if (action == EnAction.Default)
                    {
                    GlobalSetup.Data.WriteKbdName = (string)obj;
                    }
                 }
           });
      }
   #endregion

   #region WrtAbvs
   async void WrtAbvsDataActionOnClicked(object sender, EventArgs e)
      {
      EnAction action = Enum.Parse<EnAction>(((Button)sender).ClassId);

      await Utils.UtilsFilesWork.Main(action, "Zkratky",
           action == EnAction.Download ? GlobalSetup.Data.AppDataUrls.Urls.Where(item => item.Enable).ToArray() : null,
           Path.Combine("mujdruhyhlas", "tasks", "VERX", "write", "abvs"),
           Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "write", "abvs"),
           EnSelectType.Many, null, GlobalConsts.defFilesWrtAbvs);
      }
   #endregion

   #region Gests
   async void GestsDataActionOnClicked(object sender, EventArgs e)
      {
      EnAction action = Enum.Parse<EnAction>(((Button)sender).ClassId);

      await Utils.UtilsFilesWork.Main(action, "Gesta",
           action == EnAction.Download ? GlobalSetup.Data.AppDataUrls.Urls.Where(item => item.Enable).ToArray() : null,
           Path.Combine("mujdruhyhlas", "tasks", "VERX", "gests"),
           Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "gests"),
           EnSelectType.Many, null, GlobalConsts.defFilesGests);
      }
   #endregion

   #region Dalsi
   /// <summary>
   /// The new size is not applied here; the alert tells the user that a restart is needed.
   /// </summary>
   async void OthersAppSizeChanged(object sender, EventArgs e)
      {
      await DisplayAlert("Změna velikosti aplikace!",
         "Pro skutečnou změnu velikosti je aplikaci nutno ukončit a opět spustit!", "OK");
      }

   #endregion
   }
