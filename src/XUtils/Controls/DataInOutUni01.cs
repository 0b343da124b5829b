/*
 * Holds what a selection list needs: the source in ItemsToSelect, the rows built from it in Items,
 * the options in Prms and the OnSelect callback. UpDate must run before the rows are shown. It
 * rebuilds Items from scratch, mapping strings, DataShowItemUni01 lists, the Color type or enum
 * values into rows. Unless NoCancel is set, it then puts a cancel row and a separator at the top.
 * ClearItems then drops only the plain Item rows and keeps the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;

using Microsoft.Maui.Graphics;


namespace XUtils.Controls;

public class DataInOutUni01
{
    public delegate void DelOnSelect(DataInOutUni01 data);

    public DelOnSelect OnSelect;
    public String Text { get; set; }

    /// <summary>
    /// UpDate checks the exact runtime type against a fixed list. Any type not on that list,
    /// including a subclass of a listed collection, goes to the enum branch, so it must be an enum
    /// type.
    /// </summary>
    public object ItemsToSelect { get; set; } = null;
    public object ItemSelected { get; set; } = null;
    public EnPrms Prms
    { 
        get; 
        set;
    }
    
    /// <summary>
    /// Bit flags, so later options can be combined with NoCancel through HasFlag.
    /// </summary>
    public enum EnPrms
    {
        None        = 0,
        NoCancel    = 0b0001
    }

    public DataInOutUni01()
    {
    }

    /// <summary>
    /// Items is cleared first, so calling UpDate again after ItemsToSelect changes never leaves
    /// duplicate rows behind.
    /// </summary>
    public void UpDate()
    {
        //
        // Vyprazdnime stavajici seznam polozek:
        //
        Items.Clear();

        //
        // Jakou treba je seznam polozek, ktere se maji zobrazit:
        //
        if(this.ItemsToSelect != null)
        {
            if(this.ItemsToSelect.GetType() == typeof(String[]))
            {
                foreach(string item in (string[])ItemsToSelect)
                {
                    // A plain string serves as both the shown Name and the returned Value.
                    Items.Add(new DataShowItemUni01() { Value = item, Name = item });
                }
            }
            else if (this.ItemsToSelect.GetType() == typeof(List<string>))
            {
                foreach (string item in (List<string>)ItemsToSelect)
                {
                    Items.Add(new DataShowItemUni01() { Value = item, Name = item });
                }
            }
            else if (this.ItemsToSelect.GetType() == typeof(ObservableCollection<string>))
            {
                foreach (string item in (ObservableCollection<string>)ItemsToSelect)
                {
                    Items.Add(new DataShowItemUni01() { Value = item, Name = item });
                }
            }
            else if (this.ItemsToSelect.GetType() == typeof(List<DataShowItemUni01>))
            {
                foreach (DataShowItemUni01 item in (List<DataShowItemUni01>)ItemsToSelect)
                {
                    Items.Add(item);
                }
            }
            else if (this.ItemsToSelect.GetType() == typeof(ObservableCollection<DataShowItemUni01>))
            {
                // The entries are copied, so the cancel entry and the next UpDate leave the
                // caller's own collection alone.
                foreach (DataShowItemUni01 item in (ObservableCollection<DataShowItemUni01>)ItemsToSelect)
                {
                    Items.Add(item);
                }
            }

            //
            // Prevod do polozek, ktere se ma zobrazit, je to bud enummeratorem (prevedeme na list
            // polozek), coloration (ozn. barvy)
            //
            else if (this.ItemsToSelect.GetType() == typeof(Color))
            {
                // Only the type of ItemsToSelect matters here. Its value is ignored and every
                // public static Color of Colors is listed. Any exception ends the loop
                // silently, keeping the colours added so far.
                try
                {
                    // https://learn.microsoft.com/en-us/dotnet/maui/user-interface/colors

                    Color color;
                    StringBuilder sb = new StringBuilder();


                    foreach (var field in typeof(Microsoft.Maui.Graphics.Colors).GetRuntimeFields())
                    {
                        // Colors also has non-public and non-Color fields, so only public static
                        // Color fields become rows.
                        if(field.IsPublic && field.IsStatic && field.FieldType == typeof(Color))
                        {
                            var fieldName = field.Name;

                            //
                            // Rozdelime retezec tak, abychom vedeli jak je to slozene.
                            //
                            sb.Clear();
                            // Puts a space before each capital letter after the first, so
                            // "LightGray" becomes "Light Gray".
                            int iChar = 0;
                            foreach(char c in fieldName)
                            {
                                if(iChar  > 0 && char.IsUpper(c))
                                {
                                    sb.Append(' ');
                                }
                                sb.Append(c);
                                iChar++;
                            }

                            // The fields are static, so no instance is passed.
                            color = (Color)field.GetValue(null);
                            // The channels are 0..1 floats scaled to 0..255 and cut to an int, so
                            // Red 0.5 gives 127.5, then 127, then "7F".
                            this.Items.Add(new DataShowItemUni01()
                            {
                                ItemType = DataShowItemUni01.EnItemType.Color,
                                Value       = color,
                                Name        = sb.ToString(),
                                Description = $"RGB = {(int)(255*color.Red):X2}-{(int)(255*color.Green):X2}-{(int)(255*color.Blue):X2}"

                            });
                        }
                    }
                }
                catch(Exception) 
                { 
                    
                }
            }


            else // Enum
            {
                foreach (var item in Enum.GetValues(this.ItemsToSelect.GetType()))
                {
                    // Enum members whose names begin with an underscore are never listed.
                    if(item.ToString().StartsWith("_") == false)
                    {
                        var description = Attributes.AttributesUtils.GetDescriptionAttribute(item);

                        // A member with no description attribute is listed under its own name. A
                        // member with one is listed only when Enable is true, and then under the
                        // attribute's Name and Description.
                        if (description == null || description.Enable==true)
                        {
                            Items.Add(new DataShowItemUni01()
                            {
                                Value       = item,
                                Name        = description != null ? description.Name : item.ToString(),
                                Description = description != null ? description.Description : ""

                            });
                        }
                    }
                }
            }
        }

        //
        // A pridame jeste polozku pro zruseni vyberu 
        //
        if(Items.Count == 0 || Items[0].ItemType != DataShowItemUni01.EnItemType.Cancel)
        { 
            // This runs only when the first row is not already a Cancel row. That can happen when
            // a supplied DataShowItemUni01 list begins with one, and in that case no second cancel
            // row is added.
            if(this.Prms.HasFlag(EnPrms.NoCancel) == false)
            {
                Items.Insert(0, new DataShowItemUni01
                {
                    Name     = "[Zrušit výběr / Zpět]",
                    ItemType = DataShowItemUni01.EnItemType.Cancel
                });

                // The separator goes right under the cancel row, so the real choices start at
                // index 2.
                Items.Insert(1, new DataShowItemUni01
                {
                    ItemType = DataShowItemUni01.EnItemType.Separator
                });

            }
        }
    }

    /// <summary>
    /// Walks from the end so that RemoveAt never shifts a row that has not been checked yet. With 5
    /// rows, i goes 4, 3, 2, 1, 0. Cancel, Separator, Info, Color and All rows stay.
    /// </summary>
    public void ClearItems()
    {
        for(int i = this.Items.Count; --i >= 0;)
        {
            if(this.Items[i].ItemType == DataShowItemUni01.EnItemType.Item)
            {
                this.Items.RemoveAt(i);
            }
        }
    }


    /// <summary>
    /// Rebuilt by UpDate, and kept as the same instance so that any view bound to it sees changes.
    /// </summary>
    public ObservableCollection<DataShowItemUni01> Items = new ObservableCollection<DataShowItemUni01>();

}
