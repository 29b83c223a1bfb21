using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace RecordManaged
{
    /// <summary>
    /// 命令行辅助类
    /// </summary>
    public class Cmd
    {
        private static Cmd instance;
        public static Cmd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Cmd();
                }
                return instance;
            }
        }
        /// <summary>
        /// Whether the COM class is registered, i.e. HKEY_CLASSES_ROOT\CLSID\{clsid} exists. The
        /// clsid may be given with or without braces.
        /// </summary>
        public bool IsRegistered(string clsid)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("CLSID\\" + new Guid(clsid).ToString("B")))
            {
                return key != null;
            }
        }
        /// <summary>
        /// Registers a COM dll with regsvr32 /s (no window, no message box) and waits for it.
        /// </summary>
        public void Regsvr32(string dllPath)
        {
            ProcessStartInfo info = new ProcessStartInfo("regsvr32.exe", "/s \"" + dllPath + "\"");
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }
    }
}
