/*
 * Extends the Guid-to-string change map with a tag key and value, each serialized by Json.NET
 * under its own property name. The parameterless form leaves both null over an empty map.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
  public class TagChangeInfo : ChangeInfo, ITagChangeInfo
  {
    [JsonProperty(nameof(Key))]
    public string Key { get; set; }

    [JsonProperty(nameof(Value))]
    public string Value { get; set; }

    public TagChangeInfo() : base()
    {

    }

    public TagChangeInfo(Dictionary<Guid, string> content, string key, string value)
      : base(content)
    {
      Key = key;
      Value = value;
    }
  }
}
