// Plain stand-in for the analytics client library the product ships with. It holds what an
// activity carries; the program's analytics service decides where activities go (the log).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace AvailAnalytics.Activities
{
    /// <summary>
    /// One tracked event: category, action, label, value and numbered custom dimensions.
    /// </summary>
    public class EventActivity
    {
        private readonly Dictionary<int, string> _customDimensions = new Dictionary<int, string>();

        public EventActivity(string action, string category, string label = null, int? value = null, bool nonInteraction = false)
        {
            Action = action;
            Category = category;
            Label = label;
            Value = value;
            NonInteraction = nonInteraction;
        }

        public string Action { get; }

        public string Category { get; }

        public string Label { get; }

        public int? Value { get; }

        public bool NonInteraction { get; }

        public void SetCustomDimension(int index, string value)
        {
            _customDimensions[index] = value;
        }

        public override string ToString()
        {
            return $"{Category}/{Action}/{Label}/{Value} [{string.Join(", ", _customDimensions)}]";
        }
    }

    /// <summary>
    /// An event that measures the time from its creation to when it is tracked.
    /// </summary>
    public class AutoTimedEventActivity : EventActivity
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public AutoTimedEventActivity(string category, string action, string label)
            : base(action, category, label)
        {
        }

        public TimeSpan Elapsed => _stopwatch.Elapsed;
    }

    /// <summary>
    /// A measured value tracked under a category and name.
    /// </summary>
    public class MeasurementActivity : EventActivity
    {
        public MeasurementActivity(string category, string action, string label = null, int? value = null)
            : base(action, category, label, value)
        {
        }
    }
}
