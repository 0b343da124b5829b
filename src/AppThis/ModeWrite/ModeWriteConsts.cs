/*
 * Holds the action codes a writing-mode key can carry and the options for switching between lower
 * and upper case, each option with display text in its Description attribute.
 */
using XUtils.Attributes;

namespace AppThis.ModeWrite
{
    public class ModeWriteConsts
    {
        public enum EnKbdAction : ushort
        {
            None = 0x0000,

            Text = 0x0101, // (256+1)
            Shift = 0x0102,
            Enter = 0x0103,

            CursorBack = 0x010b, // (256+11)
            CursorNext = 0x010c,
            CursorUp = 0x010d,
            CursorDown = 0x010e,

            CursorHome = 0x0115, // (256+21)
            CursorEnd = 0x0116,

            ClearLast = 0x011f, // (256+31)
            ClearAll = 0x0120,

            Abbreviation = 0x0133, // (256+51)

            Speek = 0x0097, // (128+23)
            ClipBoard = 0x0098, // (128+24)
            Exit = 0x0099, // (128+25)

            KeyboardLayoutA = 0x02c9, // (512+201)
            KeyboardLayoutB = 0x02ca, // (512+202)
            KeyboardLayoutC = 0x02cb, // (512+203)
            KeyboardLayoutD = 0x02cc, // (512+204)
            KeyboardLayoutE = 0x02cd, // (512+205)
            KeyboardLayoutNext = 0x02ce, // (512+206)

            /// <summary>
            /// Text and editing actions sit at 0x100 plus a small number, layout switches at 0x200
            /// plus a number, and Speek, ClipBoard and Exit below 0x100. So Text 0x0101 &amp;
            /// MaskGui is nonzero, KeyboardLayoutA 0x02c9 &amp; MaskLayout is nonzero while its
            /// &amp; MaskGui is zero, and Speek 0x0097 matches neither mask.
            /// </summary>
            MaskGui = 0x100, // 256
            MaskLayout = 0x200, // 512
        }

        /// <summary>
        /// Lower and upper case are switched not at all, by a CapsLock or Shift toggle, or with the
        /// left and right Shift keys fixed to opposite cases.
        /// </summary>
        public enum EnKbdShiftType
        {
            [Description(Name = "Nepoužívat přepínání malá / velká písmena")]
            None = 0,
            [Description(Name = "'CapsLock' přepínání malá / velká písmena")]
            CapsLockToggle = 1,
            [Description(Name = "'Shift' přepínání malá / velká písmena")]
            ShiftToggle = 2,
            [Description(Name = "'Levý-Shift' malá / 'Pravý-Shift' velká písmena")]
            ShiftLeftLowerRightUpper = 3,
            [Description(Name = "'Levý-Shift' velká / 'Pravý-Shift' malá písmena")]
            ShiftLeftUpperRightLower = 4,
        }
    }
}
