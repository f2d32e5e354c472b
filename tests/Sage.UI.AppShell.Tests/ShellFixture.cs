using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sage.Messaging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.UI.AppShell.Tests
{
    /// <summary>
    /// Writes application and catalog files into a fresh configuration parent folder and opens
    /// shells on them.
    /// </summary>
    internal static class Shell
    {
        /// <summary>
        /// Every folder WriteFiles creates, in order, until DeleteFolders empties the list.
        /// </summary>
        private static readonly System.Collections.Generic.List<string> Folders = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Folder Open holds task A, which is primary, and task B, marked Secondary. Folder Closed
        /// puts FalsePolicy over task C. Every task opens a TestWindow through SDIWindowTask.
        /// </summary>
        public const string Catalog =
            "<Catalog Name='Test Catalog'>" +
            "<Folder Name='Open'>" +
            "<Task ID='A' Name='Task A' Assembly='Sage.UI.AppShell' Class='Sage.UI.AppShell.SDIWindowTask'><ContentWindow Assembly='Sage.UI.AppShell.Tests' Class='Sage.UI.AppShell.Tests.TestWindow'/></Task>" +
            "<Task ID='B' Name='Task B' Type='Secondary' Assembly='Sage.UI.AppShell' Class='Sage.UI.AppShell.SDIWindowTask'><ContentWindow Assembly='Sage.UI.AppShell.Tests' Class='Sage.UI.AppShell.Tests.TestWindow'/></Task>" +
            "</Folder>" +
            "<Folder Name='Closed'><Policy Assembly='Sage.UI.AppShell.Tests' Class='Sage.UI.AppShell.Tests.FalsePolicy'/>" +
            "<Task ID='C' Name='Task C' Assembly='Sage.UI.AppShell' Class='Sage.UI.AppShell.SDIWindowTask'><ContentWindow Assembly='Sage.UI.AppShell.Tests' Class='Sage.UI.AppShell.Tests.TestWindow'/></Task>" +
            "</Folder></Catalog>";

        /// <summary>
        /// The defaults make a loadable file: extra adds an XmlCatalog provider that reads
        /// Catalog.xml, plus task A on the task bar. Passing an empty extra leaves no catalog
        /// provider, which the loader refuses.
        /// </summary>
        public static string Application(string name = "Test App", string showStatusBar = "true", string extra = "<CatalogProvider Assembly='Sage.UI.AppShell' Class='Sage.UI.AppShell.XmlCatalog' File='Catalog.xml'/><Tasks><Item TaskId='A'/></Tasks>")
        {
            return "<ApplicationShell><Application Name='" + name + "' CompanyName='Co' ProductUrl='http://localhost' HelpFile='' " +
                "WindowingStyle='MDI_TABBED_CONTENT' TaskbarName='Tasks' TaskBarStyle='Left' DefaultTaskIconSize='Small' " +
                "AllowTaskCustomization='false' ShowCatalog='true' TaskTypeName='Task' BaseConfigPath='Test\\Version 1' " +
                "ExtensionConfigPath='Test' DisableDockWindowMoving='false' DisableDockWindowAutoHide='true' " +
                "DisableDockWindowFloat='false' AllowTaskBarResets='false' AllowStartupTaskSelecting='false' " +
                "ShowStatusBar='" + showStatusBar + "' Theme='Default' ToolbarVisibleByDefault='true'/>" + extra + "</ApplicationShell>";
        }

        /// <summary>
        /// A new folder holding the files; it is the parent of the shared and user configuration.
        /// </summary>
        public static string WriteFiles(string application, string catalog = Catalog)
        {
            string folder = Path.Combine(Path.GetTempPath(), "shelltest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Folders.Add(folder);
            // Each call moves the variable to the newest folder, so configuration is read from
            // whichever folder was written last.
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", folder);
            File.WriteAllText(Path.Combine(folder, "Catalog.xml"), catalog);
            File.WriteAllText(Path.Combine(folder, "App.tmbs"), application);
            // Catalog.xml sits beside App.tmbs, so the provider's relative File attribute finds
            // it.
            return Path.Combine(folder, "App.tmbs");
        }

        /// <summary>
        /// The task bar docked in the shell.
        /// </summary>
        public static ITaskBar TaskBar(ShellMainFrame shell)
        {
            // Single throws unless exactly one child control is a task bar.
            return shell.Controls.OfType<ITaskBar>().Single();
        }

        /// <summary>
        /// The content window that the content title bar names; null when it names none.
        /// </summary>
        public static IContentWindow Current(ShellMainFrame shell)
        {
            for (int i = 0; i < shell.ContentWindows.Count; i++)
            {
                // Windows are matched by comparing GetName with the text of the title bar's
                // WindowName label.
                if (shell.ContentWindows.ItemAt(i).GetName() == shell.WindowName.Text)
                {
                    return shell.ContentWindows.ItemAt(i);
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes the folders written so far; each test class calls it when a test ends.
        /// </summary>
        public static void DeleteFolders()
        {
            foreach (string folder in Folders)
            {
                // The recursive delete also removes anything the shell wrote beneath the folder.
                Directory.Delete(folder, true);
            }
            Folders.Clear();
        }

        public static ShellMainFrame Open(params string[] extraArguments)
        {
            string file = WriteFiles(Application());
            // The application file goes last, after any extra arguments.
            string[] arguments = new string[extraArguments.Length + 1];
            extraArguments.CopyTo(arguments, 0);
            arguments[extraArguments.Length] = file;
            return new ShellMainFrame(arguments);
        }
    }

    public class TestWindow : IContentWindow
    {
        /// <summary>
        /// Static switches read by every TestWindow; tests that set them reset them in a finally
        /// block.
        /// </summary>
        public static bool RefuseClose, FailShow;
        public readonly Panel Panel = new Panel();
        /// <summary>
        /// A fresh GUID for each window makes every name distinct, so Current can tell windows
        /// apart by their title.
        /// </summary>
        private readonly string _id = Guid.NewGuid().ToString();
        public int Shows, Closes;

        public string ID { get { return _id; } }
        public void Initialize(IAppShell appshell) { }
        public void InitializeWithArguments(IAppShell appshell, string arguments) { }
        public int GetWindow() { return (int)Panel.Handle; }
        public string GetName() { return "Window " + _id; }
        public int GetIcon() { return 0; }
        /// <summary>
        /// Shows is counted before the throw, so a test can see that a failed show was still
        /// attempted.
        /// </summary>
        public void Show() { Shows++; if (FailShow) throw new InvalidOperationException("Show failed"); }
        public void Hide() { }
        public bool CanHide() { return true; }
        /// <summary>
        /// While RefuseClose is set the window vetoes closing, which the shell reports as an
        /// aborted close.
        /// </summary>
        public bool CanClose() { return !RefuseClose; }
        public void Close() { Closes++; }
    }

    internal class TestTask : ITask
    {
        public string ID { get { return "T"; } }
        public string Name { get { return "T"; } }
        public TaskType TaskType { get { return TaskType.Primary; } }
        public int IconIndex { get { return 0; } }
        public void Initialize(IAppShell appshell, System.Xml.XmlNode taskNode) { }
        public void Execute(ITaskReference outerTask) { }
    }

    public class FalsePolicy : BasicPolicy, ITaskFolderPolicy
    {
        /// <summary>
        /// The policy value is always false, and ValueForFolder passes it on for the folder the
        /// policy guards.
        /// </summary>
        protected override bool PolicyValue() { return false; }
        public bool ValueForFolder { get { return PolicyValue(); } }
    }

    internal class Recorder : IMessageTarget
    {
        public readonly System.Collections.ArrayList Ids = new System.Collections.ArrayList();

        public void ReceiveMessage(string xmlTypeDescriptor, object argument)
        {
            // Only each descriptor's message id is kept, in arrival order, so a test can compare
            // the sequence.
            Ids.Add(new MessageTypeDescriptorReader(xmlTypeDescriptor).MessageId);
        }
    }
}
