using System.Collections;
using System.ComponentModel;

namespace Sage.UI.AppShell.Interfaces
{
    /// <summary>
    /// A unit of work that the shell lists in its task bar and runs.
    /// </summary>
    public interface ITask
    {
        string ID { get; }
        string Name { get; }
        TaskType TaskType { get; }

        /// <summary>
        /// The index of the task's icon in the shell's image manager.
        /// </summary>
        int IconIndex { get; }

        /// <summary>
        /// Called once by the catalog with the task's node of the catalog file.
        /// </summary>
        void Initialize(IAppShell appshell, System.Xml.XmlNode taskNode);

        /// <summary>
        /// Runs the task; outerTask is the task bar's reference through which it runs.
        /// </summary>
        void Execute(ITaskReference outerTask);
    }

    /// <summary>
    /// A window that a task shows in the shell's content area. GetWindow gives the handle of the
    /// control that the shell hosts.
    /// </summary>
    public interface IContentWindow
    {
        string ID { get; }
        void Initialize(IAppShell appshell);
        void InitializeWithArguments(IAppShell appshell, string arguments);
        int GetWindow();
        string GetName();
        int GetIcon();
        void Show();
        void Hide();
        bool CanHide();
        bool CanClose();
        void Close();
    }

    /// <summary>
    /// The content windows open in a shell, each with the task that opened it.
    /// </summary>
    public interface IContentWindows : IEnumerable
    {
        event ListChangedEventHandler ListChanged;
        int Count { get; }
        bool Contains(string contentWindowId);
        IContentWindow Item(string contentWindowId);
        IContentWindow ItemAt(int index);
        void AddWindow(ITask task, IContentWindow contentWindow);
        void ShowWindow(string contentWindowId);
        void ShowWindowAt(int index);
        void Remove(string contentWindowId);
        void RemoveAt(int index);
        void Clear();
        int Indexof(string contentWindowId);
        ITask TaskForWindow(string contentWindowId);
        ITask TaskForWindowAt(int index);
    }
}
