/*
 * Implements the shell's main tool bar as a ToolStrip that also creates its own items.
 * CreateButton and CreateSeparator wrap ToolStrip items in id-carrying objects. Append shows an
 * item and records it by id, and Remove uses that id to take it off again. Clicking a button sends
 * its message id on the shell's local message board.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Sage.Messaging;

namespace Sage.UI.AppShell
{
    public interface IToolBarItem
    {
        string ID { get; }
    }

    /// <summary>
    /// A button that, when clicked, sends its message id on the shell's local board.
    /// </summary>
    public interface IToolBarButton : IToolBarItem
    {
    }

    public interface IToolBar
    {
        void Append(IToolBarItem item);
        void Remove(string itemId);
    }

    public interface IToolBarItemFactory
    {
        IToolBarItem CreateSeparator(string ownerId);
        IToolBarButton CreateButton(int iconIndex, string text, string messageId, string ownerId, string id);
    }

    /// <summary>
    /// The shell's main tool bar; its buttons show the image manager's small icons.
    /// </summary>
    internal class ShellToolBar : ToolStrip, IToolBar, IToolBarItemFactory
    {
        private readonly IAppShell _appShell;
        /// <summary>
        /// Maps item id to wrapper, so Remove can find the ToolStrip item it must take off the
        /// strip.
        /// </summary>
        private readonly Hashtable _items = new Hashtable();

        private class ToolBarItem : IToolBarButton
        {
            public string ItemId;
            public ToolStripItem Item;
            public string ID { get { return ItemId; } }
        }

        public ShellToolBar(IAppShell appShell, ImageList images)
        {
            _appShell = appShell;
            ImageList = images;
            Text = Strings.MainToolbarName;
        }

        public IToolBarItem CreateSeparator(string ownerId)
        {
            ToolBarItem item = new ToolBarItem();
            // A fresh Guid gives each separator a unique key, so several separators can be
            // appended without replacing one another in the lookup.
            item.ItemId = Guid.NewGuid().ToString();
            item.Item = new ToolStripSeparator();
            return item;
        }

        public IToolBarButton CreateButton(int iconIndex, string text, string messageId, string ownerId, string id)
        {
            ToolBarItem item = new ToolBarItem();
            item.ItemId = id;
            ToolStripButton button = new ToolStripButton();
            button.ImageIndex = iconIndex;
            button.ToolTipText = text;
            // A negative icon index means the button shows its text instead of an image. For
            // example, -1 gives a text-only button.
            button.DisplayStyle = iconIndex >= 0 ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
            button.Text = text;
            // The click handler captures the wrapper and passes it along with the message, so
            // receivers can tell which button sent it.
            button.Click += delegate { _appShell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor(messageId).Xml, item); };
            item.Item = button;
            return item;
        }

        public void Append(IToolBarItem item)
        {
            // Only items made by this factory can be appended; any other IToolBarItem fails the
            // cast.
            ToolBarItem toolBarItem = (ToolBarItem)item;
            // Storing a second item under the same id replaces the first in the lookup only; the
            // first stays on the strip.
            _items[item.ID] = toolBarItem;
            Items.Add(toolBarItem.Item);
        }

        public void Remove(string itemId)
        {
            ToolBarItem item = (ToolBarItem)_items[itemId];
            // An id that was never appended gives null from the Hashtable, so it is ignored.
            if (item != null)
            {
                Items.Remove(item.Item);
                _items.Remove(itemId);
            }
        }
    }
}
