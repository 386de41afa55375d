/*
 * Analytics service: tracks game events and names the device it tracks.
 */
namespace Drarevex
{
    public interface IDataStatProvider : IServiceProvider
    {
        void TrackEvent(string eventId, long secondsInUTC, string info);
        string GetTrackeeID();
    }
}
