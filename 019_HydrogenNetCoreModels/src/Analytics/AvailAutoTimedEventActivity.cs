/*
 * Builds a timed analytics event whose custom dimension slots 0 through 19 start as "-" rather
 * than unset.
 */
using AVAIL.Infrastructure.Analytics;
using AvailAnalytics.Activities;

namespace Hydrogen.Net.Core.Models.Analytics
{
    public class AvailAutoTimedEventActivity : AutoTimedEventActivity
    {
        public AvailAutoTimedEventActivity(string category, string action, string label)
                : base(category, action, label)
        {
            for (int i = 0; i < 20; i++)
            {
                SetCustomDimension(i, "-");
            }
        }
    }
}
