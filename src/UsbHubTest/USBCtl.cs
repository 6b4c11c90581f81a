/*
 * Gathers the Windows constants, structure layouts and P/Invoke entry points that the USB and HID
 * code in this namespace uses to call setupapi.dll and hid.dll. USBUtil.FindDeviceFromGuid walks a
 * device-interface set with SetupDiGetClassDevs, SetupDiEnumDeviceInterfaces and a two-call
 * SetupDiGetDeviceInterfaceDetail, then frees the set with SetupDiDestroyDeviceInfoList.
 * GetUsbAttrAndCap calls HidD_GetAttributes, then fetches preparsed data, passes it to
 * HidP_GetCaps and frees it. The explicit-layout structs pin each field to the byte offset of the
 * packed native layout. The IOCTL_ helpers build a control code from a function-number constant
 * through DeviceManagement.CTL_CODE, and the class keeps no state.
 */
using System;
using System.Runtime.InteropServices;

namespace UsbHubTest
{
    /// <summary>
    /// P/Invoke Declarations from Microsoft.win32
    /// </summary>
    public class USBCtl
    {

        #region Constants

        /// <summary>
        /// Device type of the USB IOCTL codes; the IOCTL_ helpers pass it to CTL_CODE.
        /// </summary>
        public const UInt32 FILE_DEVICE_USB = 0x00000022;

        /// <summary>
        /// Function numbers for host-controller requests. They share one number space with the USB_
        /// hub-node numbers below, so some values repeat across the two groups.
        /// </summary>
        public const Int32 HCD_GET_STATS_1            = 255;
        public const Int32 HCD_DIAGNOSTIC_MODE_ON     = 256;
        public const Int32 HCD_DIAGNOSTIC_MODE_OFF    = 257;
        public const Int32 HCD_GET_ROOT_HUB_NAME      = 258;
        public const Int32 HCD_GET_DRIVERKEY_NAME     = 265;
        public const Int32 HCD_GET_STATS_2            = 266;
        public const Int32 HCD_DISABLE_PORT           = 268;
        public const Int32 HCD_ENABLE_PORT            = 269;
        public const Int32 HCD_USER_REQUEST           = 270;
        /// <summary>
        /// 275 is also the value of USB_RESET_HUB, so a code built from either constant is the same
        /// number.
        /// </summary>
        public const Int32 HCD_TRACE_READ_REQUEST     = 275;

        /// <summary>
        /// Hub-node function numbers run 258 to 264 here and resume at 271. The HCD_ entries fill
        /// 265 to 270, and no constant in either group uses 267.
        /// </summary>
        public const Int32 USB_GET_NODE_INFORMATION         = 258;
        public const Int32 USB_GET_NODE_CONNECTION_INFORMATION = 259;
        public const Int32 USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION = 260;
        public const Int32 USB_GET_NODE_CONNECTION_NAME    = 261;
        public const Int32 USB_DIAG_IGNORE_HUBS_ON         = 262;
        public const Int32 USB_DIAG_IGNORE_HUBS_OFF        = 263;
        public const Int32 USB_GET_NODE_CONNECTION_DRIVERKEY_NAME = 264;

        public const Int32 USB_GET_HUB_CAPABILITIES        = 271;
        public const Int32 USB_GET_NODE_CONNECTION_ATTRIBUTES = 272;
        public const Int32 USB_HUB_CYCLE_PORT              = 273;

        /// <summary>
        /// These continue the hub-node numbering at 274 to 277. 275 collides with
        /// HCD_TRACE_READ_REQUEST.
        /// </summary>
        public const Int32 USB_GET_NODE_CONNECTION_INFORMATION_EX = 274;
        public const Int32 USB_RESET_HUB                          = 275;
        public const Int32 USB_GET_HUB_CAPABILITIES_EX            = 276;
        public const Int32 USB_GET_HUB_INFORMATION_EX             = 277;

        public const Int32 USB_GET_PORT_CONNECTOR_PROPERTIES = 278;
        public const Int32 USB_GET_NODE_CONNECTION_INFORMATION_EX_V2 = 279;
        public const UInt32 DIGCF_DEFAULT         = 0x00000001; //  only valid with DIGCF_DEVICEINTERFACE
        /// <summary>
        /// The DIGCF_ values are single bits combined with |. FindDeviceFromGuid passes
        /// DIGCF_DEVICEINTERFACE | DIGCF_PRESENT = 0x10 | 0x02 = 0x12, which asks for present
        /// devices listed by interface class.
        /// </summary>
        public const UInt32 DIGCF_PRESENT         = 0x00000002;
        public const UInt32 DIGCF_ALLCLASSES      = 0x00000004;
        public const UInt32 DIGCF_PROFILE         = 0x00000008;
        public const UInt32 DIGCF_DEVICEINTERFACE = 0x00000010;

        public const Int64 FACILITY_HID_ERROR_CODE = 0x11;
        /// <summary>
        /// Worked value: 0x11 &lt;&lt; 16 | 0 = 0x00110000. It is Int64, so the Int32 status from
        /// HidP_GetCaps widens before GetUsbAttrAndCap compares the two.
        /// </summary>
        public const Int64 HIDP_STATUS_SUCCESS     = ((FACILITY_HID_ERROR_CODE) << 16) | 0x0000;

        /// <summary>
        /// Property indexes for the Property argument of SetupDiGetDeviceRegistryProperty. They are
        /// consecutive from 0x00 to 0x24, and the values must stay as listed because each one
        /// selects a different property.
        /// </summary>
        public const UInt32 SPDRP_DEVICEDESC          = (0x00000000);
        public const UInt32 SPDRP_HARDWAREID          = (0x00000001);
        public const UInt32 SPDRP_COMPATIBLEIDS       = (0x00000002);
        public const UInt32 SPDRP_UNUSED0             = (0x00000003);
        public const UInt32 SPDRP_SERVICE             = (0x00000004);
        public const UInt32 SPDRP_UNUSED1             = (0x00000005);
        public const UInt32 SPDRP_UNUSED2             = (0x00000006);
        public const UInt32 SPDRP_CLASS               = (0x00000007);
        public const UInt32 SPDRP_CLASSGUID           = (0x00000008);
        public const UInt32 SPDRP_DRIVER              = (0x00000009);
        public const UInt32 SPDRP_CONFIGFLAGS         = (0x0000000A);
        public const UInt32 SPDRP_MFG                 = (0x0000000B);
        public const UInt32 SPDRP_FRIENDLYNAME        = (0x0000000C);
        public const UInt32 SPDRP_LOCATION_INFORMATION = (0x0000000D);
        public const UInt32 SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = (0x0000000E);
        public const UInt32 SPDRP_CAPABILITIES         = (0x0000000F);
        public const UInt32 SPDRP_UI_NUMBER            = (0x00000010);
        public const UInt32 SPDRP_UPPERFILTERS         = (0x00000011);
        public const UInt32 SPDRP_LOWERFILTERS         = (0x00000012);
        public const UInt32 SPDRP_BUSTYPEGUID          = (0x00000013);
        public const UInt32 SPDRP_LEGACYBUSTYPE        = (0x00000014);
        public const UInt32 SPDRP_BUSNUMBER            = (0x00000015);
        public const UInt32 SPDRP_ENUMERATOR_NAME      = (0x00000016);
        public const UInt32 SPDRP_SECURITY             = (0x00000017);
        public const UInt32 SPDRP_SECURITY_SDS         = (0x00000018);
        public const UInt32 SPDRP_DEVTYPE              = (0x00000019);
        public const UInt32 SPDRP_EXCLUSIVE            = (0x0000001A);
        public const UInt32 SPDRP_CHARACTERISTICS      = (0x0000001B);
        public const UInt32 SPDRP_ADDRESS              = (0x0000001C);
        public const UInt32 SPDRP_UI_NUMBER_DESC_FORMAT = (0X0000001D);
        public const UInt32 SPDRP_DEVICE_POWER_DATA    = (0x0000001E);
        public const UInt32 SPDRP_REMOVAL_POLICY       = (0x0000001F);
        public const UInt32 SPDRP_REMOVAL_POLICY_HW_DEFAULT = (0x00000020);
        public const UInt32 SPDRP_REMOVAL_POLICY_OVERRIDE = (0x00000021);
        public const UInt32 SPDRP_INSTALL_STATE        = (0x00000022);
        public const UInt32 SPDRP_LOCATION_PATHS       = (0x00000023);
        public const UInt32 SPDRP_BASE_CONTAINERID     = (0x00000024);

        /// <summary>
        /// One past the last index listed above (0x24 + 1 = 0x25).
        /// </summary>
        public const UInt32 SPDRP_MAXIMUM_PROPERTY     = (0x00000025);

        /// <summary>
        /// Window-message and device-notification values kept as Int32. Being internal, they are
        /// visible only inside this assembly.
        /// </summary>
        internal const int WmDevicechange = 0x0219; // from winuser.h 
        internal const int DbtDevicearrival = 0x8000; 
        internal const int DbtDeviceremovecomplete = 0x8004;
        internal const int DbtDevtypDeviceinterface = 5;
        internal const int DbtDevtypHandle = 6;
        internal const int DeviceNotifyAllInterfaceClasses = 0x00000004;
        internal const int DeviceNotifyServiceHandle = 0x00000001;
        internal const int DeviceNotifyWindowHandle = 0x00000000;
        /// <summary>
        /// These repeat DIGCF_PRESENT and DIGCF_DEVICEINTERFACE with the same bit values, typed
        /// Int32 instead of UInt32.
        /// </summary>
        internal const int DigcfPresent = 0x00000002;
        internal const int DigcfDeviceinterface = 0x00000010;

        #endregion

        /// <summary>
        /// The members take the values 0 to 10 by position. ConnectionStatus reads this enum as a
        /// 4-byte value, so reordering or inserting members changes which status a native value
        /// maps to.
        /// </summary>
        public enum USB_CONNECTION_STATUS {
            NoDeviceConnected,
            DeviceConnected,
            DeviceFailedEnumeration,
            DeviceGeneralFailure,
            DeviceCausedOvercurrent,
            DeviceNotEnoughPower,
            DeviceNotEnoughBandwidth,
            DeviceHubNestedTooDeeply,
            DeviceInLegacyHub,
            DeviceEnumerating,
            DeviceReset
        }

        /// <summary>
        /// UsbHub is 0 and UsbMIParent is 1. NodeType in USB_NODE_INFORMATION is the first 4 bytes
        /// of that struct.
        /// </summary>
        public enum USB_HUB_NODE
        {
            UsbHub,
            UsbMIParent
        }


        #region Structures

        /// <summary>
        /// Sequential layout: 4 + 3 × 2 = 10 bytes of fields, rounded up to a multiple of 4, gives
        /// Marshal.SizeOf = 12. GetUsbAttrAndCap stores that size in Size before calling
        /// HidD_GetAttributes.
        /// </summary>
        public struct HIDD_ATTRIBUTES  
        {
            public UInt32 Size;
            public UInt16 VendorID;
            public UInt16 ProductID;
            public UInt16 VersionNumber;
        }

        public struct HIDP_CAPS
        {
            public UInt16 Usage;
            public UInt16 UsagePage;
            public UInt16 InputReportByteLength;
            public UInt16 OutputReportByteLength;
            public UInt16 FeatureReportByteLength;

            /// <summary>
            /// Seventeen UInt16 values (34 bytes) are marshaled inline. They keep every count field
            /// after them at its native offset, and changing SizeConst shifts all of those fields.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public UInt16[] Reserved;
            public UInt16  NumberLinkCollectionNodes;
            public UInt16  NumberInputButtonCaps;
            public UInt16  NumberInputValueCaps;
            public UInt16  NumberInputDataIndices;
            public UInt16  NumberOutputButtonCaps;
            public UInt16  NumberOutputValueCaps;
            public UInt16  NumberOutputDataIndices;
            public UInt16  NumberFeatureButtonCaps;
            public UInt16  NumberFeatureValueCaps;
            public UInt16  NumberFeatureDataIndices;

        }

        /// <summary>
        /// With sequential layout, Marshal.SizeOf is 4 + 16 + 4 + 4 = 28 in a 32-bit process. In a
        /// 64-bit process it is 4 + 16 + 4 + 8 = 32, with the IntPtr aligned to 8.
        /// FindDeviceFromGuid copies that size into cbSize before enumerating.
        /// </summary>
        public struct SP_DEVICE_INTERFACE_DATA 
        {
            public Int32 cbSize;
            public System.Guid InterfaceClassGuid;
            public UInt32 Flags;
            public IntPtr Reserved;
        }

        /// <summary>
        /// Only cbSize is public, so managed code can set the size but cannot read the GUID or
        /// DevInst. FindDeviceFromGuid sets cbSize from Marshal.SizeOf, which is 28 or 32 bytes, as
        /// for SP_DEVICE_INTERFACE_DATA.
        /// </summary>
        public struct SP_DEVINFO_DATA
        {
            public Int32 cbSize;
            System.Guid ClassGuid;
            UInt32 DevInst;
            IntPtr Reserved;
        }

        /// <summary>
        /// DriverKeyName starts at offset 8 and is pointer-sized. The struct therefore spans 12
        /// bytes in a 32-bit process and 16 in a 64-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public  struct USB_NODE_CONNECTION_DRIVERKEY_NAME
        {
           [FieldOffset(0)] public UInt32 ConnectionIndex;
           [FieldOffset(4)] public UInt32 ActualLength;
           [FieldOffset(8)] public IntPtr DriverKeyName;
        }

        /// <summary>
        /// The offsets follow the byte-packed descriptor, with no padding before the 2-byte fields
        /// at 2, 8, 10 and 12. The last field, bNumConfigurations, sits at 17, so the descriptor
        /// occupies 18 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public  struct USB_DEVICE_DESCRIPTOR
        {
            [FieldOffset(0)]
           public byte bLength;
            [FieldOffset(1)]
            public byte bDescriptorType;
            [FieldOffset(2)]
            public UInt16 bcdUSB;
            [FieldOffset(4)]
            public byte bDeviceClass;
            [FieldOffset(5)]
            public byte bDeviceSubClass;
            [FieldOffset(6)]
            public byte bDeviceProtocol;
            [FieldOffset(7)]
            public byte bMaxPacketSize0;
            [FieldOffset(8)]
            public UInt16 idVendor;
            [FieldOffset(10)]
            public UInt16 idProduct;
            [FieldOffset(12)]
            public UInt16 bcdDevice;
            [FieldOffset(14)]
            public byte iManufacturer;
            [FieldOffset(15)]
            public byte iProduct;
            [FieldOffset(16)]
            public byte iSerialNumber;
            [FieldOffset(17)]
            public byte bNumConfigurations;
        }

        /// <summary>
        /// The fields fill bytes 0 to 6, with wMaxPacketSize at 4 and 5 and bInterval at 6.
        /// USB_PIPE_INFO relies on this when it places ScheduleOffset at 7.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct USB_ENDPOINT_DESCRIPTOR
        {
           [FieldOffset(0)]
            public byte bLength;
           [FieldOffset(1)]
            public byte bDescriptorType;
            [FieldOffset(2)]
            public byte bEndpointAddress;
            [FieldOffset(3)]
            public byte bmAttributes;
            [FieldOffset(4)]
            public UInt16 wMaxPacketSize;
            [FieldOffset(6)]
            public byte bInterval;
        }

        // from usbioctl.h
        [StructLayout(LayoutKind.Explicit)]
        public struct USB_NODE_CONNECTION_INFORMATION
        {
            /// <summary>
            /// Packed offsets traced: ConnectionIndex 0–3, DeviceDescriptor 4–21, then single bytes
            /// at 22, 23 and 24.
            /// </summary>
            [FieldOffset(0)] 
            public UInt32 ConnectionIndex;

            /// <summary>
            /// The 18-byte descriptor placed at 4 ends at 21, which is why
            /// CurrentConfigurationValue is at 22.
            /// </summary>
            [FieldOffset(4)] 
            public USB_DEVICE_DESCRIPTOR DeviceDescriptor;

            [FieldOffset(22)] 
            public byte CurrentConfigurationValue;

            [FieldOffset(23)] 
            public byte LowSpeed;
            [FieldOffset(24)] 
            public byte DeviceIsHub;

            /// <summary>
            /// DeviceAddress takes bytes 25–26, NumberOfOpenPipes 27–30, ConnectionStatus 31–34 as
            /// a 4-byte enum, and PipeList starts at 35. Moving any of these offsets shifts every
            /// later field.
            /// </summary>
            [FieldOffset(25)] 
            public UInt16 DeviceAddress;
            [FieldOffset(27)] 
            public uint NumberOfOpenPipes;
            [FieldOffset(31)] 
            public USB_CONNECTION_STATUS ConnectionStatus;
            /// <summary>
            /// Only one USB_PIPE_INFO is laid out inline here, at offset 35.
            /// </summary>
            [FieldOffset(35)] 
            public USB_PIPE_INFO PipeList;
        }


        /// <summary>
        /// ConnectionIndex takes bytes 0–3 and ActualLength bytes 4–7, and the name bytes begin at
        /// 8.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct USB_NODE_CONNECTION_NAME
        {
           [FieldOffset(0)]
            public UInt32 ConnectionIndex;

           [FieldOffset(4)]
            public UInt32 ActualLength;

           /// <summary>
           /// Two bytes are marshaled inline at offset 8. The field is private, so callers cannot
           /// read it through this struct.
           /// </summary>
           [FieldOffset(8)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            private byte[] NodeName;

        }


        /// <summary>
        /// EndpointDescriptor covers bytes 0–6. ScheduleOffset begins at 7, right after bInterval,
        /// and runs to byte 10.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct USB_PIPE_INFO
        {
            [FieldOffset(0)]
            public USB_ENDPOINT_DESCRIPTOR EndpointDescriptor;

            [FieldOffset(7)] 
            public UInt32 ScheduleOffset;
        }

        /// <summary>
        /// Byte-packed like the native struct, so wHubCharacteristics follows bNumberOfPorts
        /// directly at offset 3.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct USB_HUB_DESCRIPTOR
        {
            public byte bDescriptorLength;
            public byte bDescriptorType;
            public byte bNumberOfPorts;
            /// <summary>
            /// With Pack = 1 this 2-byte field sits at offset 3, bPowerOnToPowerGood at 5,
            /// bHubControlCurrent at 6 and the mask at 7. The struct totals 7 + 64 = 71 bytes.
            /// </summary>
            public UInt16 wHubCharacteristics;
            public byte bPowerOnToPowerGood;
            public byte bHubControlCurrent;

            // room for 255 ports
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] bRemoveAndPowerMask;
        }


        /// <summary>
        /// The hub descriptor is byte-packed, so it fills bytes 0–70 and HubIsBusPowered follows at
        /// 71. That field is private.
        /// </summary>
        public struct USB_HUB_INFORMATION
        {
            public USB_HUB_DESCRIPTOR HubDescriptor;
            byte HubIsBusPowered;
        }


        /// <summary>
        /// NodeType is a 4-byte enum at offset 0, and HubInformation follows at offset 4.
        /// </summary>
        public struct USB_NODE_INFORMATION {
            public USB_HUB_NODE NodeType;
            public USB_HUB_INFORMATION HubInformation;
        }

        #endregion

        #region Method Prototypes

        /// <summary>
        /// CharSet.Auto binds to the Unicode entry points on Windows, so strings read back from
        /// these calls are UTF-16. FindDeviceFromGuid passes the class GUID by ref and destroys the
        /// returned set in its finally block.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SetupDiGetClassDevs(
            ref System.Guid ClassGuid,
            IntPtr Enumerator,
            IntPtr hwndParent,
            UInt32 Flags
            );

        /// <summary>
        /// This overload takes a real SP_DEVINFO_DATA, so the enumeration covers the interfaces of
        /// that one device.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiEnumDeviceInterfaces(
            IntPtr DeviceInfoSet,
            ref USBCtl.SP_DEVINFO_DATA DeviceInfoData,
            ref System.Guid InterfaceClassGuid,
            Int32 MemberIndex,
            ref USBCtl.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData
            );

        /// <summary>
        /// The IntPtr overload lets callers pass IntPtr.Zero, as FindDeviceFromGuid does, to
        /// enumerate the whole set. It returns false once MemberIndex passes the last interface,
        /// which ends that caller's loop.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiEnumDeviceInterfaces(
            IntPtr DeviceInfoSet,
            IntPtr DeviceInfoData,
            ref System.Guid InterfaceClassGuid,
            Int32 MemberIndex,
            ref USBCtl.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData
            );

        /// <summary>
        /// Overload that also returns SP_DEVINFO_DATA for the interface.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiGetDeviceInterfaceDetail(
            IntPtr DeviceInfoSet,
            ref USBCtl.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
            IntPtr DeviceInterfaceDetailData,
            Int32 DeviceInterfaceDetailDataSize,
            ref Int32 RequiredSize,
            ref USBCtl.SP_DEVINFO_DATA DeviceInfoData);

        /// <summary>
        /// FindDeviceFromGuid calls this twice. The first call passes IntPtr.Zero and size 0 only
        /// to learn RequiredSize. The second passes a buffer of that size, with its first Int32 set
        /// to the detail struct's size, and the device path is then read starting 4 bytes in.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiGetDeviceInterfaceDetail(
            IntPtr DeviceInfoSet,
            ref USBCtl.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
            IntPtr DeviceInterfaceDetailData,
            Int32 DeviceInterfaceDetailDataSize,
            ref Int32 RequiredSize,
            IntPtr DeviceInfoData);

        /// <summary>
        /// FindDeviceFromGuid calls this with the same memberIndex it uses for the interface
        /// enumeration.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiEnumDeviceInfo(
            IntPtr DeviceInfoSet,
            Int32 MemberIndex,
            ref USBCtl.SP_DEVINFO_DATA DeviceInfoData
            );

        /// <summary>
        /// Property takes one of the SPDRP_ indexes. The buffer and type are raw pointers, and
        /// RequiredSize returns the byte count the property needs.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiGetDeviceRegistryProperty(
            IntPtr DeviceInfoSet,
            ref USBCtl.SP_DEVINFO_DATA DeviceInfoData,
            UInt32 Property,
            IntPtr PropertyRegDataType,
            IntPtr PropertyBuffer,
            UInt32 PropertyBufferSize,
            ref UInt32 RequiredSize
            );

        /// <summary>
        /// Frees the set returned by SetupDiGetClassDevs. FindDeviceFromGuid calls it only when
        /// that handle is non-zero.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// Writes the HID interface class GUID into ClassGuid.
        /// </summary>
        [DllImport("hid.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void HidD_GetHidGuid(out Guid ClassGuid);

        /// <summary>
        /// The out struct receives the vendor ID, product ID and version number for an open device
        /// handle.
        /// </summary>
        [DllImport("hid.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool HidD_GetAttributes(
            IntPtr HidDeviceObject, 
            out HIDD_ATTRIBUTES Attributes);

        /// <summary>
        /// A successful call here must be paired with HidD_FreePreparsedData. GetUsbAttrAndCap
        /// frees the data right after HidP_GetCaps, before it checks the status.
        /// </summary>
        [DllImport("hid.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool HidD_GetPreparsedData(
            IntPtr HidDeviceObject, 
            out IntPtr PreparsedData);

        [DllImport("hid.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

        /// <summary>
        /// Returns a status code rather than a bool. GetUsbAttrAndCap treats only
        /// HIDP_STATUS_SUCCESS as success.
        /// </summary>
        [DllImport("hid.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int32 HidP_GetCaps(
            IntPtr PreparsedData, 
            out  HIDP_CAPS Capabilities);

        /// <summary>
        /// The report length is passed separately from the array, so it is not derived from
        /// ReportBuffer.Length.
        /// </summary>
        [DllImport("hid.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool  HidD_SetFeature(
          IntPtr HidDeviceObject, 
          byte[] ReportBuffer, 
          UInt32 ReportBufferLength);
        
        /// <summary>
        /// Same argument shape as HidD_SetFeature, with the report read into ReportBuffer.
        /// </summary>
        [DllImport("hid.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool  HidD_GetFeature(
          IntPtr HidDeviceObject,
          byte[] ReportBuffer,
          UInt32 ReportBufferLength);

        #endregion

        /// <summary>
        /// Every IOCTL helper passes FILE_DEVICE_USB as the first CTL_CODE argument and 0 for the
        /// last two. Only the function number differs.
        /// </summary>
        public static uint IOCTL_GET_HCD_DRIVERKEY_NAME()
        {
            // Function number 265.
            return DeviceManagement.CTL_CODE(FILE_DEVICE_USB, HCD_GET_DRIVERKEY_NAME, 0, 0);
        }
        
        /// <summary>
        /// HCD_GET_ROOT_HUB_NAME and USB_GET_NODE_INFORMATION are both 258. This returns the same
        /// code as IOCTL_USB_GET_NODE_INFORMATION.
        /// </summary>
        public static uint IOCTL_USB_GET_ROOT_HUB_NAME()
        {
            return DeviceManagement.CTL_CODE(FILE_DEVICE_USB, HCD_GET_ROOT_HUB_NAME, 0, 0);
        }

        /// <summary>
        /// Function number 258.
        /// </summary>
        public static uint IOCTL_USB_GET_NODE_INFORMATION()
        {
            return DeviceManagement.CTL_CODE(FILE_DEVICE_USB, USB_GET_NODE_INFORMATION, 0, 0);
        }

        /// <summary>
        /// Function number 277.
        /// </summary>
        public static uint IOCTL_USB_GET_HUB_INFORMATION_EX()
        {
            return DeviceManagement.CTL_CODE(FILE_DEVICE_USB, USB_GET_HUB_INFORMATION_EX, 0, 0);
        }

        /// <summary>
        /// Function number 259.
        /// </summary>
        public static uint IOCTL_USB_GET_NODE_CONNECTION_INFORMATION()
        {
            return DeviceManagement.CTL_CODE(FILE_DEVICE_USB, USB_GET_NODE_CONNECTION_INFORMATION, 0, 0);
        }

        /// <summary>
        /// Function number 261.
        /// </summary>
        public static uint IOCTL_USB_GET_NODE_CONNECTION_NAME()
        {
            return DeviceManagement.CTL_CODE(FILE_DEVICE_USB, USB_GET_NODE_CONNECTION_NAME, 0, 0);
        }

        /// <summary>
        /// Function number 264.
        /// </summary>
        public static uint IOCTL_USB_GET_NODE_CONNECTION_DRIVERKEY_NAME()
        {
            return DeviceManagement.CTL_CODE(FILE_DEVICE_USB, USB_GET_NODE_CONNECTION_DRIVERKEY_NAME, 0, 0);
        }
   }






    
}
