/*
 * Parses strings into integers, returning a chosen default (zero otherwise) when parsing fails, or
 * null for null or empty input.
 */
namespace CalroLix.Extensions
{
    public static class IntegerExtensions
    {
        public static int ParseInt(this string value, int defaultIntValue = 0)
        {
            return int.TryParse(value, out int result) ? result : defaultIntValue;
        }

        public static int? ParseNullableInt(this string value)
        {
            return string.IsNullOrEmpty(value) ? null : value.ParseInt();
        }
    }
}
