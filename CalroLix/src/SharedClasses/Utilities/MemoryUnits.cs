using System;

namespace SharedClasses.Utilities
{
///The MemoryUnits struct offers some constants that allow the user to compute Free
///and Total memory as MB or GB values since the system as Bytes
/// 1 Kilobyte = 1024 Bytes
/// 
/// 1 Megabyte = 1048576 Bytes
/// 
/// 1 Gigabyte = 1073741824 Bytes
/// 
/// 1 Terabyte = 1099511627776 Bytes
/// 
/// Memory isn't usually available in Terabyte values so these are not included in the list
public struct MemoryUnits
{
    public const double Byte = 8;
    public const double Kb = 1024;
    
    /// <summary>
    /// Divide a byte count by this to get megabytes, e.g. 3145728 / 1048576 = 3.
    /// </summary>
    public const double MB = 1048576;
    
    /// <summary>
    /// Same for gigabytes: 2147483648 / 1073741824 = 2.
    /// </summary>
    public const double GB = 1073741824;
    
}
}
