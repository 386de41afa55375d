/*
 * Carries the failure message that OnAdLoadFail logs and forwards to the dispatcher.
 */
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The event arguments passed when an adView fails to load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message{ get; set;}
    }
}
