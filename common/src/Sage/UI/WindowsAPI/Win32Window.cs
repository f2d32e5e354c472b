using System;
using System.Runtime.InteropServices;

namespace Sage.UI.WindowsAPI
{
    public enum WinMessages : uint
    {
        WM_SYSCOMMAND = 0x0112
    }

    /// <summary>
    /// The wParam values of WM_SYSCOMMAND.
    /// </summary>
    public enum SysCommands
    {
        SC_CONTEXTHELP = 0xF180
    }

    /// <summary>
    /// A native window, reached by its handle.
    /// </summary>
    public class Win32Window
    {
        private readonly IntPtr _handle;

        public Win32Window(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// Queues the message for the window's thread and returns at once; false when it could not
        /// be queued.
        /// </summary>
        public bool PostMessage(uint message, int wParam, int lParam)
        {
            return NativeMethods.PostMessage(_handle, message, (IntPtr)wParam, (IntPtr)lParam);
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool PostMessage(IntPtr window, uint message, IntPtr wParam, IntPtr lParam);
        }
    }
}
