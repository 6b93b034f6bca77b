using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Event args passed in the OnAdFailedToLoad event. These are raised when an ad fails to load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets an optional error message explaining the .
        /// </summary>
        public string Message { get; set; }
    }
}
