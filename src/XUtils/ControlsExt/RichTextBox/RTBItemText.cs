/*
 * Describes one item in a rich text box, of one of the EnItemType kinds, along with its position,
 * colour, selection and cursor state. ToString appends Text only for the three text kinds.
 */
using Microsoft.Maui.Graphics;

namespace XUtils.ControlsExt.RichTextBox;

internal class RTBItemText {
  public enum EnItemType {
    None,
    TextChar,
    TextSpace,
    TextSent,
    Enter,
  }

  public enum EnCursor {
    None,
    Prev,
    Post
  }

  public RTBItemText(EnItemType type) {
    this.ItemType = type;
  }

  public EnItemType ItemType { get; set; }

  public EnCursor Cursor { get; set; }

  public int PosX { get; set; }

  public Color TextColor { get; set; } = Colors.Black;

  public bool Selected { get; set; }

  public string Text { get; set; }

  public override string ToString() {
    return this.ItemType.ToString() + " / " +
      ((this.ItemType == EnItemType.TextChar) || (this.ItemType == EnItemType.TextSpace) || (this.ItemType == EnItemType.TextSent) ? this.Text : "");
  }
}
