/*
 * Converts between date text, DateTime values and Unix-epoch milliseconds, and answers a few date
 * questions: whole days elapsed, day of the week, and whether the clock is before the first shift
 * of the day. Static helpers do the epoch arithmetic. Instance methods format dates and turn
 * Java-style pattern letters into .NET ones. Shared state is the static CurrentDateTime override
 * and each instance's DateTimeFormat, which formatDateString4Java can overwrite. Several methods
 * catch parse errors and return a fallback value instead of throwing.
 */
using SharedClasses.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SharedClasses.ViewModel
{
    public class EquationDateFormat
    {
        /// <summary>
        /// Used with InvariantCulture by CurrentDateTimeStr and DateDifference, and as the fallback
        /// when a format argument is null or empty.
        /// </summary>
        public const string DefaultDateTimeFormat = "MM/dd/yy HH:mm:ss";
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public EquationDateFormat()
        {
            DateTimeFormat = DefaultDateTimeFormat;
        }

        public string DateTimeFormat { get; set; }

        /// <summary>
        /// Null until CurrentDateTime is assigned; it is static, so one assignment affects every
        /// instance, including outOfShiftBounds.
        /// </summary>
        private static DateTime? currentDateTime;

        /// <summary>The clock's time, or the time last set here.</summary>
        public static DateTime CurrentDateTime { get => currentDateTime ?? DateTime.Now; set => currentDateTime = value; }

        public static string CurrentDateTimeStr => DateTime.Now.ToString(DefaultDateTimeFormat, CultureInfo.InvariantCulture);

        public string EquationString { get; set; }

        public static DateTime GetSelectTime(string timeStamp, string dateTimeFormat)
        {
            if (string.IsNullOrEmpty(dateTimeFormat))
            {
                dateTimeFormat = DefaultDateTimeFormat;
            }
            // ParseExact throws FormatException when timeStamp does not match the format exactly
            // under the current culture.
            return DateTime.ParseExact(timeStamp, dateTimeFormat, CultureInfo.CurrentCulture);
        }

        public static long CurrentUnixTimeMillis()
        {
            return (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
        }

        public static long DateTimeUnixTimeMillis(string timeValue, string dateTimeFormat)
        {
            if (string.IsNullOrEmpty(dateTimeFormat))
            {
                dateTimeFormat = DefaultDateTimeFormat;
            }
            // The parsed value has Kind Unspecified and DateTime subtraction ignores Kind, so the
            // wall-clock reading is counted as if it were UTC.
            return (long)(DateTime.ParseExact(timeValue, dateTimeFormat, CultureInfo.CurrentCulture) - epoch).TotalMilliseconds;
        }

        public static string FormatDateFromEpoch(long value, string dateTimeFormat, bool isNumShift)
        {
            // Both branches build the same Unspecified-kind value; the false branch applies
            // ToLocalTime, which treats Unspecified as UTC and shifts by the local offset.
            if (isNumShift)
            {
                DateTime dateTimeValue = new DateTime(1970, 1, 1).AddMilliseconds(value);
                return dateTimeValue.ToString(dateTimeFormat, CultureInfo.CurrentCulture);
            }
            else
            {
                DateTime dateTimeValue = new DateTime(1970, 1, 1).AddMilliseconds(value);
                return dateTimeValue.ToLocalTime().ToString(dateTimeFormat, CultureInfo.CurrentCulture);
            }
        }

        public static DateTime FormatDateFromEpoch(long value)
        {
            // FromUnixTimeMilliseconds gives a zero offset, and its DateTime has Kind Unspecified,
            // so ToLocalTime treats it as UTC.
            DateTimeOffset currentTimestamp = DateTimeOffset.FromUnixTimeMilliseconds(value);
            return currentTimestamp.DateTime.ToLocalTime();
        }

        public static long FormatDateToEpoch(DateTime dateTime, int offset)
        {
            DateTimeOffset dateTimeOffset = new DateTimeOffset(dateTime);
            // Only a positive offset adds days, 86,400,000 ms each; zero or negative offsets are
            // ignored.
            if (offset > 0)
            {
                return dateTimeOffset.AddDays(offset).ToUnixTimeMilliseconds();
            }
            return dateTimeOffset.ToUnixTimeMilliseconds();
        }

        internal virtual int DateDifference(string dateStart)
        {
            double value = 0;

            try
            {
                DateTime dateValue = DateTime.ParseExact(dateStart, DefaultDateTimeFormat, CultureInfo.InvariantCulture);
                double span = (DateTime.Now - dateValue).TotalMilliseconds;
                // Divides by milliseconds per day; the int cast truncates toward zero, so 36 hours
                // ago gives 1.5 then 1, a future date goes negative, and unparseable text returns
                // 0.
                value = span / 86400000;
            }
            catch (Exception ex) { }          

            return (int)value;
        }

        internal virtual bool outOfShiftBounds(List<ShiftScheduleItem> shiftScheduleItems)
        {
            bool value = false;
            List<DateTime> temp = new List<DateTime>();
            foreach (ShiftScheduleItem item in shiftScheduleItems)
            {
                // A time-only string such as "06:00" parses to today's date at that time.
                temp.Add(formatFromTime(item.StartTime));
            }

            temp.Sort();

            DateTime formattedPoint = formatFromTime("00:00");
            // True only when the current time is strictly between today's midnight and the
            // earliest start: with starts 06:00 and 14:00, 03:00 gives true and 07:00 false. An
            // empty list makes temp[0] throw.
            if (CurrentDateTime > formattedPoint && CurrentDateTime < temp[0])
            {
                value = true;
            }

            return value;
        }

        private DateTime formatFromTime(string dateTimeValue)
        {
            return DateTime.Parse(dateTimeValue, CultureInfo.CurrentCulture);
        }

        public string FormatDateTime(DateTime date, string dateTimeFormat)
        {
            return date.ToString(dateTimeFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Now plus offset days in dateTimeFormat; offset must be non-null, since .Value throws
        /// otherwise.
        /// </summary>
        public string GetNowDateTime(string dateTimeFormat, int? offset)
        {
            DateTime now = DateTime.Now;
            now = now.AddDays(offset.Value);
            return now.ToString(dateTimeFormat, CultureInfo.CurrentCulture);
        }

        public DateTime GetNowDateTime(string dateTimeFormat, int? offset, string timeValue)
        {
            DateTime now = DateTime.Parse(timeValue,CultureInfo.CurrentCulture);
            now = now.AddDays(offset.Value);

            // Round-trips through DefaultDateTimeFormat text, so ParseExact throws FormatException
            // unless dateTimeFormat matches that exact text.
            now = DateTime.ParseExact(now.ToString(DefaultDateTimeFormat, CultureInfo.CurrentCulture), dateTimeFormat, CultureInfo.CurrentCulture);
            return now;
        }        

        public string formatDateString4Java(string equation)
        {
            // Case-insensitive, so every e or a changes, anywhere in the pattern: "EEE" becomes
            // "ddd" and "a" becomes "tt".
            equation = Regex.Replace(equation, "e", "d", RegexOptions.IgnoreCase);
            equation = Regex.Replace(equation, "a", "tt", RegexOptions.IgnoreCase);

            var dateString = equation;

            try
            {
                // Patterns of one to five characters become DateTimeFormat and get the default
                // appended: "EEE" returns "ddd MM/dd/yy HH:mm:ss"; other lengths return only
                // translated.
                if(dateString.Length > 0 && dateString.Length < 6)
                {
                    DateTimeFormat = dateString;
                    dateString += " MM/dd/yy HH:mm:ss";
                } 
            }
            catch (Exception ex) {  }

            return dateString;
        }
        internal virtual string CustomDateFormat(string DateValue, string currentDateFormat, string newDateFormat)
        {
            DateTime oldDate = DateTime.Now;

            try
            {
                newDateFormat = Regex.Replace(newDateFormat, "E", "d", RegexOptions.IgnoreCase);
                newDateFormat = Regex.Replace(newDateFormat, "a", "tt", RegexOptions.IgnoreCase);
                // If parsing fails, oldDate keeps the current time, so the result formats now
                // rather than DateValue.
                oldDate = DateTime.Parse(DateValue, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) { }

            return oldDate.ToString(newDateFormat, CultureInfo.CurrentCulture);
        }

        internal virtual int configureDayOfTheWeek(string dateTimeFormat, string equation)
        {
            int value = 0;
            try
            {
                DateTime date = new DateTime();
                date = DateTime.Parse(equation, CultureInfo.InvariantCulture);
                // DayOfWeek counts Sunday as 0 through Saturday as 6; unparseable text also
                // returns 0, the same as Sunday.
                value = (int)date.DayOfWeek;
            }
            catch (Exception ex) { }

            return value;
        }
    }
}
