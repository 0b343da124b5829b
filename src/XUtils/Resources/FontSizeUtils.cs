/*
 * Writes app-wide text sizes and a button height into Application.Current.Resources, from either a
 * named size choice or an explicit number. The enum overload turns the choice into a size and
 * hands it to the numeric overload, which writes three text size steps and the button height.
 * Double.MaxValue serves as a leave-unchanged marker for both arguments. SetLabelHeaderPrms
 * separately stores a single header size.
 */
using System;
using Microsoft.Maui.Controls;
using XUtils.Attributes;

namespace XUtils.Resources
{
    class FontSizeUtils
    {
        public enum EnumTextSize // [None] at first enum item menas not set
        {
            None, [Description( Name = "Výchozí", Description = "Vychozí ze systému")]
            Default, [Description( Name = "Velmi malé", Description = "Velmi malé písmo / text")]
            Micro, [Description( Name = "Malé", Description = "Malé písmo / text")]
            Small, [Description( Name = "Střední", Description = "Střední písmo / text")]
            Medium, [Description( Name = "Velké", Description = "Velké písmo / text")]
            Large, [Description(Name = "Vlastní", Description = "Vlastní nastavení velikosti")]
            Custom,
        }

        public static void SetParams(EnumTextSize fontSizeEnum, Double fontSizeCustom = 0, Double buttonHeightTimes = 2.2f)
        {
            // None (not set) leaves the text size unchanged. Custom skips the lookup and keeps
            // fontSizeCustom.
            if (fontSizeEnum == EnumTextSize.None)
                fontSizeCustom = Double.MaxValue;
            else if (fontSizeEnum != EnumTextSize.Custom)
            {
                // Enum.Parse matches by name, so each member from Default to Large must keep the
                // name of a NamedSize member; None and Custom never reach this call.
                fontSizeCustom = Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), fontSizeEnum.ToString()),
                                    typeof(Label));
            }
            SetParams(fontSizeCustom, buttonHeightTimes);
        }
        /// <summary>
        /// Example: fontSize 14 with buttonHeightTimes 2.2 stores 14, about 14.84 and about 16.8 as
        /// the three text sizes, and about 32.6 as the button height. Any exception is swallowed,
        /// leaving only what was stored before it.
        /// </summary>
        public static void SetParams(Double fontSize, Double buttonHeightTimes)
        {
            try
            {
                if (fontSize != Double.MaxValue)
                {
                    Application.Current.Resources["StyleResTextSizeV1"] = fontSize;
                    Application.Current.Resources["StyleResTextSizeV2"] = fontSize * 1.06f;
                    Application.Current.Resources["StyleResTextSizeV3"] = fontSize * 1.2f;
                }
                // The button height is computed from the text size, so it stays too when that does.
                if (buttonHeightTimes != Double.MaxValue && fontSize != Double.MaxValue)
                {
                    Application.Current.Resources["StyleResButtonHeightV2"] = fontSize * 1.06f * buttonHeightTimes;
                }
            }
            catch { }
        }
        public static void SetLabelHeaderPrms(Int32 fontSize)
        {
            Application.Current.Resources["StyleResInfoHeaderTextSize"] = fontSize;
        }
    }
}
