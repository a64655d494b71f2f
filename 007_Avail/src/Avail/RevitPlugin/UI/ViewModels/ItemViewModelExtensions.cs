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
}
