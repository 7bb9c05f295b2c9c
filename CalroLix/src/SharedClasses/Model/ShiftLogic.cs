/*
 * Works out when the current work shift ends, optionally several shifts ahead, and separately
 * turns a thaw duration into an end time. getShiftLogic loads the stored schedule and sorts its
 * items by Order. NewShiftLogic then gives each item a today-based ExpiryDateTime from the next
 * item's StartTime and picks the current shift. For more than one shift it hands off to
 * RemainingShiftLogic, which pushes that item's expiry forward shift by shift, and because the
 * list items are changed in place, original messages and starts are read from a copy taken first.
 * ThawLogic works alone: it adds the thaw length to the current Unix time in milliseconds and
 * formats the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalroLix.DataSources;

namespace SharedClasses.Model
{
    internal class ShiftLogic
    {
        /// <summary>
        /// Starts as an empty item. After NewShiftLogic it points at an element of the loaded list,
        /// not a copy, so later changes to it change that element.
        /// </summary>
        ShiftScheduleItem currentShiftItem = new ShiftScheduleItem();
        /// <summary>
        /// Copies of the last and first items, taken before the loop rewrites values on the list.
        /// </summary>
        ShiftScheduleItem lastShiftItem;
        ShiftScheduleItem firstShift;
        /// <summary>
        /// Shared scratch value for every TryParse of a StartTime, so each parse overwrites it.
        /// </summary>
        TimeSpan ts = new TimeSpan(0, 0, 0, 0);
        internal virtual long ShiftLogicMili { get; set; }
        internal virtual string ShiftMessage { get; set; }

        public DateTime ShiftExpDate { get; internal set; }

        /// <summary>
        /// Copy of the sorted items without ExpiryDateTime. It is used to read each shift's
        /// original message and start after the list items have been changed.
        /// </summary>
        List<ShiftScheduleItem> deepCopyOfShift;
        /// <summary>
        /// Fills ShiftExpDate and ShiftMessage for the prep item's NumShifts. Any exception is
        /// caught and dropped, which leaves both properties as they were.
        /// </summary>
        internal virtual void getShiftLogic(FoodItemPrep foodItemID)
        {

            try
            {
                ShiftSchedule shiftScedule = ShiftScheduleDataSource.getShiftSchedule();
                if (shiftScedule != null)
                {
                    var shiftItems = ShiftScheduleItemDataSource.getShiftScheduleItems(shiftScedule.ShiftScheduleId);
                    // The sort order matters: each item's expiry comes from the item after it, and
                    // the last item wraps to the first.
                    NewShiftLogic(shiftItems.OrderBy(o => o.Order).ToList(), DateTime.Now, foodItemID.NumShifts);
                }
                ShiftExpDate = currentShiftItem.ExpiryDateTime.Value;

                ShiftMessage = currentShiftItem?.ShiftMessage;
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Example: items start at 06:00, 14:00 and 22:00, none with UseStartDate, and dt is today
        /// at 10:00. Item 0 expires today at 14:00 and item 1 today at 22:00. Item 2 gets today
        /// 23:59:59.900, plus 2 s and 6 h, which is tomorrow 06:00:01.900, with the message "06:00
        /// AM". The current item is then item 0.
        /// </summary>
        private void NewShiftLogic(List<ShiftScheduleItem> shiftScheduleItems, DateTime dt, int numShift)
        {
            // Taken before the loop below rewrites ShiftMessage on the last item, so the stored
            // message can still be read by index.
            deepCopyOfShift = shiftScheduleItems.ConvertAll(s => new ShiftScheduleItem
            {
                Order = s.Order,
                RowId = s.RowId,
                ShiftDay = s.ShiftDay,
                ShiftMessage = s.ShiftMessage,
                ShiftScheduleId = s.ShiftScheduleId,
                ShiftScheduleItemId = s.ShiftScheduleItemId,
                StartTime = s.StartTime,
                UseStartDate = s.UseStartDate
            });

            for (int i = 0; i < shiftScheduleItems.Count; i++)
            {
                var item = shiftScheduleItems[i];
                if (i == 0)
                {
                    firstShift = new ShiftScheduleItem
                    {
                        Order = item.Order,
                        RowId = item.RowId,
                        ShiftDay = item.ShiftDay,
                        ShiftMessage = item.ShiftMessage,
                        ShiftScheduleId = item.ShiftScheduleId,
                        ShiftScheduleItemId = item.ShiftScheduleItemId,
                        StartTime = item.StartTime,
                        UseStartDate = item.UseStartDate
                    };
                }

                if (i == shiftScheduleItems.Count - 1)
                {
                    lastShiftItem = new ShiftScheduleItem
                    {
                        Order = item.Order,
                        RowId = item.RowId,
                        ShiftDay = item.ShiftDay,
                        ShiftMessage = item.ShiftMessage,
                        ShiftScheduleId = item.ShiftScheduleId,
                        ShiftScheduleItemId = item.ShiftScheduleItemId,
                        StartTime = item.StartTime,
                        UseStartDate = item.UseStartDate
                    };
                }

                ShiftScheduleItem shiftItem = null;
                if (i + 1 < shiftScheduleItems.Count())
                {
                    shiftItem = shiftScheduleItems[i + 1];
                }

                // A StartTime that fails to parse leaves this item's expiry unset by this step.
                if (shiftItem != null && TimeSpan.TryParse(shiftItem.StartTime, out ts))
                {
                    item.ExpiryDateTime = GetDateTime(dt.Year, dt.Month, dt.Day, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                }

                if (shiftItem == null)
                {
                    // The last item has no next start, so it first ends at 23:59:59.900 today.
                    item.ExpiryDateTime =
                    GetDateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59, 900);
                    shiftItem = deepCopyOfShift[i];
                    // With UseStartDate the last shift ends at the end of today and keeps its
                    // stored message. Otherwise it runs into tomorrow's first shift start.
                    if (shiftItem != null && shiftItem.UseStartDate)
                    {
                        item.ShiftMessage = shiftItem.ShiftMessage;
                    }
                    else if (shiftItem != null && !shiftItem.UseStartDate && TimeSpan.TryParse(firstShift.StartTime, out ts))
                    {
                        // 23:59:59.900 plus 2 s crosses into tomorrow, and then the first start's
                        // ticks are added. A 06:00 start gives 06:00:01.900 and the message "06:00
                        // AM".
                        item.ExpiryDateTime = item.ExpiryDateTime.Value.AddSeconds(2).AddTicks(ts.Ticks);
                        item.ShiftMessage = item.ExpiryDateTime.Value.ToString(@"hh\:mm tt");
                    }
                }
            }

            // Picks the first item in Order whose expiry is at or after the current clock.
            currentShiftItem = GetCurrentShiftItem(shiftScheduleItems);
            // Before the first shift's start, the last shift, begun the day before, is still the
            // current one when it runs into the first shift's start, which is today.
            if (!lastShiftItem.UseStartDate && TimeSpan.TryParse(firstShift.StartTime, out ts) && dt.TimeOfDay < ts)
            {
                currentShiftItem = shiftScheduleItems.Last();
                currentShiftItem.ExpiryDateTime = GetDateTime(dt.Year, dt.Month, dt.Day, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
            }
            // Only runs for more than one shift. With 0 or 1, the current item's expiry stands.
            if (numShift > 1)
            {
                RemainingShiftLogic(shiftScheduleItems, numShift);
            }
        }

        /// <summary>
        /// Every expiry is built as a local-kind time from these parts.
        /// </summary>
        private DateTime GetDateTime(int y, int m, int d, int hh, int min, int ss, int ms)
        {
            return new DateTime(y, m, d, hh, min, ss, ms, DateTimeKind.Local);
        }

        /// <summary>
        /// Returns the first item in list order whose expiry is at or after the current clock, or
        /// null when there is none. Every item must already have an ExpiryDateTime.
        /// </summary>
        private ShiftScheduleItem GetCurrentShiftItem(List<ShiftScheduleItem> shiftSchedules)
        {
            var shiftItemGet = shiftSchedules.Where(cs => cs.ExpiryDateTime.Value.Ticks >= DateTime.Now.Ticks && !(cs.ExpiryDateTime.Value.Ticks < DateTime.Now.Ticks));
            if (shiftItemGet == null)
            {
                return null;
            }
            return shiftItemGet.FirstOrDefault();
        }

        /// <summary>
        /// Moves the current item's expiry forward across numShift shifts, counting its own.
        /// Example with the 06:00, 14:00, 22:00 schedule, current item 0 expiring at 14:00 and
        /// numShift 3: pass 0 sets 14:00 again and pass 1 sets 22:00. Pass 2 reaches the last shift
        /// and sets 23:59:59.900 plus 6 h, which is tomorrow 05:59:59.900, shown as "06:00 AM".
        /// </summary>
        private void RemainingShiftLogic(List<ShiftScheduleItem> shiftScheduleItems, int numShift)
        {
            // For any shift but the last, counting starts 2 s past its expiry. For the last shift,
            // its expiry itself is used.
            DateTime startDate = lastShiftItem.RowId != currentShiftItem.RowId ? currentShiftItem.ExpiryDateTime.Value.AddSeconds(2) : currentShiftItem.ExpiryDateTime.Value;
            // Position of the current item, found by comparing RowId only.
            int index = shiftScheduleItems.FindIndex((ShiftScheduleItem inxd) => inxd.RowId == currentShiftItem.RowId);
            for (int i = 0; i < numShift; i++)
            {
                ShiftScheduleItem shiftItem = null;
                if (index + 1 < shiftScheduleItems.Count())
                {
                    // The next shift comes from the copy, because the list items hold changed
                    // values.
                    shiftItem = deepCopyOfShift[index + 1];
                }

                if (shiftItem != null && TimeSpan.TryParse(shiftItem.StartTime, out ts))
                {
                    // The expiry moves to startDate's day at the next shift's start, and the
                    // message is the one stored for the shift at index.
                    currentShiftItem.ExpiryDateTime = GetDateTime(startDate.Year, startDate.Month, startDate.Day, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    currentShiftItem.ShiftMessage = deepCopyOfShift[index]?.ShiftMessage;
                }

                else if (shiftItem == null)
                {
                    shiftItem = deepCopyOfShift[index];
                    if (shiftItem != null && shiftItem.UseStartDate)
                    {
                        currentShiftItem.ExpiryDateTime =
                        GetDateTime(startDate.Year, startDate.Month, startDate.Day, 23, 59, 59, 900);
                        currentShiftItem.ShiftMessage = shiftItem.ShiftMessage;
                    }
                    else if (shiftItem != null && i != 0 && !shiftItem.UseStartDate && TimeSpan.TryParse(firstShift.StartTime, out ts))
                    {
                        // Skipped on the first pass, so a last shift that already runs into
                        // tomorrow's first start keeps that expiry. Otherwise it ends at
                        // startDate's 23:59:59.900 plus the first start. The 3 s added for the
                        // message carry 05:59:59.900 over to the "06:00 AM" minute.
                        currentShiftItem.ExpiryDateTime =
                        GetDateTime(startDate.Year, startDate.Month, startDate.Day, 23, 59, 59, 900)
                        .AddTicks(ts.Ticks);
                        currentShiftItem.ShiftMessage = (currentShiftItem.ExpiryDateTime.Value).AddSeconds(3).ToString(@"hh\:mm tt");
                    }
                }

                // The next pass starts 2 s after this expiry. index wraps to 0 after the last
                // shift, so the schedule repeats on the following day.
                startDate = currentShiftItem.ExpiryDateTime.Value.AddSeconds(2);
                index += 1;
                if (index >= shiftScheduleItems.Count())
                {
                    index = 0;
                }
            }

        }

    }

    /// <summary>
    /// Turns one thaw duration into an end time. Only one unit counts: a nonzero day value
    /// overrides hours and hours override minutes, rather than adding up. Example: thawHours 1.5
    /// with thawMinutes 30 gives ThawValueMili 5,400,000 and ThawValue "1.5 Hrs" in an en-US
    /// culture.
    /// </summary>
    public class ThawLogic
    {
        public ThawLogic(int? thawDays, double? thawHours, double? thawMinutes, ViewModel.EquationDateFormat edf)
        {
            ThawValueMili = 0;
            ThawTextValue = "";

            // A null part counts as 0 and is skipped.
            if ((thawMinutes ?? 0) != 0)
            {
                // Minutes times 60,000 ms, and the cast cuts off any fraction of a millisecond.
                var tm = 60000 * thawMinutes;
                long thawMin = (long)tm.Value;
                ThawValue = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} Min", thawMinutes);
                ThawValueMili = thawMin;
                ThawTextValue = "Min";
            }
            if ((thawHours ?? 0) != 0)
            {
                // Hours times 3,600,000 ms.
                var tm = 3600000 * thawHours;
                long hrs = (long)tm.Value;
                ThawValue = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} Hrs", thawHours);
                ThawValueMili = hrs;
                ThawTextValue = "Hrs";
            }
            if ((thawDays ?? 0) != 0)
            {
                // Days times 86,400,000 ms.
                var tm = 1000 * 60 * 60 * 24 * thawDays;
                long days = tm.Value;
                ThawValue = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} Days", thawDays);
                ThawValueMili = days;
                ThawTextValue = "Days";
            }

            // ModifiedMili is now in Unix milliseconds plus the thaw length. With no thaw part it
            // is just now, ThawValue stays null and ThawTextValue stays empty.
            var utcMil = ViewModel.EquationDateFormat.CurrentUnixTimeMillis();
            var thaw = ThawValueMili;
            ModifiedMili = utcMil + thaw;

            // The end time is formatted with the current culture into FormatedDateValue.
            var localtime = ViewModel.EquationDateFormat.FormatDateFromEpoch(ModifiedMili);
            var formatedDate = localtime.ToString(System.Globalization.CultureInfo.CurrentCulture);
            FormatedDateValue = formatedDate;
        }

        public virtual string ThawValue { get; set; }
        public virtual string ThawTextValue { get; set; }
        public virtual long ThawValueMili { get; set; }
        public virtual string FormatedDateValue { get; set; }
        public virtual long ModifiedMili { get; set; }
    }
}
