/*
 * Lists the ways selected text can be marked (bold, italic or shadow), each with a Czech display
 * name; None's Description disables it.
 */
using Microsoft.Maui.Graphics;

namespace XUtils.ControlsExt.RichTextBox;

internal class RichTextBoxConsts {
  public enum EnSelectionType {
    [XUtils.Attributes.Description(Enable = false)]
    None,
    [XUtils.Attributes.Description(Name = "Pomocí tučného písma (Bold)")]
    Bold,
    [XUtils.Attributes.Description(Name = "Pomocí nakloněného písma (Italic)")]
    Italic,
    [XUtils.Attributes.Description(Name = "Pomocí stínovaného písma (Shadow)")]
    Shadow
  }
}
