/*
 * Holds a firmware's vendor ID, product ID and version as three strings.
 */
using System.Windows.Forms;

namespace UpdateTpForCustomer
{
    public struct FWInfo
    {
        public string VID;
        public string PID;
        public string VERSION;
    }
}
