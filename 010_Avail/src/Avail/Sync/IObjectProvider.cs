/*
 * Declares loading, saving and deleting application objects by an untyped id.
 */
using System;

namespace Avail.Sync
{
  public interface IObjectProvider
  {
    Object GetObjectById(Object id);
    void SaveOrUpdateObject(Object @object, Object id);
    void DeleteObjectById(Object id);
  }
}
