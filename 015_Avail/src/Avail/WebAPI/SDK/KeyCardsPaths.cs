/*
 * Builds the key card layouts path with the channel id as a query value. The Guid and string
 * overloads share one template.
 */
using System;

namespace Avail.WebAPI.SDK
{
    public class KeyCardsPaths
    {
        public const string KEYCARD_LAYOUTS = "keycards/layouts?channelId={0}";

        public static string GetKeyCardsPath(Guid channelId)
        {
            return string.Format(KEYCARD_LAYOUTS, channelId);
        }

        public static string GetKeyCardsPath(string channelId)
        {
            return string.Format(KEYCARD_LAYOUTS, channelId);
        }
    }
}
