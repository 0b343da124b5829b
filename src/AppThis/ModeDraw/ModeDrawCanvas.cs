/*
 * Keeps a list of colored strokes and paints them onto a MAUI graphics canvas. AddPoint opens a
 * stroke on touch-down and extends the newest one afterwards. CheckSegments prunes strokes that
 * never moved, and Clear removes all strokes or only the last one. Every method here, Draw
 * included, locks the Segments list before using it.
 */
using Microsoft.Maui.Graphics;

namespace AppThis.ModeDraw;
internal class ModeDrawCanvas : IDrawable
{
    /// <summary>
    /// Index into colors that each new stroke takes; the default 3 selects Black.
    /// </summary>
    public byte ColorIndex { get; set; } = 3;

    public List<SegmentDraw> Segments = [];

    public Microsoft.Maui.Graphics.Color[] colors = [Colors.Red, Colors.Green, Colors.Blue, Colors.Black];

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.FillColor = Colors.White;
        canvas.FillRectangle(dirtyRect);

        lock (Segments)
        {
            // One stroke width from the global setup applies to every segment; only the color
            // changes per segment.
            canvas.StrokeSize = AppThis.Global.GlobalSetup.Data.DrawLineWidth;
            foreach (SegmentDraw segment in Segments)
            {
                canvas.StrokeColor = segment.DrawColor;
                canvas.DrawPath(segment.DrawPath);
            };
        }
    }

    public void AddPoint(bool first, float x, float y)
    {
        lock (Segments)
        {
            if (first)
            {
                SegmentDraw sg = new() { DrawColor = colors[ColorIndex] };
                // The stroke starts at the touch-down point.
                sg.DrawPath.MoveTo(x, y);
                Segments.Add(sg);
            }
            else
            {
                // Points after the first always extend the newest stroke, the one opened by the
                // last touch-down.
                Segments[Segments.Count - 1].DrawPath.LineTo(x, y);
            }
        }
    }

    public void CheckSegments()
    {
        lock (Segments)
        {
            // Walks from the end so that RemoveAt does not shift entries that have not been
            // checked yet.
            int indx = Segments.Count;
            while (--indx >= 0)
            {
                // A touch with no drag leaves only the start point, which is dropped here.
                if (Segments[indx].DrawPath.Count <= 1)
                {
                    Segments.RemoveAt(indx);
                }
            }
        }
    }

    /// <summary>
    /// With all false this removes only the newest stroke, an undo step; on an empty list nothing
    /// happens.
    /// </summary>
    public void Clear(bool all = true)
    {
        lock (Segments)
        {
            if (all)
            {
                Segments.Clear();
            }
            else if (Segments.Count > 0)
            {
                Segments.RemoveAt(Segments.Count - 1);
            }
        }
    }
}

internal class SegmentDraw()
{
    public PathF DrawPath { get; set; } = new PathF();
    public Microsoft.Maui.Graphics.Color DrawColor { get; set; } = Colors.Black;
}
