using Sage.Diagnostics;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Class to encapsulate relationships between Windows and the Tasks that launched them.
    /// Used to support roll back actions as Windows start up.
    /// </summary>
    class ContentWindowInfo
    {
        private readonly ITask _task;
        private readonly IContentWindow _window;

        public ContentWindowInfo(ITask task, IContentWindow window)
        {
            ArgumentValidator.ValidateNonNullReference(task, "task", "ShellContentWindowInfo");
            ArgumentValidator.ValidateNonNullReference(window, "window", "ShellContentWindowInfo");

            _task = task;
            _window = window;
        }

        public ITask Task
        {
            get { return _task; }
        }

        public IContentWindow Window
        {
            get { return _window; }
        }
    }
}
