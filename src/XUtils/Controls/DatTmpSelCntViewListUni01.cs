/*
 * Picks the template for each list row from the ItemType of a DataShowItemUni01. Separator, Info
 * and Color rows each get their own template, and Item, Cancel and All rows share
 * ItemDataTemplate.
 */
namespace XUtils.Controls;

using Microsoft.Maui.Controls;


public class DatTmpSelCntViewListUni01 : DataTemplateSelector
{
    public DataTemplate ItemSeparatorTemplate { get; set; }
    public DataTemplate ItemInfoTemplate { get; set; }

    public DataTemplate ItemDataTemplate
    {
        get; set;
    }

    public DataTemplate ItemColorTemplate
    {
        get; set;
    }


    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is DataShowItemUni01 && ((DataShowItemUni01)item).ItemType == DataShowItemUni01.EnItemType.Separator)
        {
            return ItemSeparatorTemplate;
        }

        if (item is DataShowItemUni01 && ((DataShowItemUni01)item).ItemType == DataShowItemUni01.EnItemType.Info)
        {
            return ItemInfoTemplate;
        }

        if (item is DataShowItemUni01 && ((DataShowItemUni01)item).ItemType == DataShowItemUni01.EnItemType.Item)
        {
            return ItemDataTemplate;
        }
        // Cancel and All rows look like ordinary items. Only their ItemType tells them apart.
        if (item is DataShowItemUni01 && ((DataShowItemUni01)item).ItemType == DataShowItemUni01.EnItemType.Cancel)
        {
            return ItemDataTemplate;
        }
        if (item is DataShowItemUni01 && ((DataShowItemUni01)item).ItemType == DataShowItemUni01.EnItemType.All)
        {
            return ItemDataTemplate;
        }
        if (item is DataShowItemUni01 && ((DataShowItemUni01)item).ItemType == DataShowItemUni01.EnItemType.Color)
        {
            return ItemColorTemplate;
        }

        // Any object that is not a DataShowItemUni01, and any row whose ItemType is None, gets
        // null.
        return null;
    }
}
