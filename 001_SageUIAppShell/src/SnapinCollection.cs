/*
 * Holds a shell's snap-in windows in the order they were added and docks each one at the right
 * side of the host. Add records the snap-in first and then docks its window, but only when that
 * window's handle maps to a Windows Forms control. Contains and Item both use a linear search by
 * id, and the first match wins.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Sage.Diagnostics;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// The snap-in windows of a shell, in load order. Each added snap-in's window is docked at the
    /// right of the host.
    /// </summary>
    internal class SnapinCollection : ISnapinWindows
    {
        /// <summary>
        /// Passed to the docking manager as the size of every right-docked snap-in window.
        /// </summary>
        private const int SnapinWidth = 200;
        private readonly IShellHost _host;
        /// <summary>
        /// Keeps insertion order, so when two snap-ins share an id, the earlier one is found.
        /// </summary>
        private readonly ArrayList _snapins = new ArrayList();

        public SnapinCollection(IShellHost host)
        {
            ArgumentValidator.ValidateNonNullReference(host, "host", "SnapinCollection");
            _host = host;
        }

        public int Count
        {
            get { return _snapins.Count; }
        }

        public void Add(ISnapinWindow snapin)
        {
            ArgumentValidator.ValidateNonNullReference(snapin, "snapin", "SnapinCollection");
            _snapins.Add(snapin);
            // Control.FromHandle returns null for a handle that belongs to no Windows Forms
            // control in this process. Such a snap-in is still counted and found by id, but it is
            // never docked.
            Control window = Control.FromHandle((IntPtr)snapin.GetWindow());
            if (window != null)
            {
                _host.DockingManager.DockControl(window, DockStyle.Right, SnapinWidth);
            }
        }

        public bool Contains(string snapinId)
        {
            return Find(snapinId) != null;
        }

        public ISnapinWindow Item(string snapinId)
        {
            ISnapinWindow snapin = Find(snapinId);
            // An unknown id is logged as an error before the exception is thrown, so callers
            // should check Contains first.
            if (snapin == null)
            {
                string message = String.Format(Strings.NoSnapinWithIdFormat, snapinId);
                EventLogger.WriteMessage("SnapinCollection", message, MessageType.Error);
                throw new ArgumentException(message, "snapinId");
            }
            return snapin;
        }

        private ISnapinWindow Find(string snapinId)
        {
            foreach (ISnapinWindow snapin in _snapins)
            {
                // Plain string equality is ordinal and case-sensitive.
                if (snapin.ID == snapinId)
                {
                    return snapin;
                }
            }
            return null;
        }
    }
}
