using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace UsbHubTest
{
    /// <summary>
    /// Static helpers sharing one device list. Each FindDeviceFromGuid call replaces the whole
    /// list, and indexes given to DEVICE_NAME and Get_att_capab refer to the latest enumeration.
    /// </summary>
    public class USBUtil
    {

        // structure to store info about HID device
        private class DEVICE_INFO_STRUCT
        {
            public string DevName;			 // i.e. \\?\H:#Vendor....
        }

        // list to store information about each HID device on the system
        private static List<DEVICE_INFO_STRUCT> m_ListDevices = new List<DEVICE_INFO_STRUCT>();

        // GUID used for HID interface detection
        public static System.Guid HID_GUID_INTERFACE =
        new System.Guid("{0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30}}");

        /// <summary>
        /// Returns true only if attributes, preparsed data and capabilities were all read.
        /// Preparsed data is requested only after attributes succeed. On false, hidCap may be left
        /// unset.
        /// </summary>
        public static bool GetUsbAttrAndCap(
            IntPtr hUsbDevice,
            ref USBCtl.HIDD_ATTRIBUTES hidAtt,
            ref USBCtl.HIDP_CAPS hidCap)
        {
            hidAtt.Size = (uint)Marshal.SizeOf(typeof(USBCtl.HIDD_ATTRIBUTES));

            IntPtr lpData;

            // get attributes of the device
            if ((USBCtl.HidD_GetAttributes(hUsbDevice, out hidAtt) == true) &&
                 (USBCtl.HidD_GetPreparsedData(hUsbDevice, out lpData) == true))
            {

                //read capabilities of the device
                int iRtn = USBCtl.HidP_GetCaps(lpData, out hidCap);
                USBCtl.HidD_FreePreparsedData(lpData);

                if (USBCtl.HIDP_STATUS_SUCCESS == iRtn)
                {
                    return true;
                }
            }

            return false;
        } // GetUsbAttrAndCap



        /// <summary>
        /// This property returns the number of USB devices stored in the device list.
        /// </summary>
    
            public static int DEVICE_COUNT
        {
            get
            {
                return m_ListDevices.Count;
            }//get
        }//DEVICE_COUNT

        /// <summary>
        /// Valid indexes are 0 to DEVICE_COUNT - 1. Any other index makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string DEVICE_NAME(int index)
        {
            return m_ListDevices[index].DevName;
        }

        /// <summary>
        /// Rebuilds the list with the interface path of every present interface of the given class.
        /// If a call throws partway, the list keeps only the devices added before the exception.
        /// </summary>
        public static void FindDeviceFromGuid(Guid guid)
        {
            Int32 requiredSize = 0;
            IntPtr device = new System.IntPtr();
            Boolean noMoreData = false;
            USBCtl.SP_DEVICE_INTERFACE_DATA diData = new USBCtl.SP_DEVICE_INTERFACE_DATA();

            try
            {
                // clear the device list
                m_ListDevices.Clear();

                // get a handle to all devices that are part of the specified GUID class
                device = USBCtl.SetupDiGetClassDevs(ref guid, 
                    IntPtr.Zero, IntPtr.Zero, USBCtl.DIGCF_DEVICEINTERFACE | USBCtl.DIGCF_PRESENT);


                // set the size of the diData structure
                diData.cbSize = Marshal.SizeOf(diData);
                // noMoreData turns true when enumeration ends, that is, when
                // SetupDiEnumDeviceInterfaces returns false. memberIndex advances on every pass,
                // so each interface is visited once in index order.
                Int32 memberIndex = 0;

                // start the enumeration 
                while (!noMoreData)
                {
                    // Get a device interface from a device information set.
                    bool result = USBCtl.SetupDiEnumDeviceInterfaces(
                    device,
                    IntPtr.Zero,
                    ref guid,
                    memberIndex,
                    ref diData);

                    // if result is FALSE, there are no more devices
                    if (result == false)
                    {
                        noMoreData = true;
                    }
                    else
                    {
                        // Get the buffer size for this device detail instance (returned in the requiredSize variable).
                        USBCtl.SetupDiGetDeviceInterfaceDetail(
                        device,
                        ref diData,
                        IntPtr.Zero,
                        0,
                        ref requiredSize,
                        IntPtr.Zero);


                        // allocate a chunk of unmanaged memory of the size of requiredSize
                        IntPtr hMem = Marshal.AllocHGlobal(requiredSize);

                        // size of interface structure must be set
                        int structSize = 0;
                        // cbSize of the detail struct is its fixed header size, not the buffer
                        // size: 8 in a 64-bit process, 4 + char size in a 32-bit one (6 for
                        // Unicode, 5 for ANSI). It must be written at the start of the buffer
                        // before the second detail call, or that call fails.
                        if (IntPtr.Size == 8)
                        {
                            structSize = 8;
                        }
                        else
                        {
                            structSize = 4 + Marshal.SystemDefaultCharSize;
                        }

                        DEVICE_INFO_STRUCT devInfo = new DEVICE_INFO_STRUCT();

                        Marshal.WriteInt32(hMem, structSize);

                        // get information about this device interface
                        USBCtl.SetupDiGetDeviceInterfaceDetail(
                        device,
                        ref diData,
                        hMem,
                        requiredSize,
                        ref requiredSize,
                        IntPtr.Zero);

                        // add 4 to the hMem pointer, then read from that address
                        IntPtr namePtr = new IntPtr(hMem.ToInt64() + 4);
                        // The device path starts right after the 4-byte cbSize field and is
                        // null-terminated.
                        devInfo.DevName = Marshal.PtrToStringAuto(namePtr);

                        // get device info data
                        USBCtl.SP_DEVINFO_DATA devData = new USBCtl.SP_DEVINFO_DATA();
                        devData.cbSize = Marshal.SizeOf(devData);
                        USBCtl.SetupDiEnumDeviceInfo(device, memberIndex, ref devData);

                        // add the device to the device list
                        m_ListDevices.Add(devInfo);

                        // free the HGlobal memory
                        if (hMem != IntPtr.Zero)
                        {
                            // Freed on every pass so each iteration's buffer is released before
                            // the next allocation.
                            Marshal.FreeHGlobal(hMem);
                        }
                    }

                    // increment the memberIndex
                    memberIndex++;

                } // while
            }
            finally
            {
                // The device info set must be destroyed even if enumeration throws.
                if (device != IntPtr.Zero)
                {
                    // clean up the device interface
                    USBCtl.SetupDiDestroyDeviceInfoList(device);
                }
            }
        }//FindDeviceFromGuid


        /// <summary>
        /// Opens the listed device, reads its attributes and capabilities, and closes the handle.
        /// An index outside the list does nothing, and any exception is swallowed.
        /// </summary>
        public static void Get_att_capab(int index)
        {
            if ((index >= 0) && (index < m_ListDevices.Count) && (m_ListDevices.Count > 0))
            {
                try
                {
                    IntPtr hUsbDevice = DeviceManagement.CreateFile(
                            m_ListDevices[index].DevName,
                            0, // dwDesiredAccess - 0 == device query only
                            DeviceManagement.FILE_SHARE_READ | DeviceManagement.FILE_SHARE_WRITE,
                            0, 
                            DeviceManagement.OPEN_EXISTING,
                            DeviceManagement.FILE_ATTRIBUTE_NORMAL,
                            0);
                    // A failed CreateFile returns INVALID_HANDLE_VALUE. In that case nothing is
                    // opened and nothing needs closing.
                    if (hUsbDevice != DeviceManagement.INVALID_HANDLE_VALUE)
                    {

                        // Found a device; get the information
                        USBCtl.HIDD_ATTRIBUTES hidAttributes = new USBCtl.HIDD_ATTRIBUTES();
                        USBCtl.HIDP_CAPS hidCapabilities = new USBCtl.HIDP_CAPS();

                        GetUsbAttrAndCap(hUsbDevice, ref hidAttributes, ref hidCapabilities);

                        // close handle
                        DeviceManagement.CloseHandle(hUsbDevice);
                    }
                }
                catch (Exception)
                {
                }
            }

        }//Get_att_capab




    }

    
}
