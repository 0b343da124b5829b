using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;

namespace MujDruhyHlas
{
  public partial class MainPage : ContentPage
  {
    private IDispatcherTimer timer;

    public MainPage()
    {
      InitializeComponent();
      XUtils.AppUtils.AppDataConsts.AppInitState = XUtils.AppUtils.AppDataConsts.EnAppInitState.First;
      DeviceDisplay.Current.KeepScreenOn = true;
      AppThis.Global.GlobalStatic.Mode = AppThis.Global.GlobalConsts.EnMode.Write;
      GlobalCommun.OnExtControl = ExtControl;
       timer = this.Dispatcher.CreateTimer();
      timer.Interval = TimeSpan.FromMilliseconds(1000);
      timer.IsRepeating = true;
      timer.Tick += (s, e) => ExtControl(AppThis.Global.GlobalConsts.EnExtControl.InNext);
    }

    protected override async void OnAppearing()
    {
      base.OnAppearing();

      iHeaderSet.Source = ImageSource.FromFile("app_set_yes.png");
      guiModeSents.Clear();
      guiModePicts.Clear();
      guiModeWords.Clear();
      AppThis.ModeWrite.ModeWriteMain.reload = true;
      guiModeGests.Clear();

      await MyAppearing();
    }
    private async Task MyAppearing()
    {
      if (XUtils.AppUtils.AppDataConsts.AppInitState == XUtils.AppUtils.AppDataConsts.EnAppInitState.First)
      {
#if ANDROID
        await XUtils.XPlatform.PermissionUtils.RequestPermissions(XUtils.XPlatform.PermissionUtils.EnPermissions.ExtStorage);
#endif

        XUtils.AppUtils.AppDataConsts.AppInitState = XUtils.AppUtils.AppDataConsts.EnAppInitState.Intro;

        InfoVer.Text = "V01.15.000";
        AppThis.Global.GlobalStatic.hook.KeyPressed += (a, b) =>
        {
          if (!AppThis.Global.GlobalStatic.AppActive) return;
          if (!AppThis.Global.GlobalStatic.AppActivationState) return;

          if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._NormKeys) && AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Write)
          {
            var action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.None;
            switch (b.Data.KeyCode)
            {
              case SharpHook.Native.KeyCode.VcHome: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.CursorHome; break;
              case SharpHook.Native.KeyCode.VcEnd: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.CursorEnd; break;
              case SharpHook.Native.KeyCode.VcBackspace: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.ClearLast; break;
              case SharpHook.Native.KeyCode.VcLeft: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.CursorBack; break;
              case SharpHook.Native.KeyCode.VcRight: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.CursorNext; break;
              case SharpHook.Native.KeyCode.VcUp: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.CursorUp; break;
              case SharpHook.Native.KeyCode.VcDown: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.CursorDown; break;
            }
            if (AppThis.Global.GlobalSetup.Data.WriteTextShiftType != AppThis.ModeWrite.ModeWriteConsts.EnKbdShiftType.None)
            {
              if ((AppThis.Global.GlobalSetup.Data.WriteTextShiftType == AppThis.ModeWrite.ModeWriteConsts.EnKbdShiftType.CapsLockToggle) && (b.Data.KeyCode == SharpHook.Native.KeyCode.VcCapsLock))
              {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                  AppThis.ModeWrite.ModeWriteMain.ChangedLayoutType(true);
                });
              }
              if (AppThis.Global.GlobalSetup.Data.WriteTextShiftType == AppThis.ModeWrite.ModeWriteConsts.EnKbdShiftType.ShiftToggle)
              {
                if ((b.Data.KeyCode == SharpHook.Native.KeyCode.VcLeftShift) || (b.Data.KeyCode == SharpHook.Native.KeyCode.VcRightShift))
                {
                  MainThread.BeginInvokeOnMainThread(async () =>
                  {
                    AppThis.ModeWrite.ModeWriteMain.ChangedLayoutType(true);
                  });
                }
              }
              if (AppThis.Global.GlobalSetup.Data.WriteTextShiftType == AppThis.ModeWrite.ModeWriteConsts.EnKbdShiftType.ShiftLeftUpperRightLower)
              {
                if (b.Data.KeyCode == SharpHook.Native.KeyCode.VcLeftShift)
                {
                  MainThread.BeginInvokeOnMainThread(async () =>
                  {
                    AppThis.ModeWrite.ModeWriteMain.ChangedLayoutType(false, AppThis.ModeWrite.KeyboardGrid.LayoutPrms.EnLayoutPrms.UpperCase);
                  });
                }
                if (b.Data.KeyCode == SharpHook.Native.KeyCode.VcRightShift)
                {
                  MainThread.BeginInvokeOnMainThread(async () =>
                  {
                    AppThis.ModeWrite.ModeWriteMain.ChangedLayoutType(false, AppThis.ModeWrite.KeyboardGrid.LayoutPrms.EnLayoutPrms.LowerCase);
                  });
                }
              }
              if (AppThis.Global.GlobalSetup.Data.WriteTextShiftType == AppThis.ModeWrite.ModeWriteConsts.EnKbdShiftType.ShiftLeftLowerRightUpper)
              {
                if (b.Data.KeyCode == SharpHook.Native.KeyCode.VcLeftShift)
                {
                  MainThread.BeginInvokeOnMainThread(async () =>
                  {
                    AppThis.ModeWrite.ModeWriteMain.ChangedLayoutType(false, AppThis.ModeWrite.KeyboardGrid.LayoutPrms.EnLayoutPrms.LowerCase);
                  });
                }
                if (b.Data.KeyCode == SharpHook.Native.KeyCode.VcRightShift)
                {
                  MainThread.BeginInvokeOnMainThread(async () =>
                  {
                    AppThis.ModeWrite.ModeWriteMain.ChangedLayoutType(false, AppThis.ModeWrite.KeyboardGrid.LayoutPrms.EnLayoutPrms.UpperCase);
                  });
                }
              }
            }
            if (action != AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.None)
            {
              MainThread.BeginInvokeOnMainThread(async () =>
              {
                if (((action & AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.MaskLayout) != 0))
                  AppThis.ModeWrite.ModeWriteMain.ChangedLayoutName(action.ToString());
                else
                  await guiModeWrite.KeyboardActionDefault(action);
              });
            }
          }
          if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._SpecKey) && AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Write)
          {
            var action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.None;
            switch (b.Data.KeyCode)
            {
              case SharpHook.Native.KeyCode.VcF1: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.KeyboardLayoutA; break;
              case SharpHook.Native.KeyCode.VcF2: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.KeyboardLayoutB; break;
              case SharpHook.Native.KeyCode.VcF3: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.KeyboardLayoutC; break;
              case SharpHook.Native.KeyCode.VcF4: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.KeyboardLayoutD; break;
              case SharpHook.Native.KeyCode.VcF5: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.KeyboardLayoutNext; break;
              case SharpHook.Native.KeyCode.VcF9: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.Speek; break;
              case SharpHook.Native.KeyCode.VcF10: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.Abbreviation; break;
              case SharpHook.Native.KeyCode.VcF11: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.ClearAll; break;
              case SharpHook.Native.KeyCode.VcF12: action = AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.ClipBoard; break;
            }
            if (action != AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.None)
            {
              MainThread.BeginInvokeOnMainThread(async () =>
              {
                if (((action & AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.MaskLayout) != 0))
                  AppThis.ModeWrite.ModeWriteMain.ChangedLayoutName(action.ToString());
                else
                  await guiModeWrite.KeyboardActionDefault(action);
              });
            }
          }

          if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._ExtDev))
          {
            AppThis.Global.GlobalConsts.EnExtControl control = AppThis.Global.GlobalConsts.EnExtControl.None;
            switch (b.Data.KeyCode)
            {
              case SharpHook.Native.KeyCode.VcNumPad8: control = AppThis.Global.GlobalConsts.EnExtControl.InUp; break;
              case SharpHook.Native.KeyCode.VcNumPad2: control = AppThis.Global.GlobalConsts.EnExtControl.InDown; break;
              case SharpHook.Native.KeyCode.VcNumPad4: control = AppThis.Global.GlobalConsts.EnExtControl.InLeft; break;
              case SharpHook.Native.KeyCode.VcNumPad6: control = AppThis.Global.GlobalConsts.EnExtControl.InRight; break;
              case SharpHook.Native.KeyCode.VcNumPadEnter: control = AppThis.Global.GlobalConsts.EnExtControl.InHit; break;
              case SharpHook.Native.KeyCode.VcNumPadAdd: control = AppThis.Global.GlobalConsts.EnExtControl.InEsc; break;
              case SharpHook.Native.KeyCode.VcNumPadSubtract: control = AppThis.Global.GlobalConsts.EnExtControl.InHome; break;
              case SharpHook.Native.KeyCode.VcNumPadMultiply: control = AppThis.Global.GlobalConsts.EnExtControl.InNext; break;
            }
            if (control != AppThis.Global.GlobalConsts.EnExtControl.None)
            {
              MainThread.BeginInvokeOnMainThread(() =>
              {
                ExtControl(control);
              });
            }
          }

        };
        AppThis.Global.GlobalStatic.hook.KeyTyped += async (a, b) =>
        {
          if (!AppThis.Global.GlobalStatic.AppActive) return;
          if (!AppThis.Global.GlobalStatic.AppActivationState) return;
          if (!(AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Write)) return;
          if (!AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._NormKeys)) return;
          if (b.Data.KeyChar < ' ') return;

          var keyStrIn = b.Data.KeyChar.ToString();
          AppThis.ModeWrite.KeyboardGridKey? keyClass = null;
          if (AppThis.Global.GlobalSetup.Data.WriteTextUpperFromKbd)
          {
            keyClass = AppThis.ModeWrite.ModeWriteMain.FindKeyboardKey(keyStrIn, AppThis.ModeWrite.ModeWriteMain.kbdLayoutAct);

            if (keyClass == null)
            {
              string? findStr = null;
              bool find = false;
              if (keyStrIn != keyStrIn.ToUpper())
              {
                findStr = keyStrIn.ToUpper();
                find = true;
              }
              else
              if (keyStrIn != keyStrIn.ToLower())
              {
                findStr = keyStrIn.ToLower();
                find = true;
              }
              if (find)
                keyClass = AppThis.ModeWrite.ModeWriteMain.FindKeyboardKey(findStr, AppThis.ModeWrite.ModeWriteMain.kbdLayoutAct);
              if (keyClass == null)
                keyClass = AppThis.ModeWrite.ModeWriteMain.FindKeyboardKey(keyStrIn);
            }
          }
          else
          {
            keyClass = AppThis.ModeWrite.ModeWriteMain.FindKeyboardKey(keyStrIn);
          }
          MainThread.BeginInvokeOnMainThread(async () =>
          {
            if (keyClass != null)
              await guiModeWrite.KeyboardAction(keyClass, AppThis.Global.GlobalSetup.Data.WriteTextColorFromKbd ? null : Colors.Black);
            else
              await guiModeWrite.KeyboardActionDefault(AppThis.ModeWrite.ModeWriteConsts.EnKbdAction.Text, keyStrIn, Colors.Black);
          });
        };

        AppThis.ModeSentences.ModeSentsMain.modeSentsContent = guiModeSents;
        AppThis.ModePictures.ModePictsMain.modePictsContent = guiModePicts;
      }
      #region XUtils.AppUtils.AppDataConsts.AppInitState = XUtils.AppUtils.AppDataConsts.EnAppInitState.Intro
      if (XUtils.AppUtils.AppDataConsts.AppInitState == XUtils.AppUtils.AppDataConsts.EnAppInitState.Intro)
      {
        AppThis.Global.GlobalConsts.Init();
        AppThis.Global.GlobalSetup.Load();
        AppThis.Global.GlobalSetup.Init();
        await AppThis.Global.GlobalStatic.AppInit();
        AppThis.Global.GlobalStatic.Mode = AppThis.Global.GlobalSetup.Data.AppModeStartUp;
        AppThis.Global.GlobalStatic.mainPage = this;

        Utils.HomeAssistantUtils.Init(Path.Combine(AppThis.Global.GlobalStatic.dirAppDataBase, "homeassistant"));
        Utils.HomeAssistantUtils.Enable = AppThis.Global.GlobalSetup.Data.OthersHomeAssistEnable;

        XUtils.Resources.FontSizeUtils.SetParams(XUtils.Resources.FontSizeUtils.EnumTextSize.Default, 30);

        if (!await XUtils.Others.TextToSpeech.Init(XUtils.Others.TextToSpeech.EnLangType.CZ))
          await DisplayAlert("!!! Upozornění !!!", "Nebyl nalezen CZ (český) hlas!", "OK");
        if (!AppThis.Global.GlobalSetup.Data.AppSpeakIntro)
        {
          if (AppThis.Global.GlobalSetup.Data.AppIntroTimeOut)
          {

            try
            {
              await Task.Delay(TimeSpan.FromSeconds(5), introCancelToken.Token);
            }
            catch (TaskCanceledException)
            {
              return;
            }
            IntroOnTapped(null, null);
          }
        }
        else
        {
          await Task.Delay(200);
          await XUtils.Others.TextToSpeech.Speech("I když nemluvím, tak se domluvím. Používám můj druhý hlas.");
          if (AppThis.Global.GlobalSetup.Data.AppIntroTimeOut && (XUtils.AppUtils.AppDataConsts.AppInitState != XUtils.AppUtils.AppDataConsts.EnAppInitState.Run))
            IntroOnTapped(null, null);
        }
        return;
      }
      #endregion "XUtils.AppUtils.AppDataConsts.AppInitState = XUtils.AppUtils.AppDataConsts.EnAppInitState.Intro"
      #region XUtils.AppUtils.AppDataConsts.AppInitState = XUtils.AppUtils.AppDataConsts.EnAppInitState.Run
      if (XUtils.AppUtils.AppDataConsts.AppInitState == XUtils.AppUtils.AppDataConsts.EnAppInitState.Run)
      {
        AppThis.Global.GlobalStatic.AppActivationState = XUtils.Security.SecurityUtils.ActivationCheck().Item1;
        AppThis.Global.GlobalStatic.AppActivationState = true;
        if (!AppThis.Global.GlobalStatic.AppActivationState)
          await DisplayAlert("!!! Upozornění !!!", "Aplikace není aktivována!\nPřejděte do nastavení a aktivujte aplikaci!", "OK");

        bHeaderSents.IsEnabled = bHeaderPicts.IsEnabled = bHeaderWords.IsEnabled = bHeaderWrite.IsEnabled = bHeaderGests.IsEnabled = bHeaderDraw.IsEnabled = AppThis.Global.GlobalStatic.AppActivationState;

        this.Resources["HeaderFontSizeValue"] = AppThis.Global.GlobalSetup.Data.AppHeaderFontSize;
        this.Resources["KeyboardKeySizeValue"] = AppThis.Global.GlobalSetup.Data.WriteKeySize;

        XUtils.ControlsExt.RichTextBox.RichTextBoxDraw.Init();
        XUtils.ControlsExt.RichTextBox.RichTextBoxWork.AllTextBlack = !AppThis.Global.GlobalSetup.Data.WriteTextColorFromKbd;
        XUtils.ControlsExt.RichTextBox.RichTextBoxDraw.SelectType = AppThis.Global.GlobalSetup.Data.WriteTextSelectType;

        await guiModeSents.Init();
        await guiModePicts.Init(gGlobal.Height);
        await guiModeWords.Init(gGlobal.Height);
        await guiModeWrite.Init();
        await guiModeGests.Init();

        timer.Interval = TimeSpan.FromMilliseconds(AppThis.Global.GlobalSetup.Data.ExtControlVrtNextPeriod * 1000);
        SetMode(AppThis.Global.GlobalStatic.Mode | AppThis.Global.GlobalConsts.EnMode.ReDraw, true);
        await GlobalCommun.ExtDevEnable();
        this.HeaderOnSizeChanged(null, null);
      }
      #endregion "XUtils.AppUtils.AppDataConsts.AppInitState = XUtils.AppUtils.AppDataConsts.EnAppInitState.Run"
    }

    #region OnDisappearing ...
    protected override async void OnDisappearing()
    {
      base.OnDisappearing();
      timer.Stop();

      await GlobalCommun.ExtDevDisable();
    }
    #endregion "OnDisappearing ..."

    #region HeaderOn ...
    public enum EnHeaderActionType
    {
      None,
      Text,
      Speak,
      Audio,
      Video
    }
    public enum EnHeaderActionDone
    {
      None,
      Start,
      Failed,
      Stop,
      Finish
    }

    #region HeaderOnSizeChanged
    void HeaderOnSizeChanged(object? sender, EventArgs e)
    {
      bHeaderSents.IsVisible = AppThis.Global.GlobalSetup.Data.SentsModeEnable;
      bHeaderPicts.IsVisible = AppThis.Global.GlobalSetup.Data.PictsModeEnable;
      bHeaderWords.IsVisible = AppThis.Global.GlobalSetup.Data.WordsModeEnable;
      bHeaderWrite.IsVisible = AppThis.Global.GlobalSetup.Data.WriteModeEnable;
      bHeaderGests.IsVisible = AppThis.Global.GlobalSetup.Data.GestsModeEnable;
      bHeaderDraw.IsVisible = AppThis.Global.GlobalSetup.Data.DrawModeEnable;

      var wCol = new List<int>();
      foreach (var itm in gHeader.Children)
        if (itm is Border bor)
          if (bor.Content is Label lab)
            wCol.Add(bor.IsVisible ? lab.FormattedText.Spans[0].Text.Length : 0);
      wCol.Add("Nast".Length);
      var wSum = wCol.Sum();
      for (int i = 0; i < wCol.Count - 1; i++)
      {
        if (wCol[i] == 0)
          gHeader.ColumnDefinitions[i].Width = new GridLength(0, GridUnitType.Absolute);
        else
          gHeader.ColumnDefinitions[i].Width = new GridLength(((double)wCol[i] / wSum) * 100, GridUnitType.Star);
      }
      gHeader.ColumnDefinitions[6].Width = new GridLength(((double)wCol[wCol.Count - 1] / wSum) * 100, GridUnitType.Star);
    }
    #endregion "HeaderOnSizeChanged"
    #region bHeaderPics_SizeChanged
    void bHeaderPics_SizeChanged(object? sender, EventArgs e)
    {
      bHeaderSet.HeightRequest = ((Border)sender).Height;
    }
    #endregion "bHeaderPics_SizeChanged"

    #region IntroOnTapped
    CancellationTokenSource introCancelToken = new CancellationTokenSource();
    async void IntroOnTapped(object? sender, TappedEventArgs? e)
    {
      var idStr = sender == null ? "Intro" : ((Microsoft.Maui.Controls.Shapes.Rectangle)sender).ClassId;
      if (idStr == "Intro")
      {
        XUtils.Others.TextToSpeech.Stop();
        introCancelToken.Cancel();
        gIntro.IsVisible = false;
        XUtils.AppUtils.AppDataConsts.AppInitState = XUtils.AppUtils.AppDataConsts.EnAppInitState.Run;
        await MyAppearing();
      }
      if (idStr == "Link")
      {
        await Browser.Default.OpenAsync("http://apps.example/hlavni.html");
      }
    }
    #endregion "IntroOnTapped"

    #region ExtControl
    private bool extModeBrowse;
    public async void ExtControl(AppThis.Global.GlobalConsts.EnExtControl action)
    {
      if (this.headerAction != EnHeaderActionType.None)
      {
        if (action == AppThis.Global.GlobalConsts.EnExtControl.InHit)
          HeaderInfoOnTapped(null, null);
        return;
      }
      if (!this.extModeBrowse)
      {
        var finish = false;
        switch (this.modeLast)
        {
          case AppThis.Global.GlobalConsts.EnMode.Sents: finish = await guiModeSents.ExtControl(action); break;
          case AppThis.Global.GlobalConsts.EnMode.Write: finish = await guiModeWrite.ExtControl(action); break;
        }
        if (finish)
        {
          SetMode(AppThis.Global.GlobalConsts.EnMode.ThisOut);
          this.extModeBrowse = true;
        }
      }
      else
      {
        if (action != AppThis.Global.GlobalConsts.EnExtControl.InHit)
        {
          var mode = AppThis.Global.GlobalConsts.EnMode.Next;
          if (((action & AppThis.Global.GlobalConsts.EnExtControl.InDirMask) == AppThis.Global.GlobalConsts.EnExtControl.InLeft) ||
             ((action & AppThis.Global.GlobalConsts.EnExtControl.InDirMask) == AppThis.Global.GlobalConsts.EnExtControl.InDown))
            mode = AppThis.Global.GlobalConsts.EnMode.Prev;
          SetMode(mode);
        }
        else
        {
          if ((AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Sents) || (AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Write))
          {
            SetMode(AppThis.Global.GlobalConsts.EnMode.ThisIn);
            this.extModeBrowse = false;
          }
        }
      }
    }
    #endregion "ExtControl"
    #region HeaderOnTapped ...

    #region HeaderModeOnTapped
    void HeaderModeOnTapped(object? sender, TappedEventArgs e)
    {
      var mode = Enum.Parse<AppThis.Global.GlobalConsts.EnMode>(((VisualElement)sender).ClassId);
      SetMode(mode);
    }
    #endregion "HeaderModeOnTapped"
    #region HeaderSetOnTapped
    async void HeaderSetOnTapped(object? sender, TappedEventArgs e)
    {
      await Application.Current.MainPage.Navigation.PushAsync(new PageSettings());
    }
    #endregion "HeaderSetOnTapped"

    #endregion "HeaderOnTapped ..."
    #region SetMode ...
    private AppThis.Global.GlobalConsts.EnMode modeLast;
    private async void SetMode(AppThis.Global.GlobalConsts.EnMode mode, bool init = false)
    {
      if (!AppThis.Global.GlobalStatic.AppActivationState) return;
      #region Variables
      AppThis.Global.GlobalConsts.EnMode modeIn = mode;
      var headerActColor = Microsoft.Maui.Graphics.Color.FromRgb(180, 180, 250);
      if ((mode == AppThis.Global.GlobalConsts.EnMode.Prev) || (mode == AppThis.Global.GlobalConsts.EnMode.Next) || (mode == AppThis.Global.GlobalConsts.EnMode.ThisOut))
        headerActColor = Microsoft.Maui.Graphics.Color.FromRgb(180, 250, 180);
      var modeOut = AppThis.Global.GlobalStatic.Mode;

      if (mode == AppThis.Global.GlobalConsts.EnMode.Prev)
      {
        if ((int)AppThis.Global.GlobalStatic.Mode > (int)AppThis.Global.GlobalConsts.EnMode.Sents)
          mode = (AppThis.Global.GlobalConsts.EnMode)((int)AppThis.Global.GlobalStatic.Mode - 1);
      }
      else
      {
        if (mode == AppThis.Global.GlobalConsts.EnMode.Next)
        {
          if ((int)AppThis.Global.GlobalStatic.Mode < (int)AppThis.Global.GlobalConsts.EnMode.Write)
            mode = (AppThis.Global.GlobalConsts.EnMode)((int)AppThis.Global.GlobalStatic.Mode + 1);
          else
            if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._ExtDev) && AppThis.Global.GlobalSetup.Data.ExtControlUseRound)
              mode = AppThis.Global.GlobalConsts.EnMode.Sents;
        }
      }
      if (mode == AppThis.Global.GlobalConsts.EnMode.ThisOut)
      {
        mode = AppThis.Global.GlobalStatic.Mode;
        modeOut = AppThis.Global.GlobalConsts.EnMode.None;
      }
      if (mode == AppThis.Global.GlobalConsts.EnMode.ThisIn)
      {
        mode = modeLast;
        modeOut = AppThis.Global.GlobalConsts.EnMode.None;
      }
      if (mode.HasFlag(AppThis.Global.GlobalConsts.EnMode.ReDraw))
      {
        modeOut = AppThis.Global.GlobalConsts.EnMode.None;
        mode -= AppThis.Global.GlobalConsts.EnMode.ReDraw;
      }
      if (mode <= AppThis.Global.GlobalConsts.EnMode.Draw)
      {
        AppThis.Global.GlobalStatic.Mode = mode;
      }
      #endregion "Variables"

      switch (mode)
      {
        case AppThis.Global.GlobalConsts.EnMode.Sents:
          if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._ExtDev))
          {
            if (modeIn == AppThis.Global.GlobalConsts.EnMode.ThisIn) guiModeSents.Focus(true);
            if (modeIn == AppThis.Global.GlobalConsts.EnMode.ThisOut) guiModeSents.Focus(false);
          }
          if ((modeIn != AppThis.Global.GlobalConsts.EnMode.Prev) &&
              (modeIn != AppThis.Global.GlobalConsts.EnMode.Next) &&
              (modeIn != AppThis.Global.GlobalConsts.EnMode.ThisOut))
          {
            if (guiModeSents.IsVisible && !init)
            {
              guiModeSents.ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme, true);
            }
            if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._ExtDev) && 
                AppThis.Global.GlobalSetup.Data.ExtControlVrtNextPeriod > 0 && 
                !timer.IsRunning)
              timer.Start();
          }
          break;
        case AppThis.Global.GlobalConsts.EnMode.Picts:
            if ((modeIn != AppThis.Global.GlobalConsts.EnMode.Prev) && 
                (modeIn != AppThis.Global.GlobalConsts.EnMode.Next) && 
                (modeIn != AppThis.Global.GlobalConsts.EnMode.ThisOut) && 
                guiModePicts.IsVisible && !init)
              guiModePicts.ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme);
          break;
        case AppThis.Global.GlobalConsts.EnMode.Words:
            if ((modeIn != AppThis.Global.GlobalConsts.EnMode.Prev) && 
                (modeIn != AppThis.Global.GlobalConsts.EnMode.Next) && 
                (modeIn != AppThis.Global.GlobalConsts.EnMode.ThisOut) && 
                guiModeWords.IsVisible && !init)
              guiModeWords.ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme);
          break;
        case AppThis.Global.GlobalConsts.EnMode.Write:
          if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._ExtDev))
          {
            if (modeIn == AppThis.Global.GlobalConsts.EnMode.ThisIn) guiModeWrite.Focus(true);
            if (modeIn == AppThis.Global.GlobalConsts.EnMode.ThisOut) guiModeWrite.Focus(false);
          }
            if ((modeIn != AppThis.Global.GlobalConsts.EnMode.Prev) && 
                (modeIn != AppThis.Global.GlobalConsts.EnMode.Next) && 
                (modeIn != AppThis.Global.GlobalConsts.EnMode.ThisOut) &&
                AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._ExtDev) &&
                AppThis.Global.GlobalSetup.Data.ExtControlVrtNextPeriod > 0 &&
                !timer.IsRunning)
              timer.Start();
            break;
        case AppThis.Global.GlobalConsts.EnMode.Gests:
            if (guiModeGests.IsVisible && !init) guiModeGests.ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme);
          break;
      }
      if (AppThis.Global.GlobalStatic.Mode != modeOut)
      {
        guiModePicts.IsVisible = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Picts;
        guiModeSents.IsVisible = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Sents;
        guiModeWords.IsVisible = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Words;
        guiModeWrite.IsVisible = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Write;
        guiModeGests.IsVisible = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Gests;
        guiModeDraw.IsVisible = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Draw;

        bHeaderPicts.BackgroundColor = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Picts ? headerActColor : Colors.Transparent;
        bHeaderSents.BackgroundColor = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Sents ? headerActColor : Colors.Transparent;
        bHeaderWords.BackgroundColor = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Words ? headerActColor : Colors.Transparent;
        bHeaderWrite.BackgroundColor = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Write ? headerActColor : Colors.Transparent;
        bHeaderGests.BackgroundColor = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Gests ? headerActColor : Colors.Transparent;
        bHeaderDraw.BackgroundColor = AppThis.Global.GlobalStatic.Mode == AppThis.Global.GlobalConsts.EnMode.Draw ? headerActColor : Colors.Transparent;
      }

      modeLast = AppThis.Global.GlobalStatic.Mode;
    }
    #endregion "SetMode"

    #region public bool ShiftActive
    public bool ShiftActive {
      set
      {
        lHeaderWrite.TextColor = value ? Microsoft.Maui.Graphics.Colors.Red : Microsoft.Maui.Graphics.Colors.Black;
      }
    }
    #endregion "public bool ShiftActive"

    #region HeaderAct ...
    private EnHeaderActionType headerAction;
    #region HeaderActTextOrSpeak
    public async Task HeaderActTextOrSpeak(EnHeaderActionType action, string? textStr = null, string? speakStr = null)
    {
      headerAction = action;
      if (timer != null && timer.IsRunning) timer.Stop();
      gHeaderOverInfo.IsVisible = gBlocked.IsVisible = true;
      lHeaderOverInfo.FormattedText.Spans[0].Text = lHeaderOverInfo.FormattedText.Spans[4].Text = " !!! ";
      lHeaderOverInfo.FormattedText.Spans[1].Text = textStr;
      lHeaderOverInfo.FormattedText.Spans[2].Text = lHeaderOverInfo.FormattedText.Spans[3].Text = String.Empty;
      switch (action)
      {
        case EnHeaderActionType.Text:
          await XUtils.Others.TaskWaitUtils.Delay(TimeSpan.FromSeconds(5));
          break;
        case EnHeaderActionType.Speak:
          await XUtils.Others.TextToSpeech.Speech(speakStr);
          break;
      }
      if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._ExtDev) && 
          AppThis.Global.GlobalSetup.Data.ExtControlVrtNextPeriod > 0 &&
          timer != null)
        timer.Start();
      lHeaderOverInfo.FormattedText.Spans[0].Text = lHeaderOverInfo.FormattedText.Spans[1].Text = lHeaderOverInfo.FormattedText.Spans[2].Text = lHeaderOverInfo.FormattedText.Spans[3].Text = lHeaderOverInfo.FormattedText.Spans[4].Text = String.Empty;
      gHeaderOverInfo.IsVisible = gBlocked.IsVisible = false;
      headerAction = EnHeaderActionType.None;
    }

    #endregion "HeaderActTextOrSpeak"
    #region ExtraActionPictPlay ...

    public bool ExtraActionVideoAudio(string extraAction, string extraPrms, Utils.UtilsThemeGroupItem ThemeGroupItem)
    {
      switch (extraAction)
      {
        case "VideoWeb":
        case "AudioWeb":
          {
            var path = Utils.UtilsFiles01.GetPrmByName(extraPrms, "Path");
            AppThis.Global.GlobalStatic.mainPage.HeaderActAudioOrVideoStart(extraAction == "VideoWeb" ? EnHeaderActionType.Video : EnHeaderActionType.Audio, CommunityToolkit.Maui.Views.MediaSource.FromUri(path), Path.GetFileNameWithoutExtension(path));
          }
          break;
        case "VideoLocal":
        case "AudioLocal":
          {
            var path = Utils.UtilsFiles01.GetPrmByName(extraPrms, "Path");
            AppThis.Global.GlobalStatic.mainPage.HeaderActAudioOrVideoStart(extraAction == "VideoLocal" ? EnHeaderActionType.Video : EnHeaderActionType.Audio, CommunityToolkit.Maui.Views.MediaSource.FromFile(path), Path.GetFileNameWithoutExtension(path));
          }
          break;
        case "VideoData":
        case "AudioData":
          {
            if (Utils.UtilsFilesData.TargetOpen(Path.Combine(AppThis.Global.GlobalStatic.dirAppDataBase, "tasks", ThemeGroupItem == AppThis.ModePictures.ModePictsMain.ThemeGroupItem ? "picts" : "sents"), ThemeGroupItem.ThemeValues[ThemeGroupItem.ThemeActive].TargetName, Path.Combine(AppThis.Global.GlobalStatic.dirAppDataBase, "temp")))
            {
              var path = Utils.UtilsFiles01.GetPrmByName(extraPrms, "Path");
              AppThis.Global.GlobalStatic.mainPage.HeaderActAudioOrVideoStart(extraAction == "VideoData" ? EnHeaderActionType.Video : EnHeaderActionType.Audio, Utils.UtilsFilesData.TargetReadMediaSource(path), Path.GetFileNameWithoutExtension(path));
              Utils.UtilsFilesData.TargetClose(false);
            }
          }
          break;
        default:
          return false;
      }
      return true;
    }

    public void HeaderActAudioOrVideoStart(EnHeaderActionType action, CommunityToolkit.Maui.Views.MediaSource mediaSource, string fileInfoStr)
    {
      headerAction = action;
      if (timer != null && timer.IsRunning) timer.Stop();
      gHeaderOverInfo.IsVisible = gBlocked.IsVisible = true;

      lHeaderOverInfo.FormattedText.Spans[0].Text = lHeaderOverInfo.FormattedText.Spans[4].Text = " !!! ";
      lHeaderOverInfo.FormattedText.Spans[1].Text = "Otevirani souboru (" + fileInfoStr + ")";
      lHeaderOverInfo.FormattedText.Spans[2].Text = lHeaderOverInfo.FormattedText.Spans[3].Text = String.Empty;

      switch (action)
      {
        case EnHeaderActionType.Audio:
          mePlay.Source = mediaSource;
          mePlay.IsVisible = false;
          break;
        case EnHeaderActionType.Video:
          mePlay.Source = mediaSource;
          mePlay.IsVisible = true;
          break;
      }
    }
    public void HeaderActAudioOrVideoEnd(EnHeaderActionDone done)
    {
      switch (done)
      {
        case EnHeaderActionDone.Start:
          lHeaderOverInfo.FormattedText.Spans[1].Text = "Zastavit prehravani";
          return;
        case EnHeaderActionDone.Failed:
          lHeaderOverInfo.FormattedText.Spans[2].Text = " => Selhalo";
          break;
        case EnHeaderActionDone.Stop:
          if (mePlay.CurrentState == CommunityToolkit.Maui.Core.Primitives.MediaElementState.Playing)
            mePlay.Stop();
          break;
        case EnHeaderActionDone.Finish:
          if (mePlay.CurrentState == CommunityToolkit.Maui.Core.Primitives.MediaElementState.Playing)
            mePlay.Stop();
          break;
      }
      lHeaderOverInfo.FormattedText.Spans[0].Text = lHeaderOverInfo.FormattedText.Spans[1].Text = lHeaderOverInfo.FormattedText.Spans[2].Text = lHeaderOverInfo.FormattedText.Spans[3].Text = lHeaderOverInfo.FormattedText.Spans[4].Text = String.Empty;
      gHeaderOverInfo.IsVisible = gBlocked.IsVisible = mePlay.IsVisible = false;
      if (AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(AppThis.Global.GlobalConsts.EnExtControlType._ExtDev) &&
          AppThis.Global.GlobalSetup.Data.ExtControlVrtNextPeriod > 0 &&
          timer != null)
        timer.Start();
      headerAction = EnHeaderActionType.None;
    }
    void HeaderInfoOnTapped(object? sender, TappedEventArgs e)
    {
      switch (headerAction)
      {
        case EnHeaderActionType.Text:
          XUtils.Others.TaskWaitUtils.Stop();
          break;
        case EnHeaderActionType.Speak:
          XUtils.Others.TextToSpeech.Stop();
          break;
        case EnHeaderActionType.Audio:
        case EnHeaderActionType.Video:
          HeaderActAudioOrVideoEnd(EnHeaderActionDone.Stop);
          break;
      }
    }


    void MediaElement_MediaOpened(object? sender, EventArgs e)
    {
      MainThread.BeginInvokeOnMainThread(() =>
      {
        HeaderActAudioOrVideoEnd(EnHeaderActionDone.Start);
        lHeaderOverInfo.FormattedText.Spans[3].Text = mePlay.Duration.ToString("' / 'mm'm'ss's'");
      });
    }
    void MediaElement_MediaFailed(object? sender, CommunityToolkit.Maui.Core.Primitives.MediaFailedEventArgs e)
    {
      MainThread.BeginInvokeOnMainThread(() =>
      {
        HeaderActAudioOrVideoEnd(EnHeaderActionDone.Failed);
      });
    }
    void MediaElement_MediaEnded(object? sender, EventArgs e)
    {
      MainThread.BeginInvokeOnMainThread(() =>
      {
        HeaderActAudioOrVideoEnd(EnHeaderActionDone.Finish);
      });
    }

    void MediaElement_PositionChanged(object? sender, CommunityToolkit.Maui.Core.Primitives.MediaPositionChangedEventArgs e)
    {
      MainThread.BeginInvokeOnMainThread(() =>
      {
        lHeaderOverInfo.FormattedText.Spans[2].Text = e.Position.ToString("' 'mm'm'ss's'");
      });
    }

    #endregion "ExtraActionPictPlay ..."
    #endregion "HeaderAct ..."
    #endregion "HeaderOn ..."
  }
}
