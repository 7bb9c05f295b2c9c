using SharedClasses.ViewModel;
using Xunit;

namespace CalroLix.Tests
{
    public class DateRulesTests
    {
        [Fact]
        public void EpochMillisecondsRoundTripThroughTheLabelDateFormat()
        {
            var millis = EquationDateFormat.DateTimeUnixTimeMillis("01/02/70 06:00:00", null);

            Assert.Equal(30 * 3600 * 1000L, millis);
            Assert.Equal("01/02/70 06:00:00", EquationDateFormat.FormatDateFromEpoch(millis, EquationDateFormat.DefaultDateTimeFormat, true));
        }
    }
}
