/*
 * Native analytics service: hands each tracked event to the Java caller and asks it for the
 * trackee id.
 */
using Drarevex.PluginStructs;
using UnityEngine;

namespace Drarevex
{
    public class AndroidDataStatProvider : AndroidServiceProvider, IDataStatProvider
    {
        public AndroidDataStatProvider(AndroidJavaObject caller, PluginDefine[] plugins) : base(caller, plugins)
        {}

        public void TrackEvent(string eventId, long secondsInUTC, string info)
        {
            m_Caller.Call("trackEvent", eventId, secondsInUTC, info);
        }

        public string GetTrackeeID()
        {
            return m_Caller.Call<string>("getTrackeeID");
        }
    }
}
