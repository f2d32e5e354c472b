/*
 * Persists the shell layout as two small XML files, each with a single root element whose
 * attributes hold the values, under the manager's BaseUserConfigPath. Loading reads a file only if
 * it exists and converts its attributes with Convert and Enum.Parse; any failure is logged, and
 * values already applied before the failure are kept. Saving does nothing until
 * AllowAppStateSaving is set, then writes the window state file before the application state file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Sage.Diagnostics;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Saves the shell's window state (position, size, maximized) and application state (task bar
    /// width, tool bar shown) in the user's configuration folder of the application, and restores
    /// them at the next start. A missing or unreadable state file leaves the defaults.
    /// </summary>
    internal static class ShellStateManager
    {
        private const string WindowStateFile = "ShellWindowState.xml";
        private const string AppStateFile = "ShellAppState.xml";

        /// <summary>
        /// Set once the application has loaded completely; until then nothing is saved.
        /// </summary>
        public static bool AllowAppStateSaving;

        public static void LoadWindowState(ShellMainFrame frame)
        {
            try
            {
                XmlElement state = Read(frame, WindowStateFile);
                if (state != null)
                {
                    // All four attributes must parse; a missing one comes back empty, fails to
                    // convert, and the catch keeps the default placement.
                    Rectangle bounds = new Rectangle(Int(state, "Left"), Int(state, "Top"), Int(state, "Width"), Int(state, "Height"));
                    // A manual start position makes the form honour the restored bounds instead of
                    // the default location set when it was built.
                    frame.StartPosition = FormStartPosition.Manual;
                    frame.Bounds = bounds;
                    // The state is applied after the bounds, so a maximized window still returns
                    // to the saved normal rectangle.
                    frame.WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), state.GetAttribute("State"));
                }
            }
            catch (Exception error)
            {
                EventLogger.WriteMessage("ShellStateManager", String.Format(Strings.ErrorLoadingMainFrameWindowStateFormat, error.Message), MessageType.Error);
            }
        }

        public static void LoadAppState(ShellMainFrame frame)
        {
            // The default is applied before reading, so a missing or unreadable file still leaves
            // the application's default tool bar visibility.
            frame.ToolBarVisible = frame.Manager.ToolbarVisibleByDefault;
            try
            {
                XmlElement state = Read(frame, AppStateFile);
                if (state != null)
                {
                    frame.TaskBarWidth = Int(state, "TaskBarWidth");
                    // Convert.ToBoolean accepts the "True" or "False" that bool.ToString writes in
                    // SaveState.
                    frame.ToolBarVisible = Convert.ToBoolean(state.GetAttribute("ToolBarVisible"));
                }
            }
            catch (Exception error)
            {
                EventLogger.WriteMessage("ShellStateManager", String.Format(Strings.ErrorLoadingMainFrameStateFormat, error.Message), MessageType.Error);
            }
        }

        public static void SaveState(ShellMainFrame frame)
        {
            if (!AllowAppStateSaving)
            {
                return;
            }
            try
            {
                // RestoreBounds gives the normal-state rectangle when the window is maximized or
                // minimized, so it is saved with the size it returns to.
                Rectangle bounds = frame.WindowState == FormWindowState.Normal ? frame.Bounds : frame.RestoreBounds;
                XmlElement window = Create("WindowState");
                window.SetAttribute("Left", bounds.Left.ToString());
                window.SetAttribute("Top", bounds.Top.ToString());
                window.SetAttribute("Width", bounds.Width.ToString());
                window.SetAttribute("Height", bounds.Height.ToString());
                // A minimized window is saved as Normal, so the shell does not restart minimized.
                window.SetAttribute("State", frame.WindowState == FormWindowState.Maximized ? "Maximized" : "Normal");
                // The window file is written first; if writing the application state then fails,
                // the window file stays saved and the error is logged.
                Write(frame, WindowStateFile, window);

                XmlElement app = Create("AppState");
                app.SetAttribute("TaskBarWidth", frame.TaskBarWidth.ToString());
                app.SetAttribute("ToolBarVisible", frame.ToolBarVisible.ToString());
                Write(frame, AppStateFile, app);
            }
            catch (Exception error)
            {
                EventLogger.WriteMessage("ShellStateManager", String.Format(Strings.ErrorSavingMainFrameStateFormat, error.Message), MessageType.Error);
            }
        }

        private static XmlElement Read(ShellMainFrame frame, string fileName)
        {
            string file = Path.Combine(frame.Manager.BaseUserConfigPath, fileName);
            if (!File.Exists(file))
            {
                return null;
            }
            XmlDocument document = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities named in the
            // file.
            document.XmlResolver = null;
            document.Load(file);
            return document.DocumentElement;
        }

        private static XmlElement Create(string name)
        {
            XmlDocument document = new XmlDocument();
            // Each element gets its own new document, so each file is saved with just that one
            // root.
            document.AppendChild(document.CreateElement(name));
            return document.DocumentElement;
        }

        private static void Write(ShellMainFrame frame, string fileName, XmlElement state)
        {
            // Creates the folder on the first save; CreateDirectory does nothing when it already
            // exists.
            Directory.CreateDirectory(frame.Manager.BaseUserConfigPath);
            state.OwnerDocument.Save(Path.Combine(frame.Manager.BaseUserConfigPath, fileName));
        }

        private static int Int(XmlElement element, string attribute)
        {
            return Convert.ToInt32(element.GetAttribute(attribute));
        }
    }
}
