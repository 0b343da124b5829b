// Part of the host (the device): a canvas that draws nothing and records what a drawable paints,
// so the screen can be shown as text. Text is measured as 0.6 x the font size a character.
namespace Host;

class RecordingCanvas : ICanvas
{
    public List<string> Lines { get; } = new();
    string Name(Color? c) => c == null ? "none" : c.ToArgbHex();

    public float DisplayScale { get; set; } = 1;
    public float StrokeSize { get; set; } = 1;
    public float MiterLimit { get; set; }
    public Color StrokeColor { get; set; } = Colors.Black;
    public LineCap StrokeLineCap { get; set; }
    public LineJoin StrokeLineJoin { get; set; }
    public float[] StrokeDashPattern { get; set; } = Array.Empty<float>();
    public float StrokeDashOffset { get; set; }
    public Color FillColor { get; set; } = Colors.White;
    public Color FontColor { get; set; } = Colors.Black;
    public IFont Font { get; set; } = Microsoft.Maui.Graphics.Font.Default;
    public float FontSize { get; set; } = 12;
    public float Alpha { get; set; } = 1;
    public bool Antialias { get; set; }
    public BlendMode BlendMode { get; set; }

    public void DrawPath(PathF path) => Lines.Add($"path {Name(StrokeColor)} points={path.Count}");
    public void FillPath(PathF path, WindingMode windingMode) => Lines.Add($"fill-path {Name(FillColor)} points={path.Count}");
    /// <summary>
    /// Clipping, arcs and ellipses record nothing, so they leave no line in the screen text.
    /// </summary>
    public void SubtractFromClip(float x, float y, float width, float height) { }
    public void ClipPath(PathF path, WindingMode windingMode) { }
    public void ClipRectangle(float x, float y, float width, float height) { }
    public void DrawLine(float x1, float y1, float x2, float y2) => Lines.Add($"line {Name(StrokeColor)} {x1:0},{y1:0}-{x2:0},{y2:0}");
    public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, bool clockwise, bool closed) { }
    public void FillArc(float x, float y, float width, float height, float startAngle, float endAngle, bool clockwise) { }
    public void DrawRectangle(float x, float y, float width, float height) => Lines.Add($"rect {Name(StrokeColor)} {x:0},{y:0} {width:0}x{height:0}");
    public void FillRectangle(float x, float y, float width, float height) => Lines.Add($"fill-rect {Name(FillColor)} {x:0},{y:0} {width:0}x{height:0}");
    /// <summary>
    /// The corner radius is dropped, so a rounded rectangle is recorded as a plain one.
    /// </summary>
    public void DrawRoundedRectangle(float x, float y, float width, float height, float cornerRadius) => DrawRectangle(x, y, width, height);
    public void FillRoundedRectangle(float x, float y, float width, float height, float cornerRadius) => FillRectangle(x, y, width, height);
    public void DrawEllipse(float x, float y, float width, float height) { }
    public void FillEllipse(float x, float y, float width, float height) { }
    (int index, float y, string color, string text) lastText = (-1, 0, "", "");

    /// <summary>Strings painted one after another in the same row and colour show as one text.</summary>
    public void DrawString(string value, float x, float y, HorizontalAlignment horizontalAlignment)
    {
        var color = Name(FontColor) + (shadow ? " shadow" : "");
        if (lastText.index == Lines.Count - 1 && lastText.y == y && lastText.color == color)
        {
            lastText.text += value;
            Lines[lastText.index] = $"text \"{lastText.text}\" {color} {Lines[lastText.index].Split(' ')[^1]}";
            return;
        }
        Lines.Add($"text \"{value}\" {color} {x:0},{y:0}");
        lastText = (Lines.Count - 1, y, color, value);
    }
    public void DrawString(string value, float x, float y, float width, float height, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, TextFlow textFlow = TextFlow.ClipBounds, float lineSpacingAdjustment = 0) => DrawString(value, x, y, horizontalAlignment);
    public void DrawText(Microsoft.Maui.Graphics.Text.IAttributedText value, float x, float y, float width, float height) => Lines.Add($"text \"{value.Text}\"");
    /// <summary>
    /// Transforms and saved states are ignored, so recorded coordinates are the ones passed in,
    /// before any rotate, scale or translate.
    /// </summary>
    public void Rotate(float degrees, float x, float y) { }
    public void Rotate(float degrees) { }
    public void Scale(float sx, float sy) { }
    public void Translate(float tx, float ty) { }
    public void ConcatenateTransform(System.Numerics.Matrix3x2 transform) { }
    public void SaveState() { }
    public bool RestoreState() => true;
    public void ResetState() { }
    bool shadow;
    public void SetShadow(SizeF offset, float blur, Color color) => shadow = color != null;
    public void SetFillPaint(Paint paint, RectF rectangle) { }
    public void DrawImage(Microsoft.Maui.Graphics.IImage image, float x, float y, float width, float height) => Lines.Add($"image {x:0},{y:0} {width:0}x{height:0}");
    public SizeF GetStringSize(string value, IFont font, float fontSize) => new(value.Length * fontSize * 0.6f, fontSize * 1.2f);
    public SizeF GetStringSize(string value, IFont font, float fontSize, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment) => GetStringSize(value, font, fontSize);
}
