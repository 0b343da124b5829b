using Microsoft.Maui.Graphics;

namespace XUtils.ControlsExt.RichTextBox;

/// <summary>
/// The text model of the rich text box: one item per character. Exactly one item carries the
/// cursor (Prev = before it, Post = after it); an empty text has none.
/// </summary>
internal class RichTextBoxWork {
  public enum EnDir { Prev, Post }
  public enum EnTextPart { Word, Sentence, All }
  public enum EnAction { AddText, CursorLeft, CursorRight, BackSpace, ClearAll }

  public static bool AllTextBlack { get; set; }

  public static List<RTBItemText> Items { get; } = new();

  public static void Init() {
    Items.Clear();
  }

  /// <summary>
  /// The cursor as an insertion index, 0 .. Items.Count.
  /// </summary>
  public static int GetCursor() {
    int i = Items.FindIndex(a => a.Cursor != RTBItemText.EnCursor.None);
    if (i < 0) return Items.Count;
    return Items[i].Cursor == RTBItemText.EnCursor.Prev ? i : i + 1;
  }

  /// <summary>
  /// Puts the cursor at an insertion index: after the item before it, or before the first item.
  /// </summary>
  public static void SetCursor(int pos) {
    foreach (var item in Items) item.Cursor = RTBItemText.EnCursor.None;
    if (Items.Count == 0) return;
    pos = Math.Clamp(pos, 0, Items.Count);
    if (pos == 0) Items[0].Cursor = RTBItemText.EnCursor.Prev;
    else Items[pos - 1].Cursor = RTBItemText.EnCursor.Post;
  }

  /// <summary>
  /// The index of the first (Prev) or last (Post) item of the word, sentence or whole text that
  /// holds the item at index; -1 when there is no text.
  /// </summary>
  public static int GetIndex(int index, EnDir dir, EnTextPart part) {
    if (Items.Count == 0) return -1;
    int i = Math.Clamp(index, 0, Items.Count - 1);
    switch (part) {
      case EnTextPart.Word:
        if (dir == EnDir.Prev) while (i > 0 && Items[i - 1].ItemType == RTBItemText.EnItemType.TextChar) i--;
        else while (i < Items.Count - 1 && Items[i + 1].ItemType == RTBItemText.EnItemType.TextChar) i++;
        return i;
      case EnTextPart.Sentence:
        if (dir == EnDir.Prev) {
          while (i > 0 && Items[i - 1].ItemType != RTBItemText.EnItemType.TextSent) i--;
          while (i < index && Items[i].ItemType == RTBItemText.EnItemType.TextSpace) i++;
        } else while (i < Items.Count - 1 && Items[i].ItemType != RTBItemText.EnItemType.TextSent) i++;
        return i;
      default:
        return dir == EnDir.Prev ? 0 : Items.Count - 1;
    }
  }

  public static void SelectFromTo(int from, int to) {
    for (int i = 0; i < Items.Count; i++) Items[i].Selected = from >= 0 && i >= from && i <= to;
  }

  public static void UnSelectAll() {
    SelectFromTo(-1, -1);
  }

  public static void Action(EnAction action, string? text = null, Color? color = null) {
    int pos = GetCursor();
    switch (action) {
      case EnAction.AddText:
        foreach (var ch in text ?? string.Empty) {
          var item = CreateRTBItem(ch.ToString(), color ?? Colors.Black);
          if (!RichTextBoxDraw.charsWidth.ContainsKey(item.Text)) RichTextBoxDraw.charsNew.Add(item);
          Items.Insert(pos++, item);
        }
        break;
      case EnAction.CursorLeft:
        pos--;
        break;
      case EnAction.CursorRight:
        pos++;
        break;
      case EnAction.BackSpace:
        if (pos > 0) Items.RemoveAt(--pos);
        break;
      case EnAction.ClearAll:
        Items.Clear();
        break;
    }
    SetCursor(pos);
    RichTextBoxDraw.ReDrawType |= RichTextBoxDraw.EnReDrawType.Format;
  }

  public static string GetAsSimpleText(bool selectedOnly) {
    return string.Concat(Items.Where(a => !selectedOnly || a.Selected).Select(a => a.Text));
  }

  /// <summary>
  /// A space is TextSpace, a sentence end (. ! ?) TextSent, anything else TextChar.
  /// </summary>
  public static RTBItemText CreateRTBItem(string text, Color color) {
    var type = text == " " ? RTBItemText.EnItemType.TextSpace
             : text == "." || text == "!" || text == "?" ? RTBItemText.EnItemType.TextSent
             : RTBItemText.EnItemType.TextChar;
    return new RTBItemText(type) { Text = text, TextColor = AllTextBlack ? Colors.Black : color };
  }
}
