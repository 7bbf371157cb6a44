/*
 * Declares native entry points into the HID-to-SMBus library. Callers count the attached devices
 * for a vendor and product ID, then open one by index. The handle that HidSmbus_Open fills in is
 * passed to every other call. Reads are issued with an address read request, and the data comes
 * back through the response calls.
 */
using System;
using System.Runtime.InteropServices;

namespace SLAB_HID_TO_SMBUS
{
    /// <summary>
    /// Binding to Silicon Labs' SLABHIDtoSMBus.dll for the CP2112 adapter; each call returns the
    /// library's status, 0 on success.
    /// </summary>
    public static class CP2112_DLL
    {
        [DllImport("SLABHIDtoSMBus.dll")]
        public static extern int HidSmbus_GetNumDevices(ref uint numDevices, ushort vid, ushort pid);

        /// <summary>
        /// deviceNum is an index below the count that HidSmbus_GetNumDevices reports for the same
        /// vid and pid.
        /// </summary>
        [DllImport("SLABHIDtoSMBus.dll")]
        public static extern int HidSmbus_Open(ref IntPtr device, uint deviceNum, ushort vid, ushort pid);

        [DllImport("SLABHIDtoSMBus.dll")]
        public static extern int HidSmbus_Close(IntPtr device);

        [DllImport("SLABHIDtoSMBus.dll")]
        public static extern int HidSmbus_SetSmbusConfig(IntPtr device, uint bitRate, byte address, int autoReadRespond, ushort writeTimeout, ushort readTimeout, int sclLowTimeout, ushort transferRetries);

        [DllImport("SLABHIDtoSMBus.dll")]
        public static extern int HidSmbus_AddressReadRequest(IntPtr device, byte slaveAddress, ushort numBytesToRead, byte targetAddressSize, byte[] targetAddress);

        [DllImport("SLABHIDtoSMBus.dll")]
        public static extern int HidSmbus_ForceReadResponse(IntPtr device, ushort numBytesToRead);

        /// <summary>
        /// bufferSize is a byte, so one response holds at most 255 bytes. numBytesRead reports how
        /// many of them were filled.
        /// </summary>
        [DllImport("SLABHIDtoSMBus.dll")]
        public static extern int HidSmbus_GetReadResponse(IntPtr device, ref byte status, byte[] buffer, byte bufferSize, ref byte numBytesRead);
    }
}
