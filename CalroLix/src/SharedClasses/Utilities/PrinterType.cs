/*
 * Integer codes for printer makes; Default is zero, so default(PrinterType) equals Default.
 */
namespace SharedClasses.Utilities
{
    public enum PrinterType : int
    {
        Default = 0,
        Bixolon = 1,
        Zebra = 2,
        Brother = 3
    }
}
