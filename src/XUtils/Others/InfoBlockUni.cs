using XUtils.Controls;

namespace XUtils.Others;

/// <summary>
/// Writes information blocks into a layout: each block's header, then a row per item with its name
/// and value; a Link value is a HyperlinkLabel.
/// </summary>
public class InfoBlockUni
{
    public static void ShowInfoBlock(bool clear, Layout target, bool framed, params InfoBlockUniData[] blocks)
    {
        if (clear) target.Clear();
        foreach (var block in blocks)
        {
            var layout = new VerticalStackLayout();
            layout.Add(new Label { Text = block.Header, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center });
            foreach (var item in block.Items)
            {
                var align = item.ShowType == InfoBlockUniItem.EnShowType.Center ? TextAlignment.Center : TextAlignment.Start;
                Label value = item.ValueType == InfoBlockUniItem.EnValueType.Link ? new HyperlinkLabel { Url = item.Value } : new Label();
                value.Text = item.Value;
                value.HorizontalTextAlignment = align;
                layout.Add(new Label { Text = item.Name + ":", HorizontalTextAlignment = align });
                layout.Add(value);
            }
            target.Add(framed ? new Border { Content = layout } : layout);
        }
    }
}
