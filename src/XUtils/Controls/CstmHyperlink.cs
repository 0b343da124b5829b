using Microsoft.Maui.Controls;


namespace XUtils.Controls;


public class CstmHyperlink : HyperlinkLabel
{
    /// <summary>
    /// Binary search for the largest font size between 15 and 500 whose measured height fits
    /// Height, to within one point (about nine measurements). If even 15 is too tall, or Height is
    /// still -1 before layout, 15 is kept.
    /// </summary>
    void AutoFontSize()
    {
        double low = 15;
        double heightLow = TextHeightForFontSize(low);

        double high = 500;
        double heightHigh = TextHeightForFontSize(high);

        while (high - low > 1)
        {
            double mid = (low + high) / 2;
            double heightMid = TextHeightForFontSize(mid);

            if (heightMid > this.Height)
            {
                high = mid;
            }
            else
            {
                low = mid;
            }
        }

        this.FontSize = low;
    }

    /// <summary>
    /// Sets FontSize as a side effect, so the final assignment in AutoFontSize decides the size
    /// left.
    /// </summary>
    double TextHeightForFontSize(double fontSize)
    {
        this.FontSize = fontSize;

        // You may have to modify the WidthRequest constraint to match the Label’s allocated width.
        return (this.OnMeasure(this.Width, double.PositiveInfinity)).Request.Height;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        // This method is guaranteed to be called at least once whenever the Label’s allocated width has changed.
        base.OnSizeAllocated(width, height);
        AutoFontSize();
    }



    // Vlastni property pro nastaveni textu:
    public string Text
    {
        get
        {
            return (string)base.GetValue(Microsoft.Maui.Controls.Label.TextProperty);
        }
        set
        {
            base.SetValue(Microsoft.Maui.Controls.Label.TextProperty, value);
            // Refits on every text change, since the fitting size depends on the text.
            AutoFontSize();
        }
    }

}
