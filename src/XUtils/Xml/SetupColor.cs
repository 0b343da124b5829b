/*
 * Wraps a MAUI Color so that XmlSerializer stores it as one Value attribute of eight hex digits in
 * alpha, red, green, blue order, converting on each get and set. The Color property itself is not
 * serialized. The nested helpers pack the same ARGB layout into a UInt32 or a hex string and back.
 */
using Microsoft.Maui.Graphics;
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace XUtils.Xml
{
    [XmlRoot("Color")]
    public class SetupColor
    {
        [XmlIgnore]
        public Color Color { get; set; } = Microsoft.Maui.Graphics.Colors.Black;
        public SetupColor() { }
        public SetupColor(Color color)
        {
            Color = color;
        }
        /// <summary>
        /// Each channel is multiplied by 255 and truncated to a byte, so opaque red gives
        /// "FFFF0000". Setting parses through AsciiHexToColor, so an invalid string throws here.
        /// CopyTo passes the color through this string, which keeps 8 bits per channel.
        /// </summary>
        [XmlAttribute("Value")]
        public String Value
        {
            get => GraphicsUtils01.ColorToAsciiHex(Color);
            set => Color = GraphicsUtils01.AsciiHexToColor(value);
        }
        public void CopyTo(SetupColor setupColor)
        {
            setupColor.Value = Value;
        }

        public class GraphicsUtils01
        {
            public static Color UInt32ToColor(UInt32 color)
            {
                return Color.FromRgba((Byte)(color >> 16),
                        (Byte)(color >> 8), (Byte)(color), (Byte)(color >> 24));
            }
            public static UInt32 ColorToUInt32(Color color)
            {
                // Set bits forward order
                return (UInt32)(Byte)(color.Alpha * 255) << 24 |
                        (UInt32)(Byte)(color.Red * 255) << 16 |
                        (UInt32)((Byte)(color.Green * 255)) << 8 |
                        ((Byte)(color.Blue * 255));
            }
            /// <summary>
            /// Missing leading digits mean alpha 0: "FF0000" is read as 0x00FF0000, which gives red
            /// 255, green 0, blue 0 and a fully transparent alpha.
            /// </summary>
            public static Color AsciiHexToColor(String color)
            {
                UInt32 clr = UInt32.Parse(color, NumberStyles.AllowHexSpecifier);
                return Color.FromRgba((Byte)(clr >> 16),
                        (Byte)(clr >> 8), (Byte)clr, (Byte)(clr >> 24));
            }
            public static String ColorToAsciiHex(Color color)
            {
                // Set bits forward order
                return (((UInt32)(Byte)(color.Alpha * 255) << 24) |
                        ((UInt32)(Byte)(color.Red * 255) << 16) |
                        ((UInt32)(Byte)(color.Green * 255) << 8) |
                        (Byte)(color.Blue * 255)).ToString("X8");
            }
        }
    }
}
