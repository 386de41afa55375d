/*
 * Base runner for one guide step: subclasses override the begin, event, finish and end hooks. By
 * default IsFinished only reports stepFinished, and nothing in this base class sets that flag.
 */
using UnityEngine;

public class BaseGuideStepRunner
{
    public TableGuideStep step;
    public bool stepFinished = false;

    public BaseGuideStepRunner(TableGuideStep step)
    {
        this.step = step;
    }

    public virtual bool IsFinished(BaseGuider baseGuider)
    {
        return stepFinished;
    }
    public virtual void OnStepBegan(BaseGuider baseGuider)
    {

    }
    public virtual void OnStepEnded(BaseGuider baseGuider)
    {

    }
    public virtual void OnStepEvent(BaseGuider baseGuider, GuideEvent msg)
    {

    }
}
