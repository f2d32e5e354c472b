using System;
using System.Xml;
using Sage.Diagnostics;
using Sage.Reflection;
using Sage.Xml;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// A task that stands for another, such as a task bar entry for a catalog task.
    /// </summary>
    public interface ITaskReference
    {
        ITask ReferencedTask { get; }
    }

    /// <summary>
    /// Calls a content window gets from the shell that hosts it, when it implements this.
    /// </summary>
    public interface IContentWindowContainerEvents
    {
        void OnLoad();
        void OnUnload();
        void OnActivate();
        void OnDeactivate();
    }

    /// <summary>
    /// A form that a content window creates gets the shell through this.
    /// </summary>
    public interface INeedAppShell
    {
        IAppShell AppShell { get; set; }
    }

    /// <summary>
    /// The task bar's entry for a catalog task; running it runs the catalog task through it.
    /// </summary>
    public class TaskReference : ITask, ITaskReference
    {
        private readonly ITask _task;

        public TaskReference(ITask task)
        {
            ArgumentValidator.ValidateNonNullReference(task, "task", "TaskReference");
            _task = task;
        }

        public ITask ReferencedTask { get { return _task; } }
        public string ID { get { return _task.ID; } }
        public string Name { get { return _task.Name; } }
        public TaskType TaskType { get { return _task.TaskType; } }
        public int IconIndex { get { return _task.IconIndex; } }

        public void Initialize(IAppShell appshell, XmlNode taskNode)
        {
        }

        public void Execute(ITaskReference outerTask)
        {
            _task.Execute(outerTask ?? this);
        }
    }

    /// <summary>
    /// A task that opens one content window in the shell. Its catalog node names the task's own
    /// class and, in a ContentWindow child node, the content window's class:
    /// &lt;Task ID="" Name="" ShortName="" Icon="" Type="Primary|Secondary" Assembly="" Class=""&gt;
    /// &lt;ContentWindow Assembly="" Class="" Arguments=""/&gt;&lt;/Task&gt;.
    /// </summary>
    public class SDIWindowTask : ITask
    {
        protected IAppShell _appshell;
        protected int _iconIndex;
        protected string _shortName;
        protected string _ID;
        protected string _name;
        protected TaskType _taskType = TaskType.Primary;
        /// <summary>
        /// The open window, or the last one; a new one is created when it is no longer open.
        /// </summary>
        protected IContentWindow _contentWindow;
        private XmlNode _contentWindowNode;

        public SDIWindowTask()
        {
        }

        public string ID { get { return _ID; } }
        public string Name { get { return _name; } }
        public TaskType TaskType { get { return _taskType; } }
        public int IconIndex { get { return _iconIndex; } }

        /// <summary>
        /// The shell's registry of running tasks, or null in a shell that keeps none.
        /// </summary>
        protected IActiveTaskRegistry ActiveTaskRegistry
        {
            get
            {
                IActiveTaskRegistryProvider provider = _appshell as IActiveTaskRegistryProvider;
                return provider == null ? null : provider.ActiveTaskRegistry;
            }
        }

        public virtual void Initialize(IAppShell appshell, XmlNode taskNode)
        {
            ArgumentValidator.ValidateNonNullReference(appshell, "appshell", "SDIWindowTask");
            ArgumentValidator.ValidateNonNullReference(taskNode, "taskNode", "SDIWindowTask");
            _appshell = appshell;
            _ID = XmlHelper.GetRequiredAttribute(taskNode, "ID");
            _name = XmlHelper.GetRequiredAttribute(taskNode, "Name");
            _shortName = XmlHelper.AttributeExists(taskNode, "ShortName") ? XmlHelper.GetRequiredAttribute(taskNode, "ShortName") : _name;
            if (XmlHelper.AttributeExists(taskNode, "Type"))
            {
                _taskType = (TaskType)Enum.Parse(typeof(TaskType), XmlHelper.GetRequiredAttribute(taskNode, "Type"), true);
            }
            _contentWindowNode = taskNode.SelectSingleNode("ContentWindow");
            SetIcon(taskNode);
        }

        /// <summary>
        /// Takes the image manager's icon named by the Icon attribute, else the default icon.
        /// </summary>
        protected virtual void SetIcon(XmlNode taskNode)
        {
            _iconIndex = 0;
            if (XmlHelper.AttributeExists(taskNode, "Icon") && _appshell.ImageManager.Contains(XmlHelper.GetRequiredAttribute(taskNode, "Icon")))
            {
                _iconIndex = _appshell.ImageManager.IndexOfIcon(XmlHelper.GetRequiredAttribute(taskNode, "Icon"));
            }
        }

        public void Execute(ITaskReference outerTask)
        {
            if (_contentWindow == null || !_appshell.ContentWindows.Contains(_contentWindow.ID))
            {
                _contentWindow = CreateContentWindow();
            }
            ExecuteTask(outerTask);
        }

        /// <summary>
        /// Adds the content window to the shell, or shows it when it is already open.
        /// </summary>
        protected virtual void ExecuteTask(ITaskReference outerTask)
        {
            _appshell.ContentWindows.AddWindow((ITask)outerTask ?? this, _contentWindow);
        }

        private IContentWindow CreateContentWindow()
        {
            if (_contentWindowNode == null)
            {
                throw new InvalidOperationException(String.Format(Strings.ErrorOpeningApplicationWindowFormat, _name, "no ContentWindow node"));
            }
            IContentWindow window = TypeFactory.CreateObject(_contentWindowNode) as IContentWindow;
            if (window == null)
            {
                throw new InvalidOperationException(String.Format(Strings.ErrorOpeningApplicationWindowFormat, _name, _contentWindowNode.OuterXml));
            }
            if (XmlHelper.AttributeExists(_contentWindowNode, "Arguments"))
            {
                window.InitializeWithArguments(_appshell, XmlHelper.GetRequiredAttribute(_contentWindowNode, "Arguments"));
            }
            else
            {
                window.Initialize(_appshell);
            }
            return window;
        }
    }
}
