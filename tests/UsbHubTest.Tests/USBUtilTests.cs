using System;
using System.IO;
using UsbHubTest;
using Xunit;

namespace UsbHubTest.Tests
{
    /// <summary>
    /// Runs USBUtil against the Windows stand-in in stubs/, which lists the devices of the file
    /// named by HID_DEVICES. The tests share that variable and USBUtil's list, so they stay in one
    /// class, which xunit runs one test at a time.
    /// </summary>
    public class USBUtilTests : IDisposable
    {
        private const string Mouse = @"\\?\hid#vid_046d&pid_c077#7&1a2b3c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        private const string Keyboard = @"\\?\hid#vid_04d9&pid_1702&mi_00#8&2c4d5e&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";

        /// <summary>
        /// xunit builds a new instance for each test, so each test gets its own empty temp file,
        /// which Dispose deletes.
        /// </summary>
        private readonly string deviceFile = Path.GetTempFileName();

        public USBUtilTests()
        {
            Environment.SetEnvironmentVariable("HID_DEVICES", deviceFile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HID_DEVICES", null);
            File.Delete(deviceFile);
        }

        /// <summary>
        /// WriteAllLines overwrites the file, so each call replaces the whole device list.
        /// </summary>
        private void Present(params string[] lines)
        {
            File.WriteAllLines(deviceFile, lines);
        }

        [Fact]
        public void FindDeviceFromGuidListsThePresentHidInterfacesOfTheLatestCall()
        {
            // The header line is not counted, because only two devices come back.
            Present("# path vid pid version usage-page usage input output feature",
                    Mouse + " 0x046D 0xC077 0x7200 0x0001 0x0002 5 0 0",
                    Keyboard + " 0x04D9 0x1702 0x0101 0x0001 0x0006 9 2 0");
            USBUtil.FindDeviceFromGuid(USBUtil.HID_GUID_INTERFACE);
            Assert.Equal(2, USBUtil.DEVICE_COUNT);
            Assert.Equal(Mouse, USBUtil.DEVICE_NAME(0));
            Assert.Equal(Keyboard, USBUtil.DEVICE_NAME(1));

            // Calling again without the mouse shows the list is rebuilt rather than appended:
            // index 1 now throws.
            Present(Keyboard + " 0x04D9 0x1702 0x0101 0x0001 0x0006 9 2 0");
            USBUtil.FindDeviceFromGuid(USBUtil.HID_GUID_INTERFACE);
            Assert.Equal(1, USBUtil.DEVICE_COUNT);
            Assert.Equal(Keyboard, USBUtil.DEVICE_NAME(0));
            Assert.Throws<ArgumentOutOfRangeException>(() => USBUtil.DEVICE_NAME(1));

            // GUID_DEVINTERFACE_USB_HUB
            USBUtil.FindDeviceFromGuid(new Guid("f18a0e88-c30c-11d0-8815-00a0c906bed8"));
            Assert.Equal(0, USBUtil.DEVICE_COUNT);
        }

        [Fact]
        public void GetUsbAttrAndCapReadsAnOpenDeviceOnly()
        {
            // The input, output and feature lengths all differ, so swapped fields would fail the
            // assert.
            Present(Mouse + " 0x046D 0xC077 0x7200 0x0001 0x0002 5 1 7");
            IntPtr hUsbDevice = DeviceManagement.CreateFile(Mouse, 0,
                DeviceManagement.FILE_SHARE_READ | DeviceManagement.FILE_SHARE_WRITE, 0,
                DeviceManagement.OPEN_EXISTING, DeviceManagement.FILE_ATTRIBUTE_NORMAL, 0);
            Assert.NotEqual(DeviceManagement.INVALID_HANDLE_VALUE, hUsbDevice);

            USBCtl.HIDD_ATTRIBUTES hidAttributes = new USBCtl.HIDD_ATTRIBUTES();
            USBCtl.HIDP_CAPS hidCapabilities = new USBCtl.HIDP_CAPS();
            Assert.True(USBUtil.GetUsbAttrAndCap(hUsbDevice, ref hidAttributes, ref hidCapabilities));
            Assert.Equal(new ushort[] { 0x046D, 0xC077, 0x7200 },
                new[] { hidAttributes.VendorID, hidAttributes.ProductID, hidAttributes.VersionNumber });
            Assert.Equal(new ushort[] { 0x0001, 0x0002, 5, 1, 7 },
                new[] { hidCapabilities.UsagePage, hidCapabilities.Usage, hidCapabilities.InputReportByteLength,
                        hidCapabilities.OutputReportByteLength, hidCapabilities.FeatureReportByteLength });

            Assert.True(DeviceManagement.CloseHandle(hUsbDevice));
            // Once closed, the same handle value no longer reads.
            Assert.False(USBUtil.GetUsbAttrAndCap(hUsbDevice, ref hidAttributes, ref hidCapabilities));
        }
    }
}
