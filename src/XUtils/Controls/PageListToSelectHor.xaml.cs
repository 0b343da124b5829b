using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Graphics;
using XUtils.ControlsExt.RichTextBox;
#if ANDR_PLAT
using AndroidX.Fragment.App;
#endif
#if ANDR_PLAT || WIN_PLAT
using XUtils.PlatSpec;
#endif

namespace XUtils.Controls;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PageListToSelectHor : ContentPage {
  public delegate Task DelPageControlAction(string action);
  public DelPageControlAction OnPageControlAction = null;

  private bool busy = false;

  public CntViewListUni01 CntViewList { get { return vcluItems; } }

  public bool Busy {
    get { return busy; }
    set { busy = value; UpdateGUI(); }
  }

  public string ActionImageEn { get; set; } = "app_find_en.png";
  public string ActionImageDis { get; set; } = "app_find_dis.png";

  public PageListToSelectHor(List<DataShowItemUni01> prefer = null) {
    this.InitializeComponent();
    if ((prefer != null) && (prefer.Count > 0)) {
      foreach (var item in prefer) vcluItems.dataInOut.Items.Add(item);
    }
  }

  protected override void OnAppearing() {
    base.OnAppearing();
    UpdateGUI();
  }

  private async void ControlOnTapped(object sender, TappedEventArgs e) {
    var action = ((Microsoft.Maui.Controls.ImageButton)sender).ClassId;
    if (this.OnPageControlAction != null) {
      await this.OnPageControlAction(action);
    }
  }

  private void UpdateGUI() {
    ibBack.Source = Microsoft.Maui.Controls.ImageSource.FromFile(busy ? "app_back_dis.png" : "app_back_en.png");
    ibStop.Source = Microsoft.Maui.Controls.ImageSource.FromFile(busy ? "app_stop_en.png" : "app_stop_dis.png");
    ibAction.Source = Microsoft.Maui.Controls.ImageSource.FromFile(busy ? ActionImageDis : ActionImageEn);
  }
}
