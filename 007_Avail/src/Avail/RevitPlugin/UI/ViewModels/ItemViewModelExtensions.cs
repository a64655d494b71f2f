namespace Avail.RevitPlugin.UI.ViewModels;

using Enums;

/// <summary>
/// Both plain and catalog family types count as family types.
/// </summary>
public static class ItemViewModelExtensions
{
    public static bool IsFamilyType(this ItemViewModel item)
    {
        return item.ItemType is ItemType.FamilyType or ItemType.CatalogFamilyType;
    }

    public static bool IsSheetItem(this ItemViewModel item)
    {
        return item.ItemType == ItemType.Sheet;
    }

    /// <summary>
    /// A drafting view, copied from the file as a template for detailing.
    /// </summary>
    public static bool IsTemplateItem(this ItemViewModel item)
    {
        return item.ItemType == ItemType.DraftingView;
    }
}
