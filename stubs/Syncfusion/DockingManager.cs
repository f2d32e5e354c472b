// Stand-in for the Syncfusion Windows Forms docking manager (not served by NuGet). It docks
// controls at a side of its host, each with a splitter that resizes it; the docking engine itself
// (drag, float, auto-hide animation) is not rebuilt, so the settings below are only kept and no
// drag ever starts to raise DragAllow.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class DragAllowEventArgs : CancelEventArgs
    {
    }

    public delegate void DragAllowEventHandler(object sender, DragAllowEventArgs arguments);

    public class DockingManager : Component
    {
        private readonly ContainerControl _hostControl;
        private bool _autoHideEnabled = true;
        private bool _disallowFloating;

        public event DragAllowEventHandler DragAllow;

        public DockingManager(ContainerControl hostControl)
        {
            _hostControl = hostControl;
        }

        public bool AutoHideEnabled
        {
            get { return _autoHideEnabled; }
            set { _autoHideEnabled = value; }
        }

        public bool DisallowFloating
        {
            get { return _disallowFloating; }
            set { _disallowFloating = value; }
        }

        /// <summary>
        /// Docks the control at the given side of the host, with the given width or height, and a
        /// splitter on its inner edge that drags that width or height.
        /// </summary>
        public void DockControl(Control control, DockStyle side, int size)
        {
            Splitter splitter = new Splitter();
            splitter.Dock = side;
            // Added first, so that the control docks at the edge and the splitter inside it.
            _hostControl.Controls.Add(splitter);
            control.Dock = side;
            if (side == DockStyle.Left || side == DockStyle.Right)
            {
                control.Width = size;
            }
            else if (side == DockStyle.Top || side == DockStyle.Bottom)
            {
                control.Height = size;
            }
            _hostControl.Controls.Add(control);
        }
    }
}
