/*
 * Wraps a MAUI Color so it can be serialized to XML as one integer attribute. Reading Value packs
 * Color into ARGB bits, using ColorDef when Color is null, and writing Value unpacks them. CopyTo
 * copies only Color, through that int.
 */
using System.Xml.Serialization;

namespace AppThis.Global
{
    /// <summary>
    /// rozšíření Color z Microsoft.Maui.Graphics pro použití v Setup definici XMLu
    /// </summary>
    [XmlRoot("Color")]
    public class SetupColor
    {
        /// <summary>
        /// integer hodnota
        /// </summary>
        [XmlAttribute("Value")]
        public int Value
        {
            get { return GraphicsUtils01.MediaColorToInt32(Color, ColorDef); }
            set { Color = GraphicsUtils01.Int32ToMediaColor(value); }
        }

        /// <summary>
        /// nakopírování do jiného.
        /// </summary>
        /// <param name="setupColor"></param>
        public void CopyTo(SetupColor setupColor)
        {
            setupColor.Value = Value;
        }

        [XmlIgnore]
        public Microsoft.Maui.Graphics.Color Color { get; set; } = Colors.Black;
        [XmlIgnore]
        public Microsoft.Maui.Graphics.Color ColorDef { get; set; } = Colors.Black;

        public class GraphicsUtils01
        {
            public static Microsoft.Maui.Graphics.Color Int32ToMediaColor(int color)
            {
                // The shifts pick out single bytes: 0xFF000000 gives alpha 255 with red, green and
                // blue at 0, which is opaque black.
                return Microsoft.Maui.Graphics.Color.FromRgba((byte)(color >> 16), (byte)(color >> 8), (byte)(color), (byte)(color >> 24));
            }

            public static int MediaColorToInt32(Microsoft.Maui.Graphics.Color color, Microsoft.Maui.Graphics.Color colorDef)
            {
                if (color == null)
                    color = colorDef;
                // Each channel runs from 0 to 1; it is scaled by 255 and truncated to a byte
                // before packing.
                return (byte)(color.Alpha * 255) << 24 | (byte)(color.Red * 255) << 16 | (byte)(color.Green * 255) << 8 | (byte)(color.Blue * 255);
            }
        }
    }
}
