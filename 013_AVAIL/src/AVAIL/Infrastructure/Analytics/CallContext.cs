/*
 * Stores named values that follow the current async flow. Each name gets one shared AsyncLocal the
 * first time SetData is called for it, and GetData returns null for unknown names.
 */
using System.Threading;
using System.Collections.Concurrent;

namespace AVAIL.Infrastructure.Analytics;

public static class CallContext
{
    static ConcurrentDictionary<string, AsyncLocal<object>> state = new ConcurrentDictionary<string, AsyncLocal<object>>();

    public static void SetData(string name, object data) =>
        state.GetOrAdd(name, _ => new AsyncLocal<object>()).Value = data;

    public static object GetData(string name)
    {
        return state.TryGetValue(name, out AsyncLocal<object> data) ? data.Value : null;
    }   
}
