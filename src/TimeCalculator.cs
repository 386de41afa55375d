using System.Collections.Generic;

// Named countdowns.
public class TimeCalculator : Singleton<TimeCalculator>
{
    private Dictionary<string, CountdownTimer> m_Timers = new Dictionary<string, CountdownTimer>();

    public void CreateTimeCalculator(string key, int seconds)
    {
        m_Timers[key] = new CountdownTimer(seconds);
    }

    // Seconds left, 0 once it has run out or when there is no such countdown.
    public long GetTimeLeft(string key)
    {
        CountdownTimer timer;
        return m_Timers.TryGetValue(key, out timer) ? timer.Countdown : 0;
    }

    public void RemoveTimeCalculator(string key)
    {
        m_Timers.Remove(key);
    }
}
