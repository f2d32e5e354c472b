using System;
using System.Collections;
using Sage.Services;
using System.Runtime.InteropServices;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// A single running instance of a task on the desktop.
    /// </summary>
	[ComVisible(false)]
    public class TaskInstance : ITaskInstance
    {
        /// <summary>
        /// The task and process id are fixed at construction; only the window title, window handle
        /// and modal flag change afterwards.
        /// </summary>
        private ITask _task;
        private int _processId;
        private string _windowTitle;
        /// <summary>
        /// Stays zero until a caller sets it. The process-only Unregister removes a zero-handle
        /// instance before any other instance in the same process.
        /// </summary>
        private IntPtr _windowHandle = IntPtr.Zero;
        /// <summary>
        /// Stays false until set. FindModal and ModalTaskInstances only return instances with this
        /// flag set.
        /// </summary>
        private bool _isModal = false;

        public TaskInstance(ITask task, int runningProcessId)
        {
            this._task = task;
            this._processId = runningProcessId;
        }

        #region ITaskInstance Members

        public ITask Task
        {
            get
            {
                return _task; 
            }
        }

        public int ProcessId
        {
            get
            {
                return _processId;
            }
        }
        
        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }

            set
            {
                _windowTitle = value;
            }
        }

        public IntPtr WindowHandle
        {
            get
            {
                return _windowHandle;
            }

            set
            {
                _windowHandle = value;
            }
        }

        public bool IsModal
        {
            get
            {
                return _isModal;
            }

            set
            {
                _isModal = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Keeps track of the tasks currently running on the desktop.
    /// </summary>
	[ComVisible(false)]
    public class ActiveTaskRegistry : IActiveTaskRegistry
	{
		/// <summary>
		/// Raised on thread-pool threads, with one asynchronous call per handler; see
		/// OnRegistryChanged.
		/// </summary>
		public event ActiveTaskRegistryChangedHandler RegistryChanged;
		
		#region Task List Methods

		/// <summary>
		/// Gets all the tasks that are currently running in the desktop.
		/// </summary>
        public ITask[] RunningTasks
        {
            get
            {
                ITask[] tasks = new ITask[this.Count];
                int count = 0;
                foreach (ArrayList taskList in _registry.Values)
                {
                    foreach (ITaskInstance taskInstance in taskList)
                    {
                        try
                        {
                            // GetProcessById throws when no process has this id, and HasExited can
                            // throw when the process cannot be queried. In either case the
                            // instance is skipped.
                            System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById(taskInstance.ProcessId);
                            if (!process.HasExited)
                            {
                                // A task is added once per live instance, so the same task can
                                // appear more than once.
                                tasks[count] = taskInstance.Task;
                                count++;
                            }
                        }
                        catch (Exception)
                        { }
                    }
                }
                // Skipped instances leave no empty places at the end.
                Array.Resize(ref tasks, count);
                return tasks;
            }
        }

        /// <summary>
        /// Gets the number of tasks currently running in the desktop.
        /// </summary>
        public int Count
        {
            get
            {
                // Counts registered instances, including those whose process has already exited,
                // because no process check is made here.
                int count = 0;
                foreach (ArrayList taskList in _registry.Values)
                {
                    count += taskList.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Checks to see if a particular task is already loaded.
        /// </summary>
        /// <param name="taskId">The task id of the task in question.</param>
        /// <param name="processId">The id of the process the task is running in.</param>
        /// <param name="taskWindowHandle">The desktop window handle for the task.</param>
        public ITaskInstance Find(string taskId, int processId, IntPtr taskWindowHandle)
        {
            // Returns the first instance, in registration order, that matches both the process and
            // the window handle. Returns null when the task id is unknown or nothing matches.
            ArrayList taskList = (ArrayList)_registry[taskId];
            if (taskList != null)
            {
                for (int index = 0; index < taskList.Count; index++)
                {
                    TaskInstance taskInstance = (TaskInstance)taskList[index];
                    if (taskInstance.ProcessId == processId &&
                        taskInstance.WindowHandle == taskWindowHandle)
                    {
                        return taskInstance;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first instance of the task in that process that is marked modal, or null.
        /// </summary>
        public ITaskInstance FindModal(string taskId, int processId)
        {
            ArrayList taskList = (ArrayList)_registry[taskId];
            if (taskList != null)
            {
                for (int index = 0; index < taskList.Count; index++)
                {
                    TaskInstance taskInstance = (TaskInstance)taskList[index];
                    if (taskInstance.ProcessId == processId &&
                        taskInstance.IsModal)
                    {
                        return taskInstance;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks to see if a particular task is already loaded.
        /// </summary>
        /// <param name="taskId">The task id of the task in question.</param>
        /// <param name="processId">The id of the process the task is running in.</param>
        public ITaskInstance Find(string taskId, int processId)
        {
            // Returns the first instance in that process, in registration order, whatever its
            // window handle.
            ArrayList taskList = (ArrayList)_registry[taskId];
            if (taskList != null)
            {
                for (int index = 0; index < taskList.Count; index++)
                {
                    TaskInstance taskInstance = (TaskInstance)taskList[index];
                    if (taskInstance.ProcessId == processId)
                    {
                        return taskInstance;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first task instance running in the given process.
        /// </summary>
        /// <param name="processId">The id of the process the task is running in.</param>
        public ITaskInstance Find(int processId)
        {
            // Searches every task id. Hashtable order is unspecified, so when several tasks share
            // a process, which one is returned is not defined.
            foreach (ArrayList taskList in _registry.Values)
            {
                for (int index = 0; index < taskList.Count; index++)
                {
                    TaskInstance taskInstance = (TaskInstance)taskList[index];
                    if (taskInstance.ProcessId == processId)
                    {
                        return taskInstance;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Registers a new task as running in the desktop.
        /// </summary>
        /// <param name="task">The task being registered.</param>
        /// <param name="runningProcessId">The id of the process the task is running in.</param>
        public ITaskInstance Register(ITask task, int runningProcessId)
        {
            // The list is created on first registration and removed by Unregister once it is
            // empty; RunningTaskInstances may leave it empty when it drops exited instances.
            ArrayList taskList = (ArrayList)_registry[task.ID];
            if (taskList == null)
            {
                taskList = new ArrayList();
                _registry.Add(task.ID, taskList);
            }
            // There is no duplicate check: registering the same task and process twice gives two
            // instances.
            TaskInstance taskInstance = new TaskInstance(task, runningProcessId);
            taskList.Add(taskInstance);
            // The count passed already includes the instance just added.
            this.OnRegistryChanged(new ActiveTaskRegistryChangedArgs(task, true, this.Count));
            return taskInstance;
        }

        /// <summary>
        /// Unregisters a task as running in the desktop.
        /// </summary>
        /// <param name="task">The task being unregistered.</param>
        /// <param name="runningProcessId">The id of the process the task is running in.</param>
        public void Unregister(ITask task, int runningProcessId, IntPtr windowHandle)
        {
            ArrayList taskList = (ArrayList)_registry[task.ID];
            if (taskList != null)
            {
                // Only the first instance matching both the process and the handle is removed.
                int removeIndex = -1;
                for (int index = 0; index < taskList.Count; index++)
                {
                    TaskInstance taskInstance = (TaskInstance)taskList[index];
                    if (taskInstance.ProcessId == runningProcessId && 
                        taskInstance.WindowHandle == windowHandle)
                    {
                        removeIndex = index;
                        break;
                    }
                }
                if (removeIndex >= 0)
                {
                    taskList.RemoveAt(removeIndex);
                }
                if (taskList.Count == 0)
                {
                    _registry.Remove(task.ID);
                }
                // Raised whenever the task id was registered, even when no instance matched and
                // nothing was removed.
                this.OnRegistryChanged(new ActiveTaskRegistryChangedArgs(task, false, this.Count));
            }
        }

        /// <summary>
        /// Unregisters a task as running in the desktop.
        /// </summary>
        /// <param name="task">The task being unregistered.</param>
        /// <param name="runningProcessId">The id of the process the task is running in.</param>
        public void Unregister(ITask task, int runningProcessId)
        {
            ArrayList taskList = (ArrayList)_registry[task.ID];
            if (taskList != null)
            {
                int removeIndex = -1;
                bool firstPass = true;
                // Prefers the first instance in this process with a zero window handle; if none
                // has one, the first instance in the process is removed. Example: for [pid 5
                // handle 0x10, pid 5 handle 0], the second is removed.
                for (int index = 0; index < taskList.Count; index++)
                {
                    TaskInstance taskInstance = (TaskInstance)taskList[index];
                    if (taskInstance.ProcessId == runningProcessId)
                    {
                        if (firstPass)
                        {
                            removeIndex = index;
                        }

                        if (taskInstance.WindowHandle.ToInt32() == 0)
                        {
                            removeIndex = index;
                            break;
                        }
                        firstPass = false;
                    }
                }
                if (removeIndex >= 0)
                {
                    taskList.RemoveAt(removeIndex);
                }
                if (taskList.Count == 0)
                {
                    _registry.Remove(task.ID);
                }
                // Raised whenever the task id was registered, even when nothing was removed.
                this.OnRegistryChanged(new ActiveTaskRegistryChangedArgs(task, false, this.Count));
            }
        }
        
        /// <summary>
        /// Unregisters all tasks running in the given process.
        /// </summary>
        /// <param name="runningProcessId">The id of the process the tasks are running in.</param>
        public void UnregisterAllTaskForProcess(int runningProcessId)
        {
            // Each pass removes exactly one instance. Find returns an instance stored under its
            // own task's id, so Unregister always finds a match in that process. The loop ends
            // once the process has none left.
            for (ITaskInstance taskInstance = this.Find(runningProcessId); taskInstance != null; taskInstance = this.Find(runningProcessId))
            {
                this.Unregister(taskInstance.Task, runningProcessId);
            }
        }


        /// <summary>
        /// Unregisters all running tasks.
        /// </summary>
        public void UnregisterAll()
        {
            // Process ids are copied out first because Unregister changes the registry. One id is
            // recorded per live instance, so a process with three live instances is unregistered
            // three times.
            ITaskInstance[] taskInstanceList = this.RunningTaskInstances();
            int[] processIdList = new int[taskInstanceList.Length];
            for (int index = 0; index < taskInstanceList.Length; index++)
            {
                processIdList[index] = taskInstanceList[index].ProcessId;
            }
            
            foreach (int processId in processIdList)
            {
                // Find is non-null here: the process had at least as many registered instances as
                // entries in the list, and each pass removes only one.
                this.Unregister(this.Find(processId).Task, processId);
            }
        }

        /// <summary>
        /// Gets a collection of running instances of a task
        /// </summary>
        /// <param name="taskId">Task Identifier</param>
        /// <returns>Collection of running task instances</returns>
        public ITaskInstance[] RunningTaskInstances(string taskId)
        {
            ITaskInstance[] taskList = null;
            ArrayList instanceList = (ArrayList)_registry[taskId];
            // An unknown task id gives an empty array, never null.
            if (instanceList == null)
            {
                taskList = new ITaskInstance[0];
            }
            else
            {
                // Create collection with only valid instances in it.
                ArrayList validInstanceList = new ArrayList();
                foreach (ITaskInstance taskInstance in instanceList)
                {
                    try
                    {
                        // Instances whose process has exited or cannot be found are left out of
                        // the result.
                        if (!System.Diagnostics.Process.GetProcessById(taskInstance.ProcessId).HasExited)
                        {
                            validInstanceList.Add(taskInstance);
                        }
                    }
                    catch (Exception)
                    {}
                }

                taskList = new ITaskInstance[validInstanceList.Count];
                validInstanceList.CopyTo(taskList);
                if (instanceList.Count != validInstanceList.Count)
                {
                    instanceList.Clear();
                    instanceList.AddRange(validInstanceList);
                }
            }
            return taskList;
        }

        /// <summary>
        /// Gets a collection of all the running tasks
        /// </summary>
        /// <returns>Collection of running task instances</returns>
        public ITaskInstance[] RunningTaskInstances()
        {
            ArrayList taskList = new ArrayList();

            // Result order follows Hashtable key order, which is unspecified.
            foreach (string taskId in _registry.Keys)
            {
                taskList.AddRange(this.RunningTaskInstances(taskId));
            }

            return (ITaskInstance[])taskList.ToArray(typeof(ITaskInstance));
        }

        /// <summary>
        /// Gets a collection of the running task instances that are modal
        /// </summary>
        /// <returns>Collection of modal task instances</returns>
        public ITaskInstance[] ModalTaskInstances()
        {
            ArrayList taskList = new ArrayList();
            // Only live instances are considered, so a modal instance in an exited process is not
            // returned.
            foreach (ITaskInstance taskInstance in this.RunningTaskInstances())
            {
                if (taskInstance.IsModal)
                {
                    taskList.Add(taskInstance);
                }
            }
            return (ITaskInstance[])taskList.ToArray(typeof(ITaskInstance));
        }
		
		#endregion

        #region Events

        protected virtual void OnRegistryChanged(ActiveTaskRegistryChangedArgs eventArgs)
        {
            if (this.RegistryChanged != null)
            {
                // Fire the event asynchronously
                foreach (ActiveTaskRegistryChangedHandler handler in this.RegistryChanged.GetInvocationList())
                {
                    // Each handler is started separately because BeginInvoke on a delegate with
                    // more than one target throws. Handlers may run after later changes, so they
                    // should rely on the count carried in the args.
                    handler.BeginInvoke(this, eventArgs, null, null);
                }
            }
        }

        #endregion
        
        #region Private Members

        private Hashtable _registry = new Hashtable(); // Key = TaskId : Value = ArrayList of TaskInstance objects

		#endregion
	}
}
