/*
 * Finds the largest whole font size at which the text of labels and buttons still fits their
 * current Width and Height, by bisecting and measuring at each step. Every entry overload ends in
 * the range overload, which takes the smallest fit over all elements. It then either restores each
 * element's old size or applies that common size to all of them.
 */
namespace XUtils.Controls;
internal class TextAutoSize {
  /// <summary>
  /// Only the first element gets the sample text, and its own text is put back after the search.
  /// </summary>
  public static int GetMaxFontSize(string maxTextStr, bool setYes = false, params VisualElement[] visElms) {
    string basTextStr = null;
    switch (visElms[0]) {
      case Microsoft.Maui.Controls.Label:
        basTextStr = ((Microsoft.Maui.Controls.Label)visElms[0]).Text;
        ((Microsoft.Maui.Controls.Label)visElms[0]).Text = maxTextStr;
        break;

      case Microsoft.Maui.Controls.Button:
        basTextStr = ((Microsoft.Maui.Controls.Button)visElms[0]).Text;
        ((Microsoft.Maui.Controls.Button)visElms[0]).Text = maxTextStr;
        break;
    }

    int ret = TextAutoSize.GetMaxFontSize(10, 100, setYes, visElms);

    switch (visElms[0]) {
      case Microsoft.Maui.Controls.Label:
        ((Microsoft.Maui.Controls.Label)visElms[0]).Text = basTextStr;
        break;

      case Microsoft.Maui.Controls.Button:
        ((Microsoft.Maui.Controls.Button)visElms[0]).Text = basTextStr;
        break;
    }

    return ret;
  }

  public static int GetMaxFontSize(params VisualElement[] visElms) {
    return TextAutoSize.GetMaxFontSize(10, 100, false, visElms);
  }

  public static int GetMaxFontSize(bool setYes = false, params VisualElement[] visElms) {
    return TextAutoSize.GetMaxFontSize(10, 100, setYes, visElms);
  }

  /// <summary>
  /// Starting from max makes the result the minimum over all elements; an empty array returns max.
  /// </summary>
  public static int GetMaxFontSize(int min = 10, int max = 100, bool setYes = false, params VisualElement[] visElms) {
    int maxFontSize = max;
    int actMaxFontSize = 0;

    foreach (var item in visElms) {
      double fontSizeOld = item is Label label ? label.FontSize : item is Button button ? button.FontSize : 0;
      actMaxFontSize = GetMaxFontSize(item, min, max);
      maxFontSize = Math.Min(maxFontSize, actMaxFontSize);
      // The search leaves the element at its last tried size, so without setYes it gets its own back.
      if (!setYes) SetFontSize(item, fontSizeOld);
    }
    if (setYes) {
      foreach (var item in visElms) SetFontSize(item, maxFontSize);
    }
    return maxFontSize;
  }

  public static int GetMaxFontSize(VisualElement visElm, int min = 10, int max = 100) {
    // With min 10 and max 100 the first try is 55. If that overflows, max becomes 55 and the next
    // try is 32. The loop stops once the bounds are adjacent and returns min, so max is never
    // returned and min is never tested.
    while (max - min > 1) {
      int mid = (min + max) / 2;
      (double width, double height) = TextAutoSize.FontSizeToTextSize(visElm, mid);
      if (width > visElm.Width || height > visElm.Height) {
        max = mid;
      }
      else {
        min = mid;
      }
    }
    return min;
  }

  public static (double width, double height) FontSizeToTextSize(VisualElement visElm, int fontSize) {
    TextAutoSize.SetFontSize(visElm, fontSize);
    // Unlimited space gives the text's natural size, which is then compared against the element's
    // real bounds.
    var measure = visElm.Measure(double.PositiveInfinity, double.PositiveInfinity);
    return (measure.Width, measure.Height);
  }

  /// <summary>
  /// Other element types keep their size, so for them every step measures the same.
  /// </summary>
  private static void SetFontSize(VisualElement visElm, double fontSize) {
    switch (visElm) {
      case Label label:
        label.FontSize = fontSize;
        break;

      case Button button:
        button.FontSize = fontSize;
        break;

      default: break;
    }
  }
}
