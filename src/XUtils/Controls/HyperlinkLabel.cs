/*
 * A label styled as a blue underlined link. Tapping it opens the address in its bindable Url
 * property through the platform launcher. Url is read when the tap happens, so changing it later
 * changes where the link goes.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using MauiColors = Microsoft.Maui.Graphics.Colors;

namespace XUtils.Controls;
public class HyperlinkLabel : Label {
  public static readonly BindableProperty UrlProperty = BindableProperty.Create(
      propertyName: "Url",
      returnType: typeof(string),
      declaringType: typeof(HyperlinkSpan),
      defaultBindingMode: BindingMode.OneWay);

  public string Url {
    get { return (string)GetValue(UrlProperty); }
    set { SetValue(UrlProperty, value); }
  }

  public HyperlinkLabel() : base() {
    this.TextDecorations = TextDecorations.Underline;
    this.TextColor = MauiColors.Blue;

    // Register tap event
    this.GestureRecognizers.Add(new TapGestureRecognizer() {
      Command = new Command(async () => { await Launcher.OpenAsync(this.Url); })
    });
  }
}
