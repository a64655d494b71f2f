/*
 * Carries a map from Guid keys to strings as change content, serialized by Json.NET under the name
 * Content; the parameterless constructor starts with an empty map.
 */
using System;
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;

namespace Hydrogen.Net.Core.Models
{
  public class ChangeInfo : IChangeInfo
  {
    [JsonProperty(nameof(Content))]
    public Dictionary<Guid, string> Content { get; set; }

    public ChangeInfo()
    {
      Content = new Dictionary<Guid, string>();
    }

    public ChangeInfo(Dictionary<Guid, string> content)
    {
      Content = new Dictionary<Guid, string>();
      // Content ends up as the caller's dictionary itself, so a null argument leaves Content null.
      Content = content;
    }
  }
}
