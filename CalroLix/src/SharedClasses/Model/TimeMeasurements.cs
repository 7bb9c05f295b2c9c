/*
 * Formats a stopwatch's elapsed time as a labelled seconds string.
 */
using System;
using System.Diagnostics;

namespace SharedClasses.Model
{
    public class TimeMeasurements
    {
        public static string DisplayStopWatch(Stopwatch watch, string pValue)
        {
            // For example, 1500 ms with "Load" gives "Load : 1.5 sec.".
            return $"{pValue} : {TimeSpan.FromMilliseconds(watch.ElapsedMilliseconds).TotalSeconds} sec.";
        }
    }

}
