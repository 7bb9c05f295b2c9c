/*
 * Codes for printer make and width pairs, numbered from one; zero matches no member.
 */
namespace SharedClasses.Utilities
{
    public enum PrinterSizeId : int
    {
        Bixolon2Inch = 1,
        Bixolon4Inch = 2,
        Zebra2Inch = 3,
        Brother2Inch = 4,
        Brother4Inch = 5
    }
}
