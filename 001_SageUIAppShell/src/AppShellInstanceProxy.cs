using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// The COM class through which other programs reach the shell. The desktop's installer calls
    /// RegisterFunction, which records the class under HKEY_CLASSES_ROOT (its CLSID key naming
    /// this assembly as its server, and its ProgID); UnregisterFunction reads the ProgID back from
    /// the CLSID key and removes both.
    /// </summary>
    [ComVisible(true)]
    [Guid("F3234600-E544-46ED-8FBD-11D8A74E23E1")]
    [ProgId("Sage.UI.AppShell.AppShellInstanceProxy")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AppShellInstanceProxy
    {
        [ComRegisterFunction]
        public static void RegisterFunction(Type t)
        {
            string progId = Marshal.GenerateProgIdForType(t);
            using (RegistryKey classKey = Registry.ClassesRoot.CreateSubKey(ClassKey(t)))
            {
                classKey.SetValue(String.Empty, t.FullName);
                using (RegistryKey server = classKey.CreateSubKey("InprocServer32"))
                {
                    server.SetValue(String.Empty, "mscoree.dll");
                    server.SetValue("Class", t.FullName);
                    server.SetValue("Assembly", t.Assembly.FullName);
                    server.SetValue("CodeBase", t.Assembly.CodeBase);
                }
                using (RegistryKey progIdKey = classKey.CreateSubKey("ProgId"))
                {
                    progIdKey.SetValue(String.Empty, progId);
                }
            }
            using (RegistryKey clsid = Registry.ClassesRoot.CreateSubKey(progId + "\\CLSID"))
            {
                clsid.SetValue(String.Empty, t.GUID.ToString("B").ToUpperInvariant());
            }
        }

        [ComUnregisterFunction]
        public static void UnregisterFunction(Type t)
        {
            using (RegistryKey progIdKey = Registry.ClassesRoot.OpenSubKey(ClassKey(t) + "\\ProgId"))
            {
                if (progIdKey != null)
                {
                    Registry.ClassesRoot.DeleteSubKeyTree((string)progIdKey.GetValue(String.Empty), false);
                }
            }
            Registry.ClassesRoot.DeleteSubKeyTree(ClassKey(t), false);
        }

        private static string ClassKey(Type t)
        {
            return "CLSID\\" + t.GUID.ToString("B").ToUpperInvariant();
        }
    }
}
