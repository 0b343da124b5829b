/*
 * Draws the gesture picture scaled to fit the view and overlays each known block as a translucent
 * grey rectangle. LoadImage keeps the picture in a static field and passes its pixel size to
 * ModeGestsMain, whose block coordinates are in picture pixels. Draw maps every block through the
 * same scale, zoom and offset as the image, so the overlay and the picture stay aligned.
 */
using AppThis.Global;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;

namespace AppThis.ModeGestures
{
    class ModeGestsCanvas : IDrawable
    {
        #region interface

        public static void Init()
        {
        }

        public static void LoadImage(string name)
        {
            image = PlatformImage.FromStream(Utils.UtilsFilesData.TargetReadImageStream(name),ImageFormat.Png);
            // CreateGroup reads these sizes for Relative and Matrix values, so the picture must be
            // loaded before those lines.
            ModeGestsMain.pictureWidth = (int)image.Width;
            ModeGestsMain.pictureHeight = (int)image.Height;
        }

        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            if (image != null)
            {
                // The smaller ratio wins, so the whole picture fits. An 800x600 view and a 400x400
                // picture give 2 and 1.5, so scale is 1.5 and the picture is drawn 600x600; with
                // zoom 1, posunScaleX is 100 and posunScaleY is 0, which centers it.
                float scaleX = dirtyRect.Width / image.Width;
                float scaleY = dirtyRect.Height / image.Height;

                scale = Math.Min(scaleX, scaleY);
                posunScaleX = (dirtyRect.Width - image.Width * scale * zoom) / 2;
                posunScaleY = (dirtyRect.Height - image.Height * scale * zoom) / 2;
                // The centering offset plus the posunManual and posunTemp offsets, truncated to
                // int; the blocks below reuse these values.
                posunX = (int)(posunScaleX + posunManualX + posunTempX);
                posunY = (int)(posunScaleY + posunManualY + posunTempY);
            
                canvas.ClipRectangle(dirtyRect);
                canvas.DrawImage(image, posunX, posunY, image.Width * scale * zoom, image.Height * scale * zoom);

                if (ModeGestsMain.blocks.Count > 0)
                {
                    canvas.FillColor = Color.FromArgb("A0AAAAAA");
                    foreach (var item in ModeGestsMain.blocks)
                        canvas.FillRectangle(posunX + item.Rect.X * scale * zoom, posunY + item.Rect.Y * scale * zoom, item.Rect.Width * scale * zoom, item.Rect.Height * scale * zoom);
                }
                // Drops the clip and fill color set above before the canvas is used again.
                canvas.ResetState();
            }
        }

        #endregion

        #region shared

        public float scale = 1;
        public float zoom = 1;

        public static Microsoft.Maui.Graphics.IImage? image;
        public int posunTempX;  
        public int posunTempY;
        public int posunManualX;
        public int posunManualY;
        public float posunScaleX;
        public float posunScaleY;
        public int posunX;
        public int posunY;

        #endregion
    }
}
