/*
 * Groups three constant protocol identifier strings for external devices in a struct.
 */
namespace CalroLix.Utilities
{
    public struct DeviceProtocols
    {
        public const string Bixolon = "com.bixolon.protocol";
        public const string Zebra = "com.zebra.rawport";
        public const string Brother = "com.brother.ptcbp";

    }
}
