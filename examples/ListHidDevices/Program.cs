using System;
using UpdateTpForCustomer;
using UsbHubTest;

namespace ListHidDevices
{
    /// <summary>
    /// Lists the present HID interfaces with their identity and capabilities.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // Fills DEVICE_COUNT and DEVICE_NAME for the given interface class. Each call replaces
            // the list from the previous call.
            USBUtil.FindDeviceFromGuid(USBUtil.HID_GUID_INTERFACE);
            if (USBUtil.DEVICE_COUNT == 0)
            {
                Console.WriteLine("No HID device is present.");
                return;
            }

            for (int i = 0; i < USBUtil.DEVICE_COUNT; i++)
            {
                Console.WriteLine(USBUtil.DEVICE_NAME(i));

                // Zero access with both share flags lets the query open a device that other
                // handles already hold.
                IntPtr hUsbDevice = DeviceManagement.CreateFile(
                        USBUtil.DEVICE_NAME(i),
                        0, // dwDesiredAccess - 0 == device query only
                        DeviceManagement.FILE_SHARE_READ | DeviceManagement.FILE_SHARE_WRITE,
                        0,
                        DeviceManagement.OPEN_EXISTING,
                        DeviceManagement.FILE_ATTRIBUTE_NORMAL,
                        0);
                USBCtl.HIDD_ATTRIBUTES hidAttributes = new USBCtl.HIDD_ATTRIBUTES();
                USBCtl.HIDP_CAPS hidCapabilities = new USBCtl.HIDP_CAPS();

                // The && keeps GetUsbAttrAndCap from running on a failed open.
                if (hUsbDevice != DeviceManagement.INVALID_HANDLE_VALUE &&
                    USBUtil.GetUsbAttrAndCap(hUsbDevice, ref hidAttributes, ref hidCapabilities))
                {
                    FWInfo fwInfo = new FWInfo();
                    // X4 gives four upper-case hex digits, zero padded, so 0x46D prints as 046D.
                    fwInfo.VID = hidAttributes.VendorID.ToString("X4");
                    fwInfo.PID = hidAttributes.ProductID.ToString("X4");
                    fwInfo.VERSION = hidAttributes.VersionNumber.ToString("X4");

                    Console.WriteLine("  VID {0}  PID {1}  version {2}", fwInfo.VID, fwInfo.PID, fwInfo.VERSION);
                    Console.WriteLine("  usage page {0:X4}  usage {1:X4}  report lengths: input {2}, output {3}, feature {4}",
                        hidCapabilities.UsagePage, hidCapabilities.Usage, hidCapabilities.InputReportByteLength,
                        hidCapabilities.OutputReportByteLength, hidCapabilities.FeatureReportByteLength);
                }
                else
                {
                    Console.WriteLine("  attributes can't be read");
                }

                // This runs after both branches, so a handle whose attributes could not be read is
                // still closed.
                if (hUsbDevice != DeviceManagement.INVALID_HANDLE_VALUE)
                {
                    DeviceManagement.CloseHandle(hUsbDevice);
                }
            }
        }
    }
}
