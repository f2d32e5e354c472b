using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Type that facilitates native operations upon a Win32 window that can then be presented in managed, as well as unmanaged contexts.
    /// </summary>
    internal sealed class Win32Window : IWin32Window
    {
        /// <summary>
        /// Constructs an instance of this type that is to represent the supplied Win32 window.
        /// </summary>
        /// <param name="window"> The Win32 window to represent. </param>
        public Win32Window(IntPtr window)
        {
            _handle = window;
        }

        /// <summary>
        /// Gets the Win32 window handle represented by this instance.
        /// </summary>
        public IntPtr Handle
        {
            get { return _handle; }
        }

        /// <summary>
        /// Gets a <see cref="Win32Window"/> instance that represents the foreground window.
        /// </summary>
        public static Win32Window ForegroundWindow
        {
            // Each read wraps the current foreground handle in a new instance, so two reads give
            // different objects even for the same window.
            get { return new Win32Window(NativeMethods.GetForegroundWindow()); }
        }

        /// <summary>
        /// Gets the thread identifier of the window represented by this instance.
        /// </summary>
        public int ThreadId
        {
            get
            {
                int processId = 0;
                // The return value is the thread identifier. The process identifier written
                // through the reference is discarded.
                return NativeMethods.GetWindowThreadProcessId(_handle, ref processId);
            }
        }

        /// <summary>
        /// Sets the focus to the window represented by this instance.
        /// </summary>
        /// <returns> True on success; otherwise false on failure. </returns>
        public int SetForegroundWindow()
        {
            return NativeMethods.SetForegroundWindow(_handle);
        }

        /// <summary>
        /// Sets the focus to the window represented by this instance in association with the thread of this instance. This operation maintains thread-centric ownership of this window.
        /// </summary>
        public void SetForegroundWindowOnThread()
        {
            Win32Window window = ForegroundWindow;
            if (window != this)
            {
                // This is the thread of this window. The foreground window's thread is attached to
                // it so both share one input state, which lets the focus calls below take effect.
                int threadId = ThreadId;

                // avoid an extra processing and issues with calls to set input which don't work if the windows are on the same or a child thread
                if (window.ThreadId != threadId)
                {
                    // Attach must come before the focus calls and detach after them. Otherwise the
                    // two threads' input queues would stay joined.
                    window.AttachThreadInput(threadId);

                    SetForegroundWindow();
                    // SetActiveWindow acts only on windows attached to the calling thread's input
                    // queue.
                    SetActiveWindow();

                    window.DetachThreadInput(threadId);
                }
                else
                {
                    // AttachThreadInput fails when both identifiers name the same thread, so the
                    // focus calls are made directly.
                    SetForegroundWindow();
                    SetActiveWindow();
                }
            }
        }

        /// <summary>
        /// Sets the focus to the window represented by this instance.
        /// </summary>
        /// <returns> A handle to the previously active window that is now inactive. </returns>
        public IntPtr SetActiveWindow()
        {
            return NativeMethods.SetActiveWindow(_handle);
        }

        /// <summary>
        /// Attaches the thread input associated with the thread of the window represented by this instance to the window identified by the given window handle.
        /// &lt;p&gt;This is accomplished by matter of calling the public native method <see cref="NativeMethods.AttachThreadInput(int,int,bool)"/>.&lt;/p&gt;
        /// </summary>
        /// <param name="idAttachTo"> The window identifier, not to be confused with any form of window handle, that is representative of a thread to have input performed. </param>
        /// <returns> True on success; otherwise false on failure. </returns>
        public bool AttachThreadInput(int idAttachTo)
        {
            return NativeMethods.AttachThreadInput(ThreadId, idAttachTo, /* fAttach = */ true);
        }

        /// <summary>
        /// Frees the thread attachment made by a matter of calling <see cref="AttachThreadInput(int)"/>.
        /// </summary>
        /// <param name="idAttachTo"> The window identifier, not to be confused with any form of window handle, that is representative of a thread to have input performed. </param>
        /// <returns> True on success; otherwise false on failure. </returns>
        public bool DetachThreadInput(int idAttachTo)
        {
            return NativeMethods.AttachThreadInput(ThreadId, idAttachTo, /* fAttach = */ false);
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return : MarshalAs(UnmanagedType.Bool)]
            public static extern bool AttachThreadInput(int idAttach, int idAttachTo, bool fAttach);

            [DllImport("user32.dll")]
            public static extern IntPtr GetForegroundWindow();

            [DllImport("user32.dll")]
            public static extern int GetWindowThreadProcessId(IntPtr window, ref int processId);

            [DllImport("user32.dll")]
            public static extern int SetForegroundWindow(IntPtr window);

            [DllImport("user32.dll")]
            public static extern IntPtr SetActiveWindow(IntPtr hWnd);
        }

        private IntPtr _handle;
    }
}
