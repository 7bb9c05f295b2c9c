/*
 * Declares one call that displays a general alert from a message.
 */
namespace CalroLix
{
    public interface IMethods
    {
        void DisplayGeneralAlert(string msg);
    }
}
