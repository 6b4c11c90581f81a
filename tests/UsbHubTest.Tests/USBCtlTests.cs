using System.Runtime.InteropServices;
using UsbHubTest;
using Xunit;

namespace UsbHubTest.Tests
{
    public class USBCtlTests
    {
        [Fact]
        public void IoctlHelpersReturnWindowsCodes()
        {
            // The CTL_CODE call below differs from 0x220408 only in method 2 and access 1 << 14:
            // 0x220408 + 0x4000 + 2 = 0x22440A.
            Assert.Equal(0x220408u, USBCtl.IOCTL_USB_GET_NODE_INFORMATION());
            Assert.Equal(0x220408u, USBCtl.IOCTL_USB_GET_ROOT_HUB_NAME());
            Assert.Equal(0x22040Cu, USBCtl.IOCTL_USB_GET_NODE_CONNECTION_INFORMATION());
            Assert.Equal(0x220414u, USBCtl.IOCTL_USB_GET_NODE_CONNECTION_NAME());
            Assert.Equal(0x220420u, USBCtl.IOCTL_USB_GET_NODE_CONNECTION_DRIVERKEY_NAME());
            Assert.Equal(0x220424u, USBCtl.IOCTL_GET_HCD_DRIVERKEY_NAME());
            Assert.Equal(0x220454u, USBCtl.IOCTL_USB_GET_HUB_INFORMATION_EX());
            // METHOD_OUT_DIRECT (2) with FILE_READ_ACCESS (1)
            Assert.Equal(0x22440Au, DeviceManagement.CTL_CODE(USBCtl.FILE_DEVICE_USB, USBCtl.USB_GET_NODE_INFORMATION, 2, 1));
        }

        [Fact]
        public void HubNodeInformationReadsTheByteAlignedReply()
        {
            // NodeType UsbHub, then a 4-port hub descriptor with no padding after bNumberOfPorts
            byte[] reply = new byte[Marshal.SizeOf(typeof(USBCtl.USB_NODE_INFORMATION))];
            // The little-endian bytes 0xE9, 0x00 sit at offset 7. With 2-byte alignment,
            // wHubCharacteristics would start at 8 and read 0x3200, so the struct must be
            // byte-packed.
            new byte[] { 0, 0, 0, 0, 9, 0x29, 4, 0xE9, 0x00, 0x32, 0x64, 0x1E }.CopyTo(reply, 0);
            GCHandle pinned = GCHandle.Alloc(reply, GCHandleType.Pinned);
            USBCtl.USB_NODE_INFORMATION info = (USBCtl.USB_NODE_INFORMATION)Marshal.PtrToStructure(
                pinned.AddrOfPinnedObject(), typeof(USBCtl.USB_NODE_INFORMATION));
            // PtrToStructure has already copied the data, so the array can be unpinned before the
            // asserts.
            pinned.Free();

            USBCtl.USB_HUB_DESCRIPTOR hub = info.HubInformation.HubDescriptor;
            Assert.Equal(4, hub.bNumberOfPorts);
            Assert.Equal(0x00E9, hub.wHubCharacteristics);
            Assert.Equal(new byte[] { 0x32, 0x64, 0x1E },
                new[] { hub.bPowerOnToPowerGood, hub.bHubControlCurrent, hub.bRemoveAndPowerMask[0] });
        }
    }
}
