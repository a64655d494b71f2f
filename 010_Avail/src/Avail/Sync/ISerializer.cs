using System;
using System.Linq;

namespace Avail.Sync
{
  /// <summary>
  /// Defines a serializer that supports moving between .NET objects and string 
  /// representations of those objects.
  /// </summary>
  public interface ISerializer
  {
    /// <summary>
    /// Serializes the specified object.
    /// </summary>
    Object Serialize(Object @object);

    /// <summary>
    /// Restores an object from a serialized instance of that object.
    /// </summary>
    Object Deserialize(Object @object);

  }
}
