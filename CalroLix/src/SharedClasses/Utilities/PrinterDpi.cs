/*
 * Each member's integer value is the resolution itself, e.g. (int)Brother4Inches gives 300.
 */
namespace SharedClasses.Utilities
{
    public enum PrinterDpi : int
    {
        DefaultDpi = 203,
        Brother4Inches = 300
    }
}
