/*
 * Builds the shell's task bar from a catalog. TaskBarManager.InitializeCatalog reads the provider
 * XML from the host's application properties and resolves the catalog file. It creates and
 * initializes the catalog, then creates, docks and fills a TaskBar, which refills whenever the
 * catalog reports changed tasks. TaskBar reads Catalog, ShowCatalog and CatalogName back from its
 * manager on every refill, so InitializeCatalog must run before any TaskBar member is used. Tasks
 * run only after the catalog confirms they are available; a failing task is logged and shown in a
 * message box.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Sage.Configuration;
using Sage.Diagnostics;
using Sage.Reflection;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// The side of the shell that the task bar docks at.
    /// </summary>
    public enum TaskBarStyle
    {
        Left,
        Right
    }

    /// <summary>
    /// Chooses between the host's large and small image lists and the tree's row height in
    /// TaskBar.IconSize.
    /// </summary>
    public enum TaskBarIconSize
    {
        Small,
        Large
    }

    /// <summary>
    /// The shell's list of tasks to run: the application file's default tasks first, then,
    /// when the catalog is shown, a group per catalog folder.
    /// </summary>
    public interface ITaskBar
    {
        /// <summary>
        /// The application file's Tasks node: &lt;Tasks&gt;&lt;Item TaskId=""/&gt;...&lt;/Tasks&gt;.
        /// </summary>
        string DefaultTasks { get; set; }

        /// <summary>
        /// The default tasks, as the task bar's references to catalog tasks.
        /// </summary>
        ITask[] Tasks { get; }

        /// <summary>
        /// Runs the catalog task; false when the catalog has no such task or its folder's
        /// policy keeps it from running.
        /// </summary>
        bool ExecuteTask(string taskId);
    }

    /// <summary>
    /// Creates the catalog named by the application file's CatalogProvider node and the task bar
    /// that shows it. The node names the catalog class by Assembly and Class and its file by File,
    /// a path or special path, relative to the application file's folder.
    /// </summary>
    internal class TaskBarManager
    {
        private readonly IShellHost _hostWindow;
        private ICatalog _catalog;
        private TaskBar _taskBar;
        /// <summary>
        /// An empty value means the caption falls back to the catalog's own name.
        /// </summary>
        private string _catalogName = String.Empty;
        /// <summary>
        /// Read on each TaskBar.Refill, so a change shows at the next refill.
        /// </summary>
        private bool _showCatalog = true;
        /// <summary>
        /// Read only when InitializeCatalog docks the bar; setting it afterwards does not move the
        /// bar.
        /// </summary>
        private TaskBarStyle _style = TaskBarStyle.Left;

        public TaskBarManager(IShellHost hostWindow)
        {
            ArgumentValidator.ValidateNonNullReference(hostWindow, "hostWindow", "TaskBarManager");
            _hostWindow = hostWindow;
        }

        public TaskBarStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public bool ShowCatalog
        {
            get { return _showCatalog; }
            set { _showCatalog = value; }
        }

        /// <summary>
        /// The caption of the catalog in the task bar; the catalog's own name when not set.
        /// </summary>
        public string CatalogName
        {
            // For example, with no name set and a loaded catalog, the catalog's Name is returned;
            // before the catalog loads, the empty string is returned.
            get { return _catalogName.Length > 0 || _catalog == null ? _catalogName : _catalog.Name; }
            set { _catalogName = value; }
        }

        public ICatalog Catalog
        {
            get { return _catalog; }
        }

        /// <summary>
        /// Null until the catalog is initialized.
        /// </summary>
        public ITaskBar TaskBar
        {
            get { return _taskBar; }
        }

        public void InitializeCatalog()
        {
            INamedProperty application = _hostWindow.ApplicationProperties;
            XmlDocument document = new XmlDocument();
            // A null resolver keeps the provider XML from loading any external resource.
            document.XmlResolver = null;
            document.LoadXml((string)application.GetPropertyValue("CatalogProviderInfo"));
            XmlElement provider = document.DocumentElement;
            // Both Assembly and Class must be non-empty before the file is resolved or anything is
            // created.
            if (provider.GetAttribute(TypeFactory.AssemblyAttribute).Length == 0 || provider.GetAttribute(TypeFactory.ClassAttribute).Length == 0)
            {
                throw new InvalidOperationException(Strings.NoProviderInfoFound);
            }

            // For example, with application file C:\Apps\Shell.xml and File "catalog\tasks.xml",
            // the path becomes C:\Apps\catalog\tasks.xml. Backslashes become the platform
            // separator. Without an application file, a relative path is left relative to the
            // current directory.
            string catalogFile = PathRegistrar.ResolveUrl(provider.GetAttribute("File"));
            string applicationFile = (string)application.GetPropertyValue("ApplicationFile");
            if (applicationFile != null && catalogFile.Length > 0 && !Path.IsPathRooted(catalogFile))
            {
                catalogFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(applicationFile)), catalogFile.Replace('\\', Path.DirectorySeparatorChar));
            }
            // An empty File attribute also ends here, since File.Exists returns false for it.
            if (!File.Exists(catalogFile))
            {
                string message = String.Format(Strings.ProviderFileDoesNotExistFormat, catalogFile);
                EventLogger.WriteMessage("TaskBarManager", message, MessageType.Error);
                throw new InvalidOperationException(message);
            }

            // An object that is not an ICatalog becomes null through the "as" cast and is reported
            // below.
            ICatalog catalog = TypeFactory.CreateObject(provider) as ICatalog;
            if (catalog == null)
            {
                throw new InvalidOperationException(String.Format(Strings.ErrorOpeningApplicationWindowFormat, provider.OuterXml, "no catalog"));
            }
            // The catalog is stored only after Initialize returns, so a throwing Initialize leaves
            // _catalog as it was.
            catalog.Initialize((IAppShell)_hostWindow, catalogFile);
            _catalog = catalog;

            _taskBar = new TaskBar(this, _hostWindow, (string)application.GetPropertyValue("TaskBarName"), (TaskBarIconSize)application.GetPropertyValue("DefaultTaskBarIconSize"));
            // Docked 200 wide at the side chosen by Style.
            _hostWindow.DockingManager.DockControl(_taskBar, _style == TaskBarStyle.Right ? DockStyle.Right : DockStyle.Left, 200);
            _taskBar.Refill();
            // Every later change to the catalog's tasks rebuilds the whole tree.
            _catalog.TasksChanged += delegate { _taskBar.Refill(); };
        }
    }

    /// <summary>
    /// The task bar control: a caption and a tree of task groups. Double-clicking a task, or
    /// Enter on it, runs it. Tasks that their folder's policy keeps from running show the
    /// "Unavailable" icon.
    /// </summary>
    internal class TaskBar : Panel, ITaskBar
    {
        private readonly TaskBarManager _manager;
        private readonly IShellHost _host;
        private readonly Label _caption = new Label();
        private readonly TreeView _tree = new TreeView();
        private readonly ArrayList _defaultTasks = new ArrayList();
        /// <summary>
        /// Null until DefaultTasks is first assigned.
        /// </summary>
        private string _defaultTasksXml;
        private TaskBarIconSize _iconSize;

        public TaskBar(TaskBarManager manager, IShellHost host, string name, TaskBarIconSize iconSize)
        {
            _manager = manager;
            _host = host;
            Name = name;
            _caption.Text = name;
            _caption.Dock = DockStyle.Top;
            _caption.Font = new Font(_caption.Font, FontStyle.Bold);
            _tree.Dock = DockStyle.Fill;
            _tree.HideSelection = false;
            // Both the mouse and the keyboard go through RunNode, which ignores catalog and folder
            // nodes.
            _tree.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { RunNode(e.Node); };
            _tree.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) RunNode(_tree.SelectedNode); };
            // The Fill control is added first and the Top caption last, so the caption docks first
            // and the tree fills the space below it.
            Controls.Add(_tree);
            Controls.Add(_caption);
            // Assigned through the property so the image list and row height are applied.
            IconSize = iconSize;
        }

        public TaskBarIconSize IconSize
        {
            get { return _iconSize; }
            set
            {
                _iconSize = value;
                _tree.ImageList = value == TaskBarIconSize.Large ? _host.LargeImages : _host.SmallImages;
                _tree.ItemHeight = value == TaskBarIconSize.Large ? 36 : 20;
            }
        }

        public string DefaultTasks
        {
            get { return _defaultTasksXml; }
            set
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(value);
                ArrayList tasks = new ArrayList();
                // Each Item child of the root element becomes one default task, in document order.
                foreach (XmlElement item in document.DocumentElement.SelectNodes("Item"))
                {
                    string taskId = item.GetAttribute("TaskId");
                    // A missing TaskId aborts the whole assignment; an unknown id is only logged
                    // and skipped.
                    if (taskId.Length == 0)
                    {
                        EventLogger.WriteMessage("TaskBar", Strings.NoTaskIdInfoFound, MessageType.Error);
                        throw new InvalidOperationException(Strings.NoTaskIdInfoFound);
                    }
                    ITask task = _manager.Catalog.FindTask(taskId);
                    if (task == null)
                    {
                        EventLogger.WriteMessage("TaskBar", String.Format(Strings.NoTaskWithIdFormat, taskId), MessageType.Warning);
                        continue;
                    }
                    tasks.Add(new TaskReference(task));
                }
                // The fields change only after every item has been checked, so a throw keeps the
                // previous list. For example, items A, an unknown X and B give two references, A
                // and B.
                _defaultTasksXml = value;
                _defaultTasks.Clear();
                _defaultTasks.AddRange(tasks);
                Refill();
            }
        }

        public ITask[] Tasks
        {
            // Returns a new array on each call; its elements are TaskReference objects.
            get { return (ITask[])_defaultTasks.ToArray(typeof(ITask)); }
        }

        public bool ExecuteTask(string taskId)
        {
            // Any catalog task can be run by id, not only a default task.
            ITask task = _manager.Catalog.FindTask(taskId);
            if (task == null)
            {
                EventLogger.WriteMessage("TaskBar", String.Format(Strings.NoTaskWithIdFormat, taskId), MessageType.Warning);
                return false;
            }
            return Execute(new TaskReference(task));
        }

        /// <summary>
        /// Rebuilds the tree from the default tasks and the catalog.
        /// </summary>
        public void Refill()
        {
            // BeginUpdate suppresses repainting while the tree is cleared and rebuilt.
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            foreach (TaskReference task in _defaultTasks)
            {
                _tree.Nodes.Add(NodeFor(task));
            }
            if (_manager.ShowCatalog)
            {
                TreeNode catalogNode = _tree.Nodes.Add(_manager.CatalogName);
                // Image indexes refer to the host's image list chosen by IconSize.
                catalogNode.ImageIndex = catalogNode.SelectedImageIndex = 1;
                foreach (string folderName in _manager.Catalog.FolderNames)
                {
                    TreeNode folderNode = catalogNode.Nodes.Add(folderName);
                    folderNode.ImageIndex = 8;
                    folderNode.SelectedImageIndex = 2;
                    foreach (ITask task in _manager.Catalog.TasksOfFolder(folderName))
                    {
                        folderNode.Nodes.Add(NodeFor(new TaskReference(task)));
                    }
                }
                // Only the catalog branch is expanded; default tasks stay as top-level nodes.
                catalogNode.ExpandAll();
            }
            _tree.EndUpdate();
        }

        private TreeNode NodeFor(TaskReference task)
        {
            TreeNode node = new TreeNode(task.Name);
            node.Tag = task;
            // Availability is taken at refill time; an unavailable task shows index 6 instead of
            // its own icon.
            node.ImageIndex = node.SelectedImageIndex = _manager.Catalog.IsTaskAvailable(task.ReferencedTask) ? task.IconIndex : 6;
            return node;
        }

        private void RunNode(TreeNode node)
        {
            // Only task nodes carry a TaskReference in Tag; the node is null when Enter is pressed
            // with nothing selected.
            if (node != null && node.Tag is TaskReference)
            {
                Execute((TaskReference)node.Tag);
            }
        }

        private bool Execute(TaskReference task)
        {
            // Checked again here because ExecuteTask reaches this method without a tree node, and
            // the icon reflects availability only at the last refill.
            if (!_manager.Catalog.IsTaskAvailable(task.ReferencedTask))
            {
                return false;
            }
            try
            {
                // The reference is passed as the outer task, so the catalog task runs on behalf of
                // the task bar entry.
                task.Execute(task);
                return true;
            }
            catch (Exception error)
            {
                // Any exception from the task is logged and shown with this control as owner; the
                // caller gets false.
                string message = String.Format(Strings.ErrorExecutingProvidedTaskFormat, task.Name, error.Message);
                EventLogger.WriteMessage("TaskBar", message, MessageType.Error);
                MessageBox.Show(this, message, Strings.ApplicationError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
