/*
 * Sends analytics events and handled errors to App Center, tagged with the current location code,
 * and does nothing when that code is blank.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using SharedClasses;

namespace SharedClasses.Utilities
{
    public class TrackEvent
    {
        public static IDictionary<string, string> dictEvent = new Dictionary<string, string>();

        public static void TrackThisEvent(IDictionary<string, string> pEvent)
        {
            if (string.IsNullOrWhiteSpace(AppSettings.LocationCode))
            {
                return;
            }
            Analytics.TrackEvent(AppSettings.LocationCode, pEvent);
        }

        public static void TrackThisError(Exception ex, [CallerMemberName] string memberName = "")
        {            
            if (string.IsNullOrWhiteSpace(AppSettings.LocationCode))
            {
                return;
            }
            // This static dictionary is shared by all callers and is cleared and refilled on each
            // call, so it holds only the latest error's method name and location.
            dictEvent.Clear();
            dictEvent.Add("Method Name", memberName);
            dictEvent.Add("Location", AppSettings.LocationCode);
            Crashes.TrackError(ex, dictEvent);
        }
    }
}
