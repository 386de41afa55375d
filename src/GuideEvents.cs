/*
 * Event payloads sent through the event manager: GuideEvent carries which trigger happened, and
 * GuideSkipEvent carries nothing.
 */
using UnityEngine;

public class GuideEvent : Subject<GuideEvent>
{
    public GuideStepTriggerType trigger;
    /// <summary>
    /// Returns this so the call can be chained when triggering.
    /// </summary>
    public GuideEvent Data(GuideStepTriggerType trigger)
    {
        this.trigger = trigger;
        return this;
    }
}

public class GuideSkipEvent : Subject<GuideSkipEvent>
{
    public GuideSkipEvent Data()
    {
        return this;
    }
}
