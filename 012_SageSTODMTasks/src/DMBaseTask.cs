/*
 * Task base that shows the shared task icon and runs the inherited execution under a wait cursor.
 * It answers the task-instance queries with fixed values: itself as the task, the current process
 * id, its short name as the title, no window handle, and never modal. The setters on those
 * properties discard whatever they are given.
 */
namespace Sage.STO.DMTasks {
   using System;
   using System.Diagnostics;
   using Sage.UI.AppShell;
   using System.Windows.Forms;
   using System.Xml;

   public class DMBaseTask : SDIWindowTask, ITaskInstance {
        public DMBaseTask()
            : base()
        {
        }

        /// <summary>
        /// Overrides the default implementation of the SetIcon method and assigns
        /// the task icon to the task.
        /// </summary>
        /// <param name="taskNode">The node in the appshell xml definition file
        /// defining this task</param>
        protected override void SetIcon(XmlNode taskNode) {
            // When the shell's image manager has no icon under that key, the task falls back to
            // icon index 0.
            if (_appshell.ImageManager.Contains("TimberlineTask")) {
                _iconIndex = _appshell.ImageManager.IndexOfIcon("TimberlineTask");
            }
            else
            {
                _iconIndex = 0;
            }
        }

        protected override void ExecuteTask(ITaskReference outerTask) {
                // The wait cursor covers the base execution, and the default cursor is set back
                // once it returns.
                Cursor.Current = Cursors.WaitCursor;
                base.ExecuteTask(outerTask); 
            Cursor.Current = Cursors.Default;
            
        }

      #region ITask Members

        public ITask Task { 
         get {
                return this;
            }
        }

        public int ProcessId { 
         get {
                // Each read fetches the current process again and disposes it after taking the id.
                // DMTask registers itself in the active task registry under this id.
                using (Process process = Process.GetCurrentProcess()) {
                    return process.Id;
                }
            }
        }

      public string WindowTitle { 
         get {
            return this._shortName;
         } 

         set {} 
      }
      public IntPtr WindowHandle { 
         get {
            return IntPtr.Zero; 
         } 
         
         set {} 
      }
      public bool IsModal { 
         get {
            return false; 
         } 
         
         set {} 
      }

      #endregion
   }
}
