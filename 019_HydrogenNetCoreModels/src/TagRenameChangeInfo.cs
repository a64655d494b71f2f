/*
 * Adds the tag's previous key and value to a tag change, so a rename carries the old and new pairs
 * side by side over the same content map. The full constructor passes content, key and value up
 * the chain, then sets the old pair.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
  public class TagRenameChangeInfo : TagChangeInfo, ITagRenameChangeInfo
  {
    [JsonProperty(nameof(OldKey))]
    public string OldKey { get; set; }

    [JsonProperty(nameof(OldValue))]
    public string OldValue { get; set; }

    public TagRenameChangeInfo() : base()
    {

    }

    public TagRenameChangeInfo(Dictionary<Guid, string> content, string key, string value, string oldKey, string oldValue)
      : base(content, key, value)
    {
      OldKey = oldKey;
      OldValue = oldValue;
    }
  }
}
