/*
 * Lists MSIX device capability names as static readonly EnumString instances. Each one pairs a C#
 * field with the manifest token passed to the constructor.
 */
namespace SelraTix.Package
{
    public class MsixDeviceCapabilityName : EnumString
    {
        public MsixDeviceCapabilityName(string name) : base(name) { }

        public static readonly MsixDeviceCapabilityName Activity = new("activity");
        public static readonly MsixDeviceCapabilityName Bluetooth = new("bluetooth");
        /// <summary>
        /// The token is all lower case, so the field keeps a single capital rather than splitting
        /// words the value does not split. Serialcommunication follows the same pattern.
        /// </summary>
        public static readonly MsixDeviceCapabilityName Humaninterfacedevice = new("humaninterfacedevice");
        public static readonly MsixDeviceCapabilityName Location = new("location");
        public static readonly MsixDeviceCapabilityName LowLevel = new("lowLevel");
        public static readonly MsixDeviceCapabilityName Microphone = new("microphone");
        public static readonly MsixDeviceCapabilityName Optical = new("optical");
        public static readonly MsixDeviceCapabilityName PointOfService = new("pointOfService");
        public static readonly MsixDeviceCapabilityName Proximity = new("proximity");
        public static readonly MsixDeviceCapabilityName Radios = new("radios");
        public static readonly MsixDeviceCapabilityName Serialcommunication = new("serialcommunication");
        public static readonly MsixDeviceCapabilityName Usb = new("usb");
        public static readonly MsixDeviceCapabilityName Webcam = new("webcam");
        /// <summary>
        /// WiFiControl maps to "wiFiControl", so only the first letter is lowered.
        /// </summary>
        public static readonly MsixDeviceCapabilityName WiFiControl = new("wiFiControl");
    }
}
