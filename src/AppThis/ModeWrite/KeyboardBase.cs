/*
 * Describes the KeyboardLayout XML root: KbdType and KbdVer are stored as attributes, and
 * EnKbdType names the layout kinds.
 */
namespace AppThis.ModeWrite
{
    [System.Xml.Serialization.XmlRootAttribute("KeyboardLayout")]
    public class KeyboardBase
    {
        [System.Xml.Serialization.XmlAttribute]
        public string KbdType { get; set; } = "";
        [System.Xml.Serialization.XmlAttribute]
        public string KbdVer { get; set; } = "";

        public enum EnKbdType
        {
            None = 0,
            Grid = 1,
            Rows = 2,
        }
    }
}
