/*
 * Event message carrying one flag. Data sets the flag and returns the same instance so the call
 * can be chained.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCurrencyActiveEvent : Subject<LevelCurrencyActiveEvent>
{
    public bool isActive;

    public LevelCurrencyActiveEvent()
    {
    }

    public LevelCurrencyActiveEvent Data(bool isActive)
    {
        this.isActive = isActive;
        return this;
    }
}
