/*
 * Plain property bag of device and subscriber identifiers, with no SQLite attributes and no logic.
 */
namespace SharedClasses.Model
{
    public class BrateroTelephonyAssets
    {
        public string DeviceId { get; set; }
        
        public int Cid { get; set; }

        public string Mcc { get; set; }

        public string Mnc { get; set; }

        public string SimSerialNumber { get; set; }
        
        public string SubscriberId { get; set; }

    }
}
