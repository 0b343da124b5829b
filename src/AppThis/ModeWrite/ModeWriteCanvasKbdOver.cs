/*
 * A drawable whose Draw paints nothing, so its surface stays empty.
 */
using Microsoft.Maui.Graphics;

namespace AppThis.ModeWrite
{
    class ModeWriteCanvasKbdOver : IDrawable
    {
        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
        }
    }
}
