using System;

namespace Avail.UI.Extensions
{
    /// <summary>
    /// A saved value with the time it was saved, to tell whether it was saved only moments ago.
    /// </summary>
    public class StateTimestamp<T>
    {
        public StateTimestamp(T savedStateInfo)
        {
            SavedStateInfo = savedStateInfo;
            Timestamp = DateTime.Now;
        }

        public T SavedStateInfo { get; }

        public DateTime Timestamp { get; }

        public bool IsRecent(double milliseconds)
        {
            return (DateTime.Now - Timestamp).TotalMilliseconds <= milliseconds;
        }
    }
}
