/*
 * Object model for one keyboard layout file with root element KeyboardLayout. Layout gives the
 * grid size and case flags, Design gives the background, and Keys lists every key with its cell,
 * look and action. Each color is written to XML only as a hex attribute; the matching Color
 * property is XmlIgnore and is set through the hex setter when loading. After deserialization,
 * ModeWriteMain.LoadKeyboard fills the ignored name and grid members with the layout's dictionary
 * key and the MAUI Grid built from it.
 */
namespace AppThis.ModeWrite
{
    [System.Xml.Serialization.XmlRootAttribute("KeyboardLayout")]
    public class KeyboardGrid : KeyboardBase
    {
        /// <summary>
        /// Runtime-only members, not in the XML: LoadKeyboard sets name to the dictionary key (for
        /// example "KeyboardLayoutB") and grid to the view built by CreateLayout, and
        /// ChangedLayoutName and ChangedLayoutType toggle that grid's visibility.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string name;
        [System.Xml.Serialization.XmlIgnore]
        public Microsoft.Maui.Controls.Grid grid;

        /// <summary>
        /// Rows and Columns give the number of equal row and column definitions CreateLayout adds,
        /// so every key position must fall inside them.
        /// </summary>
        public LayoutPrms Layout { get; set; }
        public KbdDesignPrms Design { get; set; }
        /// <summary>
        /// A key's index in this array is its identity at run time: CreateLayout writes it into the
        /// border's ClassId and KeyHit reads the key back by that index.
        /// </summary>
        public KeyboardGridKey[] Keys { get; set; }

        public class LayoutPrms
        {
            [System.Xml.Serialization.XmlAttribute]
            public int Rows { get; set; }
            [System.Xml.Serialization.XmlAttribute]
            public int Columns { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            public EnLayoutPrms Prms { get; set; }

            /// <summary>
            /// ChangedLayoutType shows the layouts whose Prms contain the requested flag, and its
            /// toggle switches between UpperCase and LowerCase.
            /// </summary>
            [Flags]
            public enum EnLayoutPrms
            {
                None = 0x00,
                LowerCase = 0x01,
                UpperCase = 0x02,
                Numeric = 0x04,
            }
        }

        public class KbdDesignPrms
        {
            /// <summary>
            /// XmlSerializer reads and writes this string form; setting it replaces BackColor,
            /// which CreateLayout paints behind the whole grid.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string BackColorHex
            {
                get => XUtils.Xml.SetupColor.GraphicsUtils01.ColorToAsciiHex(BackColor);
                set => BackColor = XUtils.Xml.SetupColor.GraphicsUtils01.AsciiHexToColor(value);
            }
            [System.Xml.Serialization.XmlIgnore]
            public Microsoft.Maui.Graphics.Color BackColor { get; set; } = Microsoft.Maui.Graphics.Colors.Black;
        }
    }


    public class KeyboardGridKey
    {
        public PositionPrms Position { get; set; }
        public KeyDesignPrms Design { get; set; }
        public ActionPrms Action { get; set; }


        /// <summary>
        /// Row and Column are 1-based, since CreateLayout subtracts 1 (Row 1 goes to grid row 0).
        /// ColumnSpan is applied only when it is above 1, so both 0 and 1 mean a single cell.
        /// </summary>
        public class PositionPrms
        {
            [System.Xml.Serialization.XmlAttribute]
            public int Row { get; set; } = 0;
            [System.Xml.Serialization.XmlAttribute]
            public int Column { get; set; } = 0;
            [System.Xml.Serialization.XmlAttribute]
            public int ColumnSpan { get; set; } = 0;
        }

        public class KeyDesignPrms
        {
            [System.Xml.Serialization.XmlAttribute]
            public string BackColorHex
            {
                get => XUtils.Xml.SetupColor.GraphicsUtils01.ColorToAsciiHex(BackColor);
                set => BackColor = XUtils.Xml.SetupColor.GraphicsUtils01.AsciiHexToColor(value);
            }
            /// <summary>
            /// Decides what CreateLayout puts in the key; None produces no view, so the key is left
            /// out of the grid.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public EnKeyType KeyType { get; set; } = EnKeyType.Text;
            [System.Xml.Serialization.XmlAttribute]
            public string TextShow { get; set; } = string.Empty;
            [System.Xml.Serialization.XmlAttribute]
            public string Image { get; set; } = string.Empty;
            [System.Xml.Serialization.XmlIgnore]
            public Microsoft.Maui.Graphics.Color BackColor { get; set; } = Microsoft.Maui.Graphics.Colors.Black;


            /// <summary>
            /// TextAndImage is the two bits together; CreateLayout checks Image first, so a key
            /// with both flags shows only its image.
            /// </summary>
            [System.Flags]
            public enum EnKeyType
            {
                None = 0x00,
                Text = 0x01,
                Image = 0x02,
                TextAndImage = 0x03,
            }
        }

        /// <summary>
        /// Describes what a tap does: KeyHit switches layouts or exits based on KeyAction and
        /// passes any other key to OnKeyEvent.
        /// </summary>
        public class ActionPrms
        {
            [System.Xml.Serialization.XmlAttribute]
            public string TextColorHex
            {
                get => XUtils.Xml.SetupColor.GraphicsUtils01.ColorToAsciiHex(TextColor);
                set => TextColor = XUtils.Xml.SetupColor.GraphicsUtils01.AsciiHexToColor(value);
            }
            [System.Xml.Serialization.XmlAttribute]
            public ModeWriteConsts.EnKbdAction KeyAction { get; set; } = ModeWriteConsts.EnKbdAction.Text;
            /// <summary>
            /// FindKeyboardKey looks up keys by exact match on this string.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string TextOut { get; set; } = string.Empty;
            [System.Xml.Serialization.XmlIgnore]
            public Microsoft.Maui.Graphics.Color TextColor { get; set; } = Microsoft.Maui.Graphics.Colors.Black;

        }
    }
}
