/*
 * Bit flags describing what a device supports; each named value is a distinct bit, so several
 * combine with bitwise OR.
 */
using System;

namespace USBDetector
{
    /// <summary>
    /// Device capabilities
    /// </summary>
    [Flags]
    public enum DeviceCapabilities
    {
        /// <summary>
        /// Zero, so HasFlag(Unknown) is true for every value.
        /// </summary>
        Unknown        = 0x0000,
        LockSupported  = 0x0001,
        EjectSupported = 0x0002,
        Removable      = 0x0004,
        DockDevice     = 0x0008,
        UniqueId       = 0x0010,
        SilentInstall  = 0x0020,
        RawDeviceOk    = 0x0040,
        SurpriseRemovalOk = 0x0080,
        HardwareDisabled = 0x0100,
        NonDynamic     = 0x0200,
    }
}
