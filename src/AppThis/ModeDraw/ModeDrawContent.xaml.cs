/*
 * Turns touch gestures on the gvDraw view into strokes on its ModeDrawCanvas, and handles the
 * color and clear buttons. A touch-down opens a stroke, and moves extend it only while the drawing
 * flag is set. Lifting the finger clears the flag and drops strokes that never moved. Changes to
 * strokes are followed by Invalidate so the view repaints. One tap handler serves the color
 * rectangles and the clear buttons, telling them apart by ClassId.
 */
using Microsoft.Maui.Controls.Shapes;

namespace AppThis.ModeDraw;
public partial class ModeDrawContent : ContentView
{
    public ModeDrawContent()
    {
        InitializeComponent();
        // A null sender skips the tap logic and only sets the margins for the starting color
        // index.
        ModeDrawSelectColorOnTapped(null, null); // default color
    }

    /// <summary>
    /// Lets move events extend a stroke only after a touch-down has opened one.
    /// </summary>
    private bool drawing = false;

    private void OnStartInteraction(object sender, TouchEventArgs e)
    {
        PointF touchPoint = e.Touches.FirstOrDefault();
        drawing = true;
        ((ModeDrawCanvas)gvDraw.Drawable).AddPoint(true, touchPoint.X, touchPoint.Y); // create new
        gvDraw.Invalidate();
    }

    private void OnMoveInteraction(object sender, TouchEventArgs e)
    {
        if (drawing)
        {
            PointF touchPoint = e.Touches.FirstOrDefault();
            ((ModeDrawCanvas)gvDraw.Drawable).AddPoint(false, touchPoint.X, touchPoint.Y);
            gvDraw.Invalidate();
        }
    }

    private void OnEndInteraction(object sender, TouchEventArgs e)
    {
        drawing = false;
        ((ModeDrawCanvas)gvDraw.Drawable).CheckSegments();
    }

    private void ModeDrawSelectColorOnTapped(object? sender, TappedEventArgs? e)
    {
        if (sender != null)
        {
            string classId = ((Rectangle)sender).ClassId!; // "Clear...", "Color0", "Color1", ...
            // ClearAll wipes every stroke; any other id starting with Clear removes only the
            // newest one.
            if (classId.StartsWith("Clear"))
            {
                ((ModeDrawCanvas)gvDraw.Drawable).Clear(classId == "ClearAll");
                gvDraw.Invalidate();
            }
            else
            {
                ((ModeDrawCanvas)gvDraw.Drawable).ColorIndex = byte.Parse(classId.Substring(5, 1));
            }
        }

        // The selected rectangle gets the active margin and the other three get the inactive one.
        rDrawRed.Margin = new Thickness(((ModeDrawCanvas)gvDraw.Drawable).ColorIndex == 0 ? AppThis.Global.GlobalSetup.Data.DrawColorActBorder : AppThis.Global.GlobalSetup.Data.DrawColorNonActBorder);
        rDrawGreen.Margin = new Thickness(((ModeDrawCanvas)gvDraw.Drawable).ColorIndex == 1 ? AppThis.Global.GlobalSetup.Data.DrawColorActBorder : AppThis.Global.GlobalSetup.Data.DrawColorNonActBorder);
        rDrawBlue.Margin = new Thickness(((ModeDrawCanvas)gvDraw.Drawable).ColorIndex == 2 ? AppThis.Global.GlobalSetup.Data.DrawColorActBorder : AppThis.Global.GlobalSetup.Data.DrawColorNonActBorder);
        rDrawBlack.Margin = new Thickness(((ModeDrawCanvas)gvDraw.Drawable).ColorIndex == 3 ? AppThis.Global.GlobalSetup.Data.DrawColorActBorder : AppThis.Global.GlobalSetup.Data.DrawColorNonActBorder);
    }
}
