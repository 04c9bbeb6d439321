using Microsoft.Win32;

namespace ShInterface
{
    /// <summary>
    /// The telephone exchange interface's settings on this server: whether it runs and the call
    /// record file the exchange writes. LoadAll reads them from the server's registry key.
    /// </summary>
    public class TelInfo
    {
        public bool mActive;
        public string mPath;

        public void LoadAll()
        {
            using (RegistryKey lKey = Registry.CurrentUser.CreateSubKey(@"Software\Lordalia\ShServer"))
            {
                mActive = bool.Parse((string)lKey.GetValue("TELActive", "False"));
                mPath = (string)lKey.GetValue("TELPath", "");
            }
        }
    }

    /// <summary>
    /// The POS device interface's settings on this server: whether it runs and the folder the
    /// devices exchange their files in. LoadAll reads them from the server's registry key.
    /// </summary>
    public class PosInfo
    {
        public bool mActive;
        public string mPath;

        public void LoadAll()
        {
            using (RegistryKey lKey = Registry.CurrentUser.CreateSubKey(@"Software\Lordalia\ShServer"))
            {
                mActive = bool.Parse((string)lKey.GetValue("POSActive", "False"));
                mPath = (string)lKey.GetValue("POSPath", "");
            }
        }
    }
}
