namespace BelviVo.Native
{
    /// <summary>
    /// The serial ports of this system as the GPS settings offer them to pick by hand.
    /// </summary>
    public static class DeviceFactory
    {
        /// <summary>
        /// The name of a USB serial port of the Mac without its number, as the device detection
        /// finds GPS receivers.
        /// </summary>
        public const string ComPortPrefix = "/dev/tty.usbmodem";
    }
}
