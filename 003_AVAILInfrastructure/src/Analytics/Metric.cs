/*
 * Records timing entries for each call context and appends them as CSV rows to a file. Each call
 * context lazily gets its own MetricContainer, stored in CallContext under a random slot key
 * created once per AppDomain, and that container's activity id is stamped on every entry it
 * creates. Push opens an entry with a UTC start time on one stack, and Pop stamps the stop time on
 * the newest open entry and moves it to a second stack. Log turns the current container into CSV
 * and appends it to the file under a lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Text;

namespace AVAIL.Infrastructure.Analytics
{
    public static class Metric
    {
        /// <summary>
        /// CallContext slot name: a fresh GUID without hyphens, which keeps it apart from other
        /// slot names.
        /// </summary>
        private static readonly string name = System.Guid.NewGuid().ToString("N");
        private static readonly object mLock = new object();

        public static void Start(string classname = "", [CallerMemberName]string context = "")
        {
        }

        public static void Stop()
        {
        }

        public static void Log()
        {
            // Writes from threads in this process happen one at a time, so their rows don't
            // interleave. The writer opens in append mode with UTF-16 encoding and creates the
            // file if it doesn't exist.
            lock (mLock)
            {
                using (StreamWriter sw = new StreamWriter(@"C:\temp\metrics.csv", true, Encoding.Unicode))
                {
                    sw.Write(ToCSV());
                    sw.Flush();
                }
            }
        }

        private static MetricContainer CurrentContext
        {
            get
            {
                // The first access in a call context creates the wrapper, and with it a new
                // container and activity id. It stores the wrapper so later calls in the same
                // context reuse it.
                Wrapper container = CallContext.GetData(name) as Wrapper;
                if (container == null)
                {
                    container = new Wrapper();
                    CallContext.SetData(name, container);
                }
                return container.Value;
            }
        }

        private static string ToCSV()
        {
            var sb = new StringBuilder();

            var reverse = CurrentContext.Reverse();

            foreach (var data in reverse)
            {
                sb.Append(data.ToCSV());
                sb.Append('\n');
            }

            return sb.ToString();
        }

        private sealed class Wrapper : MarshalByRefObject
        {
            public MetricContainer Value { get; set; }

            public Wrapper()
            {
                Value = new MetricContainer();
            }
        }

        private sealed class MetricContainer
        {
            private readonly ConcurrentStack<MetricData> mPushStack = new ConcurrentStack<MetricData>();
            private readonly ConcurrentStack<MetricData> mPopStack = new ConcurrentStack<MetricData>();

            public readonly string ActivityId = System.Guid.NewGuid().ToString();

            public void Push(string className, string methodName)
            {
                mPushStack.Push(new MetricData()
                {
                    ActivityId = this.ActivityId,
                    ClassName = className,
                    MethodName = methodName,
                    StartTime = DateTime.UtcNow
                });
            }

            public void Pop()
            {
                // Takes the most recently pushed entry, so pushes and pops must nest like calls.
                mPushStack.TryPop(out var value);
                value.StopTime = DateTime.UtcNow;
                mPopStack.Push(value);
            }

            public IEnumerable<MetricData> Reverse()
            {
                // A ConcurrentStack enumerates newest first, so the push stack is reversed to list
                // open entries in start order. Only when no entry is open are the stopped entries
                // returned, newest-stopped first.
                if (mPushStack.Count > 0)
                {
                    return mPushStack.Reverse();
                }
                else
                {
                    return mPopStack;
                }
            }

        }

        private sealed class MetricData
        {
            public string ActivityId { get; set; }
            public string ClassName { get; set; }
            public string MethodName { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime StopTime { get; set; }

            public override string ToString()
            {
                return string.Format("ActivityId: {0}, MethodName: {1}, StartTime: {2}, StopTime: {3}", ActivityId, MethodName, StartTime, StopTime);
            }

            public string ToCSV()
            {
                // Produces six columns: activity id, class, method, start, stop and duration in
                // milliseconds; for example, a start of 10:00:00.000 and a stop of 10:00:01.250
                // give 1250. Invariant culture keeps the timestamp format independent of the
                // machine's locale.
                return string.Format("{0},{1},{2},{3},{4},{5}",
                    ActivityId,
                    ClassName,
                    MethodName,
                    StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture),
                    StopTime.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture),
                    (StopTime - StartTime).TotalMilliseconds);
            }
        }
    }
}
