/*
 * Fixed integer codes for label media kinds; zero matches no member, so default(MediaType) is
 * unnamed.
 */
namespace SharedClasses.Utilities
{
    public enum MediaType : int
    {
        DuraLabel = 1,
        Dissolvable = 2,
        ColdTempSupeRemovable = 3
    }
}
