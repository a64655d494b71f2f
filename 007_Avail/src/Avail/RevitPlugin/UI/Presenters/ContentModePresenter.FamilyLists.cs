/*
 * Fills the content-mode view model's lists from an opened Revit document and checks each entry
 * against the active project document to set its status. BuildFamilyTypesList lists a family
 * document's types into SubItemList. BuildFamiliesList lists the document's loadable families into
 * Families through BuildFamilyListItem, and for project documents it also calls
 * BuildSystemFamiliesList to add copyable system types. An item is marked Exists when a matching
 * element is found in the active document, and NonEditable when the family is in-place and not
 * editable. The _family field is set during type listing and is then passed to
 * BuildTypesFromTypeCatalog.
 */
using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using AVAIL.UI.Core.Enums;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using Autodesk.Revit.DB.Visual;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.Services;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Bitmap = System.Drawing.Bitmap;
using Newtonsoft.Json;
using Autodesk.Revit.DB.Plumbing;

namespace Avail.RevitPlugin.UI.Presenters
{
  public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
  {

    /// <summary>
    /// Expects a family document, since it reads FamilyManager. It rebuilds SubItemList from that
    /// document's types and compares each type with the project family loaded from the same file.
    /// </summary>
    private void BuildFamilyTypesList(UIApplication application, Document document)
    {
      LOG.Debug($"Listing types for {ViewModel.Filename}");

      // Because the list is cleared first, the title lookups below only match entries added during
      // this call, so types with the same name end up as a single entry.
      ViewModel.SubItemList.Clear();

      BitmapImage previewImageSource = new BitmapImage();

      if (ViewModel.ImageSource != null)
      {
        (ViewModel.ImageSource as System.Windows.Media.ImageSource)?.ToBitmapImage();
      }

      var familySymbols = document.GetFamilySymbols();

      // The project family is found by the source file name. When it is null, every entry below
      // gets ItemStatus.None.
      _family = application.ActiveUIDocument.Document.GetExistingFamilyInProjectByFilename(ViewModel.Filename);

      var familyManager = document.FamilyManager;

      // With no current type, the family is shown as one entry titled after the file name, for
      // example "Desk.rfa" becomes "Desk".
      if (familyManager.CurrentType == null)
      {
        var add = false;
        var item = ViewModel.SubItemList.FirstOrDefault(x =>
          x.ItemTitle == Path.GetFileNameWithoutExtension(ViewModel.Filename));

        if (item == null)
        {
          // Ids come from the item's position in the list, so the first entry gets 0 and the
          // second gets 1; they are not element ids from either document.
          item = new ItemViewModel
          {
            Id = new ElementId(ViewModel.SubItemList.Count()),
            ItemTitle = Path.GetFileNameWithoutExtension(ViewModel.Filename),
            ItemType = ItemType.FamilyType,
            ItemListType = ItemListType.FamilyTypes,
            Category = "Types In Family"
          };

          add = true;
        }

        if (_family == null)
        {
          item.ItemStatus = ItemStatus.None;
        }
        else
        {
          // An in-place family that cannot be edited is not compared by symbol name.
          if (!_family.IsEditable && _family.IsInPlace)
          {
            item.ItemStatus = ItemStatus.NonEditable;
          }
          else
          {
            var existingFamilySymbols = _family.GetFamilySymbols();

            // The entry counts as existing only when the project family has a symbol whose name
            // equals the file-based title.
            item.ItemStatus = existingFamilySymbols.Exists(q => q.Name == item.ItemTitle)
              ? ItemStatus.Exists
              : ItemStatus.None;
          }
        }

        if (add)
        {
          ViewModel.SubItemList.Add(item);
        }
      }

      var types = familyManager.Types;

      var iterator = types.ForwardIterator();

      iterator.Reset();

      // Each type is handled inside its own try, so one bad type is logged and the loop moves on
      // to the next.
      while (iterator.MoveNext())
      {
        try
        {
          var add = false;
          var type = iterator.Current as Autodesk.Revit.DB.FamilyType;

          // A name that is empty after trimming falls to the else-if branch; if it is not a single
          // space or there are several types, that type adds nothing.
          if (!type.Name.Trim().Equals(string.Empty))
          {
            var familySymbol = familySymbols.FirstOrDefault(x => x.Name == type.Name);

            // An existing entry with the same title is reused, such as the file-named entry
            // created above. Its status is still recomputed below.
            var listItem = ViewModel.SubItemList.FirstOrDefault(x => x.ItemTitle == type.Name);

            if (listItem == null)
            {
              listItem = new ItemViewModel
              {
                Id = new ElementId(ViewModel.SubItemList.Count()),
                ItemTitle = type.Name,
                ItemType = ItemType.FamilyType,
                ItemListType = ItemListType.FamilyTypes,
                Category = "Types In Family",
              };

              add = true;

              BitmapImage previewImage = null;

              // If preview extraction fails, the failure is logged and the item is still listed,
              // just without an image.
              try
              {
                previewImage = FamilyUtils.GetTypeImage(document, type);
              }
              catch (Exception e)
              {
                LOG.Error($"Could not extract Preview Image from FamilyType {document.OwnerFamily.Name} in Family {type.Name} - ERROR ", e);
              }

              listItem.ItemImage = previewImage ?? null;
              
            }

            if (_family == null)
            {
              listItem.ItemStatus = ItemStatus.None;
            }
            else
            {
              if (!_family.IsEditable && _family.IsInPlace)
              {
                listItem.ItemStatus = ItemStatus.NonEditable;
              }
              else
              {
                // Both names are trimmed before comparing, so "Type A " matches "Type A". The
                // project symbol's id is kept in CurrentCopiedId.
                var existingFamilySymbol = _family.GetFamilySymbol(q => q.Name.Trim() == type.Name.Trim());

                if (existingFamilySymbol != null)
                {
                  listItem.CurrentCopiedId = existingFamilySymbol.Id;

                  listItem.ItemStatus = ItemStatus.Exists;
                }
                else
                {
                  listItem.ItemStatus = ItemStatus.None;
                }
              }
            }

            if (add)
            {
              ViewModel.SubItemList.Add(listItem);
            }
          }
          //Get Family Type
          else if (type.Name == " " && types.Size == 1)
          {
            var familySymbol = familySymbols.FirstOrDefault(x => x.Name == type.Name);

            var listItem = ViewModel.SubItemList.FirstOrDefault(x =>
              x.ItemTitle == Path.GetFileNameWithoutExtension(ViewModel.Filename));

            if (listItem == null)
            {
              listItem = new ItemViewModel
              {
                Id = new ElementId(ViewModel.SubItemList.Count()),
                ItemTitle = Path.GetFileNameWithoutExtension(ViewModel.Filename),
                ItemType = ItemType.FamilyType,
                ItemListType = ItemListType.FamilyTypes,
                Category = "Types In Family",
                ItemImage = familySymbol != null ? familySymbol.GetPreviewImage(new Size(200, 200)).ToBitmapImage() : null
              };

              add = true;
            }

            if (_family == null)
            {
              listItem.ItemStatus = ItemStatus.None;
            }
            else
            {
              if (!_family.IsEditable && _family.IsInPlace)
              {
                listItem.ItemStatus = ItemStatus.NonEditable;
              }
              else
              {
                var existingFamilySymbols = _family.GetFamilySymbols();

                // The entry is marked existing if the project family has a symbol named either " "
                // or the file-based title.
                if (existingFamilySymbols.Exists(q => q.Name == type.Name) ||
                    existingFamilySymbols.Exists(q => q.Name == listItem.ItemTitle))
                {
                  listItem.ItemStatus = ItemStatus.Exists;
                }
                else
                {
                  listItem.ItemStatus = ItemStatus.None;
                }
              }
            }

            if (add)
            {
              ViewModel.SubItemList.Add(listItem);
            }
          }
        }
        catch (Exception e)
        {
          LOG.Error("Failed to add family type to list", e);
        }
      }


      // Type catalog entries are appended after the native types. A failure here is only logged,
      // so the types already listed stay visible.
      try
      {
        BuildTypesFromTypeCatalog(_family);
      }
      catch (Exception e)
      {
        LOG.Error(e);
      }

      // This runs on every call, whether or not any items were added.
      ViewModel.SubItemList.CurrentPage++;
      
      ViewModel.SubItemList.TabContentType = TabContentType.FamilyTypes;
      ViewModel.SubItemList.ViewMode = ViewMode.Normal;

      // The list is added as a detail tab only when it is non-empty and not already there, so
      // repeated calls do not add the tab twice.
      if (ViewModel.SubItemList.Any() && !ViewModel.DetailItems.Contains(ViewModel.SubItemList))
      {
        ViewModel.DetailItems.Add(ViewModel.SubItemList);
      }

      // A lone entry is selected automatically.
      if (ViewModel.SubItemList.Count() == 1)
      {
        ViewModel.SubItemList.FirstOrDefault().IsSelected = true;
      }

      ViewModel.SelectedTabIndex = 0;
    }
    
    /// <summary>
    /// Returns a new item, or null when Families already holds an item with the family's Id; in
    /// that case only that item's status is refreshed. On an exception it logs and returns whatever
    /// item was built so far, which is null if the failure came before creation.
    /// </summary>
    private ItemViewModel BuildFamilyListItem(Document document, Family family, Family existingFamily = null)
    {
      ItemViewModel listItem = null;
      try
      {
        listItem =
          ViewModel.Families.FirstOrDefault(x => x.Id == family.Id);

        if (listItem == null)
        {
          listItem = new ItemViewModel
          {
            Id = family.Id,
            UniqueId = family.UniqueId,
            ItemTitle = family.Name,
            ItemListType = ItemListType.Families,
            ItemType = ViewModel.FileType == RevitFileType.Family ? ItemType.FamilyType : ItemType.ProjectFamily,
            Category = 
              family.FamilyCategory.CategoryType == CategoryType.Annotation ? "Annotation Symbols" : family.GetCategoryName()
          };
          
          var hasBeenPlaced = false;
          var familySymbolIds = family.GetFamilySymbolIds();
          // A family with no symbols is returned with only its basic fields set: no status, count
          // or image.
          if (familySymbolIds.Count > 0)
          {

            if (existingFamily != null)
            {
              listItem.ItemStatus = ItemStatus.Exists;
              listItem.CurrentCopiedId = existingFamily.Id;
            }
            else
            {
              if (!family.IsEditable && family.IsInPlace)
              {
                listItem.ItemStatus = ItemStatus.NonEditable;
              }
            }

            // This is the number of the family's symbol ids.
            listItem.InstanceCount = familySymbolIds.Count;

            // In family files, the loop checks whether any of this family's symbols has placed
            // instances, and stops at the first match.
            if (ViewModel.FileType == RevitFileType.Family)
            {
              foreach (var symbolId in familySymbolIds)
              {
                if (document.GetElement(symbolId) is FamilySymbol symbol &&
                    symbol.Document.FindFamilyInstancesBySymbolId(symbol.Id).Any())
                {
                  hasBeenPlaced = true;
                  break;
                }
              }
            }

            // The first symbol id supplies the thumbnail, taken at 100x100.
            var familySymbol = document.GetElement(familySymbolIds.First()) as FamilySymbol;

            Size imageSize = new Size(100, 100);

            Bitmap thumbnail = null;

            if (hasBeenPlaced && familySymbol.Family.IsEditable)
            {
              //Need to access the family symbol of the family to get the thumbnail
              //Otherwise the thumbnail is the scaled project family icon
              //Instead of the family type icon
              Document familyDoc = document.EditFamily(familySymbol.Family);
              ElementId familyDocSymbolId = familyDoc.OwnerFamily.GetFamilySymbolIds().FirstOrDefault();
              if (familyDocSymbolId != null)
              {
                thumbnail = (familyDoc.GetElement(familyDocSymbolId) as FamilySymbol)
                  .GetPreviewImage(imageSize);

                if (thumbnail != null)
                {
                  listItem.ItemImage = thumbnail.ToBitmapImage();
                }
              }
              // The temporary family document is closed without saving, so opening it only for the
              // preview leaves nothing changed.
              familyDoc.Close(false);
            }
            else
            {
              thumbnail = familySymbol.GetPreviewImage(imageSize);

              if (thumbnail != null)
              {
                listItem.ItemImage = thumbnail.ToBitmapImage();
              }

              // ImagePath is only looked up on this branch, not when the preview came from the
              // edited family document.
              listItem.ImagePath = RevitThumbnail.FindFamilyImagePath(document, ViewModel.Title, ViewModel.Thumbnails, "Families", family);
            }
          }
        }
        else
        {
          // For a family already listed, only its status is updated. Returning null stops the
          // caller from adding it again.
          if (existingFamily != null)
          {
            listItem.ItemStatus = ItemStatus.Exists;
            listItem.CurrentCopiedId = existingFamily.Id;
          }
          else
          {
            if (!family.IsEditable && family.IsInPlace)
            {
              listItem.ItemStatus = ItemStatus.NonEditable;
            }
          }

          return null;
        }
      }
      catch (Exception e)
      {
        LOG.Error("Failed to build family item - Family: {0}", e);
      }

      return listItem;
    }

    /// <summary>
    /// Families is not cleared here, so entries build up across calls; repeats are filtered by Id
    /// in BuildFamilyListItem.
    /// </summary>
    private void BuildFamiliesList(UIApplication application, Document document)
    {
      LOG.Debug($"Listing families for - {ViewModel.Filename}");

      BitmapImage previewImageSource = new BitmapImage();

      if (ViewModel.ImageSource != null)
      {
        (ViewModel.ImageSource as System.Windows.Media.ImageSource)?.ToBitmapImage();
      }

      // Only named, editable families are listed.
      var projectFamilies = document.GetModelFamilies(x => !string.IsNullOrEmpty(x.Name) && x.IsEditable);

      foreach (var family in projectFamilies)
      {
        try
        {
          // The project match is found by family name in the active document, then passed in to
          // set Exists and CurrentCopiedId.
          var existingFamily = application.ActiveUIDocument.Document.GetExistingFamilyInProject(family.Name);

          var listItem = BuildFamilyListItem(document, family, existingFamily);

          if (listItem != null)
          {
            ViewModel.Families.Add(listItem);
          }
        }
        catch (Exception e)
        {
          LOG.Error("Failed to add family to list", e);
        }
      }

      // System family types are listed only for project documents, and then the list switches to
      // list view.
      if (!document.IsFamilyDocument)
      {
        BuildSystemFamiliesList(application, document);
        ViewModel.Families.ViewMode = ViewMode.List;
      }

      if (ViewModel.Families.Any() && !ViewModel.DetailItems.Contains(ViewModel.Families))
      {
        ViewModel.DetailItems.Add(ViewModel.Families);
      }

      ViewModel.SelectedTabIndex = 0;
    }

    /// <summary>
    /// Lists the element types returned by GetSystemFamilies from the source document, sorted by
    /// name, and marks each one that also exists in the active project.
    /// </summary>
    private void BuildSystemFamiliesList(UIApplication application, Document document)
    {
      LOG.Debug($"Listing system families for {ViewModel.Filename}");

      var systemFamilies =
        document.GetSystemFamilies()
          .OrderBy(f => f.Name);

      var projectSystemFamilies =
        application.ActiveUIDocument.Document.GetSystemFamilies()
          .OrderBy(f => f.Name);

      var toRemove = new List<ElementType>();

      // Returns early when the source document has no system family types.
      if (!systemFamilies.Any()) return;

      foreach (var item in systemFamilies)
      {
        try
        {
          // Only types that can be copied and have a category are listed.
          if (item.CanBeCopied && item.Category != null)
          {
            var add = false;
            // The title joins the family name and type name, for example "Basic Wall: Generic".
            var itemTitle = $"{item.FamilyName}: {item.Name}";

            var listItem = ViewModel.Families.FirstOrDefault(x =>
              x.ItemTitle == itemTitle);

            if (listItem == null)
            {
              listItem = new ItemViewModel
              {
                Id = item.Id,
                ItemTitle = itemTitle,
                ItemStatus = ItemStatus.None,
                ItemType = ItemType.SystemFamily,
                ItemListType = ItemListType.Families,
                Category = item.Category.CategoryType == CategoryType.Annotation ? "Annotation Symbols" : item.GetCategoryName(),
                UniqueId = item.UniqueId
              };

              add = true;
            }

            // Filled region types are titled with the type name alone and grouped under their own
            // category. This happens after the title lookup above, which used the joined title.
            if (item.GetType() == typeof(FilledRegionType))
            {
              listItem.ItemTitle = item.Name;
              listItem.Category = "Filled Regions";
            }

            BitmapImage typeImage = null;

            // The image is taken from GetTypeImage first, then from a 100x100 preview. A filled
            // region with neither image falls back to a thumbnail path.
            try
            {
              typeImage = FamilyUtils.GetTypeImage(item);
            }
            catch (Exception e)
            {
              LOG.Error($"Could not extract TypeImage from ElementType {item.Name} - ERROR ", e);
            }

            if (typeImage == null)
            {
              var thumbnail = item.GetPreviewImage(new Size(100, 100));
              if (thumbnail != null)
              {
                typeImage = thumbnail.ToBitmapImage();
              }
              else if (thumbnail == null && item.GetType() == typeof(FilledRegionType))
              {
                listItem.ImagePath = RevitThumbnail.FindFamilyImagePath(document, ViewModel.Title, ViewModel.Thumbnails, "System Families", item);
              }
            }

            if (typeImage != null)
            {
              listItem.ItemImage = typeImage;
            }

            // Matched on family name and type name, so a project type with the same name under
            // another system family does not mark this item as existing.
            var projectSystemFamily = projectSystemFamilies.FirstOrDefault(x =>
              x.FamilyName == item.FamilyName && x.Name == item.Name);

            // CurrentCopiedId stores the matching project type's id.
            if (projectSystemFamily != null)
            {
              listItem.ItemStatus = ItemStatus.Exists;
              listItem.CurrentCopiedId = projectSystemFamily.Id;
            }

            // Only newly created items are added, and only when no entry already has the joined
            // title.
            if (add && !ViewModel.Families.Any(g => g.ItemTitle == itemTitle))
            {
              ViewModel.Families.Add(listItem);
            }
          }
          else
          {
            toRemove.Add(item);
          }
        }
        catch (Exception e)
        {
          // A failure for one type is logged with the file name, and the loop continues with the
          // next type.
          LOG.Error($"Failed to load system families for file: {ViewModel.Filename} - ERROR ", e);
        }
      }
    }
  }
}
