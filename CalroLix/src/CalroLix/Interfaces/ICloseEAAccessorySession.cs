/*
 * Contract with a single call that closes an accessory session.
 */
namespace CalroLix.Interfaces
{
    public interface ICloseEAAccessorySession
    {
        void CloseSession();
    }
}
