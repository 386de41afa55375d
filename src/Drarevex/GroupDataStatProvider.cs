/*
 * Sends each tracked event to every IDataStatProvider that IterateWithFilter yields under
 * PluginFilter. The trackee id is the first non-empty one a provider gives, or an empty string.
 */
using System.Collections.Generic;

namespace Drarevex
{
    public class GroupDataStatProvider : GroupServiceProvider, IDataStatProvider
    {
        public void TrackEvent(string eventId, long secondsInUTC, string info)
        {
            IEnumerator<IDataStatProvider> enumerator = IterateWithFilter<IDataStatProvider>(PluginFilter);
            while (enumerator.MoveNext())
            {
                enumerator.Current.TrackEvent(eventId, secondsInUTC, info);
            }
        }

        public string GetTrackeeID()
        {
            IEnumerator<IDataStatProvider> enumerator = IterateWithFilter<IDataStatProvider>(PluginFilter);
            while (enumerator.MoveNext())
            {
                string trackeeId = enumerator.Current.GetTrackeeID();
                if (!string.IsNullOrEmpty(trackeeId))
                    return trackeeId;
            }
            return string.Empty;
        }
    }
}
