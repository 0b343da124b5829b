/*
 * Describes one row of the selection list: its texts, the Value that belongs to it, a free Tag,
 * its colours, and ItemType, which picks its template. The setters never raise PropertyChanged, so
 * it is raised only when OnPropertyChanged is called directly.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Microsoft.Maui.Graphics;

namespace XUtils.Controls;

public class DataShowItemUni01 : INotifyPropertyChanged
{
    public string Name        { get; set; }
    public string Description { get; set; }
    public string Note        { get; set; }
    public string ToolTip     { get; set; }

    public Color Color { get; set; }

    /// <summary>
    /// True only for text that is not blank. Both null and "  " give false.
    /// </summary>
    public bool DescriptionValid
    {
        get
        {
            return string.IsNullOrWhiteSpace(this.Description) == false;
        }
    }

    public bool NoteValid
    {
        get
        {
            return string.IsNullOrWhiteSpace(this.Note) == false;
        }
    }


    public object Value   { get; set; } = null;
    public object Tag     { get; set; } = null;
    public enum EnItemType
    {
        None,
        Item,
        Cancel,
        Info,
        Separator,
        Color,
        All
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public Color Background
    { get; set; } = Colors.LightGray;

    /// <summary>
    /// New rows default to Item, so plain choices do not need to set it.
    /// </summary>
    public EnItemType ItemType
    {
        get; set;
    } = EnItemType.Item;

}
