/*
 * Pairs a Content object with the paths of its small and large previews. The constructors only
 * assign what they are given, so SrcContentId stays Guid.Empty until it is set.
 */
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models {
  /// <summary>
  /// The Cloud equivalent to ContentWithPreview
  /// </summary>
  public class CloudContent {

    public Content Content { get; set; }
    public string SmallPreviewPath { get; set; }
    public string LargePreviewPath { get; set; }
    public Guid SrcContentId { get; set; }

    public CloudContent(Content content, string smallPreviewPath, string largePreviewPath)
    {
      Content = content;
      SmallPreviewPath = smallPreviewPath;
      LargePreviewPath = largePreviewPath;
    }
  }

  /// <summary>
  /// Adds a type-catalog path and passes content and both preview paths through to the base
  /// constructor.
  /// </summary>
  public class RevitFamilyCloudContent : CloudContent
  {
    public string TypeCatalogPath { get; set; }

    public RevitFamilyCloudContent(Content content, string smallPreviewPath, string largePreviewPath, string typeCatalogPath) : base(content, smallPreviewPath, largePreviewPath)
    {
      TypeCatalogPath = typeCatalogPath;
    }
  }
}
