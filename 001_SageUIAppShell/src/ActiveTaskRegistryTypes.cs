/*
 * Declares the contracts for tracking which tasks are running: each running instance ties a task
 * to the process that runs it, together with its window title, window handle and whether it is
 * modal. The registry registers and unregisters instances, and looks them up by task ID, process
 * ID and window handle. Each change raises RegistryChanged, whose arguments carry the task,
 * whether it was added or removed, and the resulting count.
 */
using System;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// One running instance of a task.
    /// </summary>
    public interface ITaskInstance
    {
        ITask Task { get; }
        int ProcessId { get; }
        string WindowTitle { get; set; }
        /// <summary>
        /// Register takes only a task and a process ID, so the title, handle and modal flag of a
        /// returned instance can only be given through these setters.
        /// </summary>
        IntPtr WindowHandle { get; set; }
        bool IsModal { get; set; }
    }

    public delegate void ActiveTaskRegistryChangedHandler(object sender, ActiveTaskRegistryChangedArgs eventArgs);

    /// <summary>
    /// A registration or unregistration of a task, with the count of instances after it.
    /// </summary>
    public class ActiveTaskRegistryChangedArgs : EventArgs
    {
        private readonly ITask _task;
        private readonly bool _registered;
        private readonly int _count;

        /// <summary>
        /// The three values are captured here and exposed only through read-only properties, so a
        /// handler cannot alter what later handlers see.
        /// </summary>
        public ActiveTaskRegistryChangedArgs(ITask task, bool registered, int count)
        {
            _task = task;
            _registered = registered;
            _count = count;
        }

        public ITask Task { get { return _task; } }
        public bool Registered { get { return _registered; } }
        public int Count { get { return _count; } }
    }

    /// <summary>
    /// The tasks running on the desktop.
    /// </summary>
    public interface IActiveTaskRegistry
    {
        event ActiveTaskRegistryChangedHandler RegistryChanged;
        ITask[] RunningTasks { get; }
        int Count { get; }
        ITaskInstance Find(string taskId, int processId, IntPtr taskWindowHandle);
        ITaskInstance FindModal(string taskId, int processId);
        ITaskInstance Find(string taskId, int processId);
        ITaskInstance Find(int processId);
        ITaskInstance Register(ITask task, int runningProcessId);
        void Unregister(ITask task, int runningProcessId, IntPtr windowHandle);
        void Unregister(ITask task, int runningProcessId);
        void UnregisterAllTaskForProcess(int runningProcessId);
        void UnregisterAll();
        ITaskInstance[] RunningTaskInstances(string taskId);
        ITaskInstance[] RunningTaskInstances();
        ITaskInstance[] ModalTaskInstances();
    }
}
