using UsbHubTest;
using Xunit;

namespace UsbHubTest.Tests
{
    public class USBCtlTests
    {
        [Fact]
        public void IoctlHelpersReturnWindowsCodes()
        {
            Assert.Equal(0x220408u, USBCtl.IOCTL_USB_GET_NODE_INFORMATION());
            Assert.Equal(0x220408u, USBCtl.IOCTL_USB_GET_ROOT_HUB_NAME());
            Assert.Equal(0x22040Cu, USBCtl.IOCTL_USB_GET_NODE_CONNECTION_INFORMATION());
            Assert.Equal(0x220414u, USBCtl.IOCTL_USB_GET_NODE_CONNECTION_NAME());
            Assert.Equal(0x220420u, USBCtl.IOCTL_USB_GET_NODE_CONNECTION_DRIVERKEY_NAME());
            Assert.Equal(0x220424u, USBCtl.IOCTL_GET_HCD_DRIVERKEY_NAME());
            Assert.Equal(0x220454u, USBCtl.IOCTL_USB_GET_HUB_INFORMATION_EX());
            // METHOD_OUT_DIRECT (2) with FILE_READ_ACCESS (1)
            Assert.Equal(0x22440Au, DeviceManagement.CTL_CODE(0x22, 258, 2, 1));
        }
    }
}
