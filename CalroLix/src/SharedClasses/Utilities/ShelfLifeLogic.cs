/*
 * Works out a shelf-life label and an expiry time stamp from a days, hours or minutes amount, or
 * from an end-of-day count. The internal constructor does the work at once. Each non-zero unit
 * appends to the display text and adds its milliseconds to a running total, and that total is
 * added to currentTime and formatted as MM/dd/yy HH:mm. ShelfLifeValue and ShelfLifeValueMili
 * accumulate rather than replace, so every assignment builds on what is already there. The public
 * constructor only stores its arguments, while the end-of-day methods compute their results when
 * called.
 */
using System;
using System.Globalization;
using SharedClasses.ViewModel;

namespace SharedClasses.Utilities
{
    public class ShelfLifeLogic
    {
        private EquationDateFormat edf;
        private int? eOD;
        private string formatedDateValue;
        private double? shelfLifeDays;
        private double? shelfLifeHours;
        /// <summary>
        /// Captured once when the instance is created, so every expiry computed later counts from
        /// this moment and not from the time of the call.
        /// </summary>
        internal long currentTime = EquationDateFormat.FormatDateToEpoch((DateTime.Now), 0);
        private string shelfLifeValue = "";
        private long shelfLifeValueMili;
        private double? shelfLifeMinutes;
        internal ShelfLifeLogic(double shelfLifeDays, double shelfLifeHours, double shelfLifeMinutes, EquationDateFormat edf, int EOD)
        {
            
            // The Mili setter adds to the field, and the field starts at 0, so this assignment
            // leaves the total at 0.
            ShelfLifeValueMili = 0;
            ShelfLifeTextValue = "";
            EndOfDayMili = 0;
            FormatedDateValue = "";
            try
            {
                
                // Each non-zero unit appends its label and adds its milliseconds, and
                // ShelfLifeTextValue ends as the last non-zero unit. For 1 day and 2 hours the
                // text is "1 Days 2 Hrs ", the total is 86400000 + 7200000 = 93600000, and
                // ShelfLifeTextValue is "Hrs ". With all three at zero, the text stays "" and the
                // date is currentTime itself.
                if (shelfLifeDays != 0)
                {
                    long shelfLifeValueMili = (long)(shelfLifeDays * 86400000);
                    ShelfLifeValue = string.Format(CultureInfo.CurrentCulture, @"{0} Days ", shelfLifeDays);
                    ShelfLifeValueMili = shelfLifeValueMili;
                    ShelfLifeTextValue = "Days ";
                }

                if (shelfLifeHours != 0)
                {
                    long shelfLifeValueMili = (long)(shelfLifeHours * 3600000);
                    ShelfLifeValue = string.Format(CultureInfo.CurrentCulture, @"{0} Hrs ", shelfLifeHours);
                    ShelfLifeValueMili= shelfLifeValueMili;
                    ShelfLifeTextValue = "Hrs ";
                }

                if (shelfLifeMinutes != 0)
                {
                    long shelfLifeValueMili = (long)(shelfLifeMinutes * 60000);
                    ShelfLifeValue = string.Format(CultureInfo.CurrentCulture, @"{0} Min ",shelfLifeMinutes);
                    ShelfLifeValueMili = shelfLifeValueMili;
                    ShelfLifeTextValue = "Min ";
                }

                long shelfLifeMili = ShelfLifeValueMili;
                DateTime formatedDate = EquationDateFormat.FormatDateFromEpoch((currentTime + shelfLifeMili));
                FormatedDateValue = (formatedDate.ToString("MM/dd/yy HH:mm",CultureInfo.CurrentCulture));
            }
            catch (Exception)
            {
                 //nothing is getting logged here
            }
        }

        public ShelfLifeLogic(double? shelfLifeDays, double? shelfLifeHours, double? shelfLifeMinutes, EquationDateFormat edf, int? eOD)
        {
            this.shelfLifeDays = shelfLifeDays;
            this.shelfLifeHours = shelfLifeHours;
            this.shelfLifeMinutes = shelfLifeMinutes;
            this.edf = edf;
            this.eOD = eOD;
        }

        public virtual string ShelfLifeTextValue { get; set; }

        public virtual string ShelfLifeValue
        {
            get
            {
                return shelfLifeValue;
            }
            set
            {
                this.shelfLifeValue = shelfLifeValue + value;
            }

        }
        public virtual long ShelfLifeValueMili
        {
            set
            {
                this.shelfLifeValueMili = shelfLifeValueMili + value;
            }
            get
            {
                return shelfLifeValueMili;
            }

        }
        /// <summary>
        /// Reads the field written through FormatedDateValue; the two properties split one value
        /// into a getter and a setter.
        /// </summary>
        public virtual string FormattedDateValue
        {
            get
            {
                return formatedDateValue;
            }
        }

        public virtual string FormatedDateValue
        {
            set
            {
                this.formatedDateValue = value;
            }
        }

        public virtual long EndOfDayMili { get; set; }

        internal virtual string getEndOfDay(int EOD, EquationDateFormat edf)
        {
            // The field itself is cleared: the property's setter adds to the total.
            shelfLifeValueMili = 0;

            if (EOD> 0)
            {
                // The offset is one day less than EOD, in milliseconds. EOD 3 gives 3 × 86400000 −
                // 86400000 = 172800000, which lands two days after currentTime. With EOD 0 or
                // below, the total stays 0 and the date is currentTime.
                long? eodVal = (86400000L * EOD) - 86400000L;
                ShelfLifeValue= string.Format(CultureInfo.CurrentCulture, @"{0:0:00} Min", EOD); ;
                ShelfLifeValueMili = (long)eodVal;
                ShelfLifeTextValue = "EOD";
            }
            
            var shelfLifeMili = ShelfLifeValueMili;
            var formatedDate = EquationDateFormat.FormatDateFromEpoch(currentTime + shelfLifeMili);
            FormatedDateValue = (formatedDate.ToString("MM/dd/yy HH:mm",CultureInfo.CurrentCulture));
            return FormattedDateValue;
        }

        internal virtual void getEndOfDayMili(int? EOD, EquationDateFormat edf)
        {

            // A null or non-positive EOD leaves EndOfDayMili untouched. This path never changes
            // the shelf-life total or the formatted date.
            if (EOD > 0)
            {
                long? eodVal = (86400000L * EOD) - 86400000L;
                ShelfLifeValue = string.Format(CultureInfo.CurrentCulture, @"{0:D2} Min", EOD); ;
                EndOfDayMili = (long)eodVal;
            }

        }
        internal DateTime GetEndOfDayDateTime(DateTime date, int EOD)
        {
            // Moves EOD − 1 days forward, then pins the time to 23:59:59.900 local on that day.
            // EOD 1 gives the end of the given day, and EOD 2 the end of the next day.
            var copiedDate = date.AddDays(EOD - 1);
            ShelfLifeValue = string.Format(CultureInfo.CurrentCulture, @"{0:D2} Min", EOD);
            return new DateTime(copiedDate.Year, copiedDate.Month, copiedDate.Day, 23, 59, 59, 900, DateTimeKind.Local);
        }
    }
}
