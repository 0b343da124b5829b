/*
 * Holds a two-level list of themes, each with its groups of output items, and turns either level
 * into a vertical stack of tappable labels. Each label's ClassId keeps its zero-based index. The
 * two shared tap handlers turn that index back into a number and pass it to the callback given to
 * CreateThemeGroupList, or call mainPage.ExtControl with InHit for the Back label.
 * SetThemeGroupActive moves the selection, which is stored as ThemeActive plus each theme's own
 * groupActive. ThemeValues must be filled before the group list is built or most selection moves
 * are made, since both index into it.
 */
using AppThis.Global;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;

namespace Utils
{
    public class UtilsThemeGroupItem
    {
        /// <summary>
        /// Chooses which list CreateThemeGroupList builds and which level a tap reports; any value
        /// other than Theme or Group yields an empty layout.
        /// </summary>
        public enum EnThemeGroupItems {
            None, Items, Group, Theme
        }
        public enum EnSetAction
        {
            TotalFirst, First, Prev, Next, This, Name, NameShort
        }
        /// <summary>
        /// The index is zero-based: a position in ThemeValues for Theme, or in the active theme's
        /// groups for Group.
        /// </summary>
        public delegate void DelThemeGroupSelected(EnThemeGroupItems type, int index);

        /// <summary>
        /// One recognizer per level is attached to every label of that level, so the handlers tell
        /// labels apart only by the sender's ClassId.
        /// </summary>
        private TapGestureRecognizer themeGestRecog = new TapGestureRecognizer();
        private TapGestureRecognizer groupGestRecog = new TapGestureRecognizer();
        /// <summary>
        /// Replaced by each CreateThemeGroupList call; while null, taps on item labels do nothing,
        /// though the Back label still works.
        /// </summary>
        public DelThemeGroupSelected OnThemeGroupSelected;

        public List<DataTheme> ThemeValues = new List<DataTheme>();

        public UtilsThemeGroupItem()
        {
            themeGestRecog.Tapped += (s, e) =>
            {
                if ((s as Label).ClassId == "Back")
                {
                    GlobalStatic.mainPage.ExtControl(GlobalConsts.EnExtControl.InHit);
                    return;
                }
                else
                {
                    // ClassId holds the label's index as text: the third theme's label carries "2"
                    // and reports index 2, even when its shown number is 3.
                    Int32 theme = Int32.Parse((s as Label).ClassId);
                    if (OnThemeGroupSelected != null)
                        OnThemeGroupSelected(EnThemeGroupItems.Theme, theme);
                }
            };

            groupGestRecog.Tapped += (s, e) =>
            {
                if ((s as Label).ClassId == "Back")
                {
                    GlobalStatic.mainPage.ExtControl(GlobalConsts.EnExtControl.InHit);
                    return;
                }
                else
                {
                    // The index refers to the groups of the theme that was active when the list
                    // was built.
                    Int32 group = Int32.Parse((s as Label).ClassId);
                    if (OnThemeGroupSelected != null)
                        OnThemeGroupSelected(EnThemeGroupItems.Group, group);
                }
            };
        }
        /// <summary>
        /// Zero-based index into ThemeValues for the selected theme.
        /// </summary>
        public Int32 ThemeActive { get; set; }
        public Boolean IsData { get { return (ThemeValues.Count > 0); } }
        /// <summary>
        /// Drops all themes together with their groups and groupActive values, and points back to
        /// index 0.
        /// </summary>
        public void Reset()
        {
            ThemeActive = 0;
            ThemeValues.Clear();
        }
        /// <summary>
        /// Builds a fresh layout on each call, but reuses the same two recognizers, so labels from
        /// earlier layouts report to the newest callback.
        /// </summary>
        public StackLayout CreateThemeGroupList(EnThemeGroupItems action, Int32 fontSize, Boolean numbers,
                                        DelThemeGroupSelected onThemeGroupSelected)
        {
            OnThemeGroupSelected = onThemeGroupSelected;
            StackLayout ret = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            if (action == EnThemeGroupItems.Theme)
            {
                // A Back label goes first only when the external control type has the _ExtDev flag
                // and ExtControlUseItmBack is on; it uses SentsItemFontSize, not fontSize.
                if ((GlobalSetup.Data.ExtControlType.HasFlag(GlobalConsts.EnExtControlType._ExtDev)) &&
                    (GlobalSetup.Data.ExtControlUseItmBack))
                {
                    Label label = Utils.UtilsFiles01.CreateLabel("< Zpet na změnu režimu >[ForeColor=Red]",
                                        GlobalSetup.Data.SentsItemFontSize).Item1;
                    label.ClassId = "Back";
                    label.GestureRecognizers.Add(themeGestRecog);
                    ret.Children.Add(label);
                }

                for (Int32 i = 0; i < ThemeValues.Count; i++)
                {
                    // With numbers on, the label gets i + 1, so positions are shown from 1;
                    // otherwise 0 is passed.
                    Label label = Utils.UtilsFiles01.CreateLabel(ThemeValues[i].Name, fontSize,
                                    (numbers ? i + 1 : 0)).Item1;
                    label.ClassId = i.ToString();
                    label.GestureRecognizers.Add(themeGestRecog);
                    ret.Children.Add(label);
                }
            }

            if (action == EnThemeGroupItems.Group)
            {
                if ((GlobalSetup.Data.ExtControlType.HasFlag(GlobalConsts.EnExtControlType._ExtDev)) &&
                    (GlobalSetup.Data.ExtControlUseItmBack))
                {

                    Label label = Utils.UtilsFiles01.CreateLabel("< Zpet na seznam témat >[ForeColor=Red]",
                                    GlobalSetup.Data.SentsItemFontSize).Item1;
                    label.ClassId = "Back";
                    label.GestureRecognizers.Add(groupGestRecog);
                    ret.Children.Add(label);
                }

                // This branch needs a non-empty ThemeValues and a valid ThemeActive. The theme
                // branch only reads Count and works on an empty list.
                for (Int32 i = 0; i < ThemeValues[ThemeActive].groups.Count; i++)
                {
                    Label label = Utils.UtilsFiles01.CreateLabel(ThemeValues[ThemeActive].groups[i].Name, fontSize,
                                    (numbers ? i + 1 : 0)).Item1;
                    label.ClassId = i.ToString();
                    label.GestureRecognizers.Add(groupGestRecog);
                    ret.Children.Add(label);
                }
            }

            return ret;
        }
        /// <summary>
        /// Returns false only when Prev is already at the first group or Next is at the last. Every
        /// other action returns true, including a name search that finds nothing.
        /// </summary>
        public Boolean SetThemeGroupActive(EnSetAction action, String theme = null, String group = null)
        {
            Boolean ret = false;

            switch (action)
            {
                // TotalFirst selects the first theme and then jumps to First, which resets only
                // that theme's groupActive, so First alone keeps the current theme.
                case EnSetAction.TotalFirst:
                    ThemeActive = 0;
                    goto case EnSetAction.First;
                case EnSetAction.First:
                    ThemeValues[ThemeActive].groupActive = 0;
                    ret = true;
                    break;
                case EnSetAction.Prev:
                    // Example with three groups: at groupActive 2, Next returns false and stays at
                    // 2, while Prev moves to 1 and returns true.
                    if (ThemeValues[ThemeActive].groupActive > 0)
                    {
                        ThemeValues[ThemeActive].groupActive--;
                        ret = true;
                    }
                    break;
                case EnSetAction.Next:
                    // For a theme with no groups this compares 0 with -1, so Next returns false.
                    if (ThemeValues[ThemeActive].groupActive < ThemeValues[ThemeActive].groups.Count - 1)
                    {
                        ThemeValues[ThemeActive].groupActive++;
                        ret = true;
                    }
                    break;
                // Name compares full names and NameShort compares short names. The theme is
                // matched first, and the group search then runs in the theme now active, so
                // passing only group searches the current theme.
                case EnSetAction.Name:
                case EnSetAction.NameShort:
                    if (theme != null)
                    {
                        // The loop counter is the result: ThemeActive stops at the first theme
                        // whose name matches. A name that matches none keeps the active theme.
                        int themeLast = ThemeActive;
                        for (ThemeActive = 0; ThemeActive < ThemeValues.Count; ThemeActive++)
                        {
                            if ((action == EnSetAction.Name && ThemeValues[ThemeActive].Name == theme) || 
                                (action == EnSetAction.NameShort && ThemeValues[ThemeActive].NameShort == theme))
                            { break; }
                        }
                        if (ThemeActive == ThemeValues.Count) ThemeActive = themeLast;
                    }
                    if (group != null)
                    {
                        // The group search works the same way, leaving the active theme's
                        // groupActive on the first match, or as it was when none matches.
                        int groupLast = ThemeValues[ThemeActive].groupActive;
                        for (ThemeValues[ThemeActive].groupActive = 0;
                            ThemeValues[ThemeActive].groupActive <
                                ThemeValues[ThemeActive].groups.Count; ThemeValues[ThemeActive].groupActive++)
                        {
                            if ((action == EnSetAction.Name && ThemeValues[ThemeActive].groups[ThemeValues[ThemeActive].groupActive].Name == group) ||
                                (action == EnSetAction.NameShort && ThemeValues[ThemeActive].groups[ThemeValues[ThemeActive].groupActive].NameShort == group))
                            { break; }
                        }
                        if (ThemeValues[ThemeActive].groupActive == ThemeValues[ThemeActive].groups.Count) ThemeValues[ThemeActive].groupActive = groupLast;
                    }
                    ret = true;
                    break;
                case EnSetAction.This:
                    ret = true;
                    break;
            }

            return ret;
        }
    }

    /// <summary>
    /// Each theme keeps its own groupActive, so switching themes by name leaves every theme's group
    /// position as it was.
    /// </summary>
    public class DataTheme
    {
        public String TargetName { get; set; }
        public String Name { get; set; } = String.Empty;
        public String NameShort { get; set; } = String.Empty;
        public Int32 groupActive;
        public List<DataGroup> groups = new List<DataGroup>();
    }

    public class DataGroup
    {
        public VisualElement ve;
        public String Name { get; set; } = String.Empty;
        public String NameShort { get; set; } = String.Empty;
        public List<DataItem> items = new List<DataItem>();
    }

    public class DataItem
    {
        [Flags] // at least other than none must by pow(2, ...)
        public enum EnOutType
        {
            /// <summary>
            /// Task, Local and Web take bits 0 to 2, and Audio, Video and Text take bits 8 to 10,
            /// so one value from each set can be OR-ed: WebVideo is 4 | 512 = 516, and HasFlag(Web)
            /// and HasFlag(Video) are both true for it.
            /// </summary>
            None = 0, Task = 1 << 0, Local = 1 << 1, Web = 1 << 2, Audio = 1 << 8,
            Video = 1 << 9, Text = 1 << 10, TaskAudio = Task | Audio, TaskVideo = Task | Video,
            WebAudio = Web | Audio, WebVideo = Web | Video
        }
        public EnOutType OutType { get; set; }
        public String OutText { get; set; }
        public String OutPrms { get; set; }
        public String ExtraAction { get; set; }
        public String ExtraPrms { get; set; }
    }
}
