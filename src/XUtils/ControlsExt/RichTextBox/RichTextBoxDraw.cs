using AppThis.Global;
using Microsoft.Maui.Graphics;

namespace XUtils.ControlsExt.RichTextBox;

/// <summary>
/// Draws the items of RichTextBoxWork in rows within the area, with the Write* settings, the
/// selection and the cursor; it keeps where each item was drawn, so a point finds its place in
/// the text.
/// </summary>
public class RichTextBoxDraw : IDrawable {
  [Flags]
  public enum EnReDrawType { None = 0, Format = 1, All = 3 }

  public static EnReDrawType ReDrawType { get; set; } = EnReDrawType.All;
  internal static RichTextBoxConsts.EnSelectionType SelectType { get; set; }
  /// <summary>
  /// Height of one row of text.
  /// </summary>
  public static float vyskaRadku;
  /// <summary>
  /// Measured widths of the characters; charsNew are still to be measured.
  /// </summary>
  public static Dictionary<string, float> charsWidth = new();
  internal static List<RTBItemText> charsNew = new();

  readonly List<(RTBItemText item, float x, float y, float w)> places = new();
  (float x, float y) cursorPos;

  public static void Init() {
    charsWidth.Clear();
    charsNew.Clear();
    ReDrawType = EnReDrawType.All;
  }

  static Microsoft.Maui.Graphics.Font GetFont(bool bold, bool italic) {
    var data = GlobalSetup.Data;
    return new Microsoft.Maui.Graphics.Font(data.WriteTextFont.ToString(), bold || data.WriteTextBold ? FontWeights.Bold : FontWeights.Normal,
                                            italic ? FontStyleType.Italic : FontStyleType.Normal);
  }

  public void Draw(ICanvas canvas, RectF dirtyRect) {
    var data = GlobalSetup.Data;
    var items = RichTextBoxWork.Items;
    var font = GetFont(false, false);
    canvas.Font = font;
    canvas.FontSize = data.WriteTextSize;

    //+++ measuring +++
    if (ReDrawType.HasFlag(EnReDrawType.All)) charsWidth.Clear();
    foreach (var item in charsNew.Concat(items).Where(a => !charsWidth.ContainsKey(a.Text)))
      charsWidth[item.Text] = canvas.GetStringSize(item.Text, font, data.WriteTextSize).Width;
    charsNew.Clear();
    vyskaRadku = canvas.GetStringSize("ĚÝjy", font, data.WriteTextSize).Height;
    ReDrawType = EnReDrawType.None;

    //+++ rows +++
    float left = data.WriteLeftRightEdgeWidth;
    float right = dirtyRect.Width - data.WriteLeftRightEdgeWidth - data.WriteRightBarWidth - data.WriteTextRowLastSpace;
    float rowStep = vyskaRadku + data.WriteTextRowAddSpace;
    float x = left, y = 0;
    places.Clear();
    foreach (var item in items) {
      float w = charsWidth[item.Text] * (item.ItemType == RTBItemText.EnItemType.TextSpace ? data.WriteTextSpaceMultWidth : 1);
      if (x + w > right && x > left) {
        x = left;
        y += rowStep;
      }
      item.PosX = (int)x;
      places.Add((item, x, y, w));
      x += w + data.WriteTextCharAddSpace;
    }

    //+++ painting +++
    canvas.FillColor = Colors.LightGray;
    canvas.FillRectangle(dirtyRect.Width - data.WriteRightBarWidth, 0, data.WriteRightBarWidth, dirtyRect.Height);
    foreach (var (item, ix, iy, w) in places) {
      bool sel = item.Selected && SelectType != RichTextBoxConsts.EnSelectionType.None;
      canvas.Font = GetFont(sel && SelectType == RichTextBoxConsts.EnSelectionType.Bold, sel && SelectType == RichTextBoxConsts.EnSelectionType.Italic);
      if (sel && SelectType == RichTextBoxConsts.EnSelectionType.Shadow) canvas.SetShadow(new SizeF(3, 3), 3, Colors.Gray);
      canvas.FontColor = item.TextColor;
      canvas.DrawString(item.Text, ix, iy, w + data.WriteTextCharAddSpace, vyskaRadku, HorizontalAlignment.Left, VerticalAlignment.Top);
      canvas.SetShadow(SizeF.Zero, 0, null);
    }

    //+++ cursor +++
    var at = places.FirstOrDefault(a => a.item.Cursor != RTBItemText.EnCursor.None);
    cursorPos = at.item == null ? (left, 0) : (at.item.Cursor == RTBItemText.EnCursor.Prev ? at.x : at.x + at.w, at.y);
    canvas.StrokeColor = data.WriteCursorColor.Color;
    canvas.StrokeSize = data.WriteCursorWidth;
    canvas.DrawLine(cursorPos.x, cursorPos.y, cursorPos.x, cursorPos.y + vyskaRadku);
    cursorPos.y += vyskaRadku / 2;
  }

  /// <summary>
  /// Puts the cursor at the place in the text nearest to the point, as the last drawing laid it
  /// out: in the row under y, before the first item whose middle is right of x.
  /// </summary>
  public void SetCursorFromPoint(float x, float y) {
    if (places.Count == 0) {
      RichTextBoxWork.SetCursor(RichTextBoxWork.Items.Count);
      return;
    }
    float rowStep = vyskaRadku + GlobalSetup.Data.WriteTextRowAddSpace;
    float rowY = Math.Clamp((float)Math.Floor(y / rowStep) * rowStep, 0, places[^1].y);
    var row = places.Select((p, i) => (p, i)).Where(a => Math.Abs(a.p.y - rowY) < 0.5f).ToList();
    if (row.Count == 0) return;
    var hit = row.FirstOrDefault(a => x < a.p.x + a.p.w / 2);
    RichTextBoxWork.SetCursor(hit.p.item != null ? hit.i : row[^1].i + 1);
  }

  public (float x, float y) GetCursorPos() {
    return cursorPos;
  }
}
