/*
 * Keeps the shell's open content windows in display order, each paired with the task that owns it,
 * and has the host main frame show or close them as windows are added, selected and removed. Each
 * add or remove raises ListChanged. ContentWindowEnumerator listens to that event so that it fails
 * instead of walking a list that changed mid-enumeration. ShellImageManager maps icon names to
 * indexes in a pair of small and large ImageLists. It also keeps 16x16 and 32x32 Icon objects
 * keyed by the decimal string of each index, and starts with nine named defaults loaded from
 * embedded resources.
 */
namespace Sage.UI.AppShell;

using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sage.Diagnostics;
using Sage.Drawing;

/// <summary>
/// Deriving from MarshalByRefObject lets callers in another application domain use this collection
/// by reference rather than by a copy.
/// </summary>
public class ContentWindowCollection : MarshalByRefObject, Sage.UI.AppShell.Interfaces.IContentWindows, IEnumerable
{
	/// <summary>
	/// Raised with ItemAdded or ItemDeleted and the affected position; enumerators subscribe to it
	/// to detect modification.
	/// </summary>
	public event System.ComponentModel.ListChangedEventHandler? ListChanged;

	#region Fields ------------------------------------------------------------------------------

	/// <summary>
	/// Holds ContentWindowInfo entries in tab order; every cast below assumes nothing else is
	/// stored here.
	/// </summary>
	private readonly ArrayList _list = new ArrayList();
    /// <summary>
    /// The frame that actually displays windows; it decides whether a window may become current and
    /// closes removed ones.
    /// </summary>
    private readonly ShellMainFrame _hostWindow;

	/// <summary>
	/// Set only when the host accepts a window, or cleared when the last current window is removed,
	/// so RemoveAt can tell whether it is deleting the visible window.
	/// </summary>
	private Interfaces.IContentWindow? _currentContentWindow = null;

	/// <summary>
	/// Static, so its value is shared by every instance of the collection.
	/// </summary>
	private static int _secondaryIndex = -1;

	#endregion //Fields ---------------------------------------------------------------------------

	#region constructors ------------------------------------------------------------------------

	public ContentWindowCollection(ShellMainFrame host)
	{
		ArgumentValidator.ValidateNonNullReference(host, "host", "ShellContentWindowCollection");
		_hostWindow = host;
	}

	#endregion //Constructors --------------------------------------------------------------------

	#region Properties --------------------------------------------------------------------------

	public int Count
	{
		get { return _list.Count; }
	}

	#endregion //Properties -----------------------------------------------------------------------

	#region Methods -----------------------------------------------------------------------------
	/// <summary>
	/// Linear scan comparing IDs with string equality, so the match is case-sensitive; empty IDs
	/// are rejected before the scan.
	/// </summary>
	public bool Contains(string contentWindowId)
	{
		ArgumentValidator.ValidateNonEmptyString(contentWindowId, "contentWindowId",
			"ShellContentWindowCollection");
		bool result = false;

		foreach (ContentWindowInfo cwInfo in _list)
		{
			if (cwInfo.Window.ID == contentWindowId)
			{
				result = true;
				break;
			}
		}
		return result;
	}


	/// <summary>
	/// The containment check throws ArgumentException for unknown IDs, so the lookup below always
	/// finds an entry.
	/// </summary>
	public Interfaces.IContentWindow Item(string contentWindowId)
	{
		ValidateContainedContentWindowId(contentWindowId);
		return ((ContentWindowInfo)_list[Indexof(contentWindowId)]!).Window;
	}


	/// <summary>
	/// The allowed range is 0 to Count-1, so on an empty collection no index passes.
	/// </summary>
	public Interfaces.IContentWindow ItemAt(int index)
	{
		ArgumentValidator.ValidateIntegerRange(index, "index", "ShellContentWindowCollection", 0,
			_list.Count-1);
		return ((ContentWindowInfo)_list[index]!).Window;
	}


	/// <summary>
	/// Adding an ID that is already present inserts nothing and raises no event, but the window is
	/// still shown. Secondary tasks are appended, while all other tasks go to the front. For
	/// example, with two windows a secondary one lands at index 2, and any other one lands at 0 and
	/// shifts the existing two to 1 and 2.
	/// </summary>
	public void AddWindow(Interfaces.ITask task, Interfaces.IContentWindow contentWindow)
	{
		ArgumentValidator.ValidateNonNullReference(task, "task", "ShellContentWindowCollection");
		ArgumentValidator.ValidateNonNullReference(contentWindow, "ContentWindow",
			"ShellContentWindowCollection");
		if (!Contains(contentWindow.ID))
		{
			int index=0;
			ContentWindowInfo info = new ContentWindowInfo(task, contentWindow);

			if (task.TaskType == TaskType.Secondary)
			{
				index = _list.Count;
				_secondaryIndex = index;
			}
			_list.Insert(index, info);
			OnListChanged(new System.ComponentModel.ListChangedEventArgs(
				System.ComponentModel.ListChangedType.ItemAdded, index));

		}
		// Runs for new and existing windows alike, so adding always tries to make the window
		// current.
		ShowWindow(contentWindow.ID);
	}

	public void ShowWindow(string contentWindowId)
	{
		ValidateContainedContentWindowId(contentWindowId);
		ShowWindowAt(Indexof(contentWindowId));
	}

	/// <summary>
	/// The host may refuse the switch; in that case the stored current window stays as it was.
	/// </summary>
	public void ShowWindowAt(int index)
	{
		ArgumentValidator.ValidateIntegerRange(index, "index",
			"ShellContentWindowCollection", 0, _list.Count-1);
		ContentWindowInfo info = (ContentWindowInfo)_list[index]!;
		if (_hostWindow.SetCurrentContentWindow(info.Task, info.Window))
		{
			_currentContentWindow = info.Window;
		}
	}

	public void Remove(string contentWindowId)
	{
		ValidateContainedContentWindowId(contentWindowId);
		RemoveAt(Indexof(contentWindowId));
	}


	/// <summary>
	/// When the removed window is current, the selection moves to a neighbour before removal, while
	/// indexes still refer to the old list. The previous tab is preferred and the next one is used
	/// only at index 0. For example, with tabs A, B, C and B current, A becomes current; with A
	/// current, B does. Then the host closes the window, the entry is removed and ItemDeleted is
	/// raised.
	/// </summary>
	public void RemoveAt(int index)
	{
		ArgumentValidator.ValidateIntegerRange(index, "index", "ShellContentWindowCollection", 0,
			_list.Count-1);


		ContentWindowInfo info = (ContentWindowInfo)_list[index]!;

		if (info.Window.ID == _currentContentWindow?.ID)
		{
			// try to move to the next tab, if one exists
			if (index > 0)
			{
				ShowWindowAt(index - 1);
			}
			else if (index < _list.Count-1)
			{
				ShowWindowAt(index + 1);
			}
			else
			{
				// Only reached when this is the sole window, so nothing is left to show.
				ClearContentWindow();
			}
		}
		_hostWindow.CloseContentWindow(info.Window.ID);
		_list.RemoveAt(index);
		OnListChanged(new System.ComponentModel.ListChangedEventArgs(
			System.ComponentModel.ListChangedType.ItemDeleted, index));
	}


	/// <summary>
	/// Removing from the end keeps lower indexes valid while the loop runs. Each removal goes
	/// through RemoveAt, so the host closes every window and one ItemDeleted event is raised per
	/// entry.
	/// </summary>
	public void Clear()
	{
		for (int i=_list.Count-1; i >=0; i--)
		{
			RemoveAt(i);
		}
	}

	/// <summary>
	/// Each call returns a fresh enumerator, which stays subscribed to ListChanged until it is
	/// disposed.
	/// </summary>
	public IEnumerator GetEnumerator()
	{
		return new ContentWindowEnumerator(this);
	}

	/// <summary>
	/// The ID is validated as contained first, so the loop always finds a match and the initial -1
	/// is never returned; unknown IDs throw instead.
	/// </summary>
	public int Indexof(string contentWindowId)
	{
		ValidateContainedContentWindowId(contentWindowId);
		int index = -1;

		for (int i =0; i < _list.Count; i++)
		{
			ContentWindowInfo info = (ContentWindowInfo)_list[i]!;
			if (info.Window.ID == contentWindowId)
			{
				index = i;
				break;
			}
		}
		return index;
	}


	/// <summary>
	/// Looks up the task that was paired with the window when it was added.
	/// </summary>
	public Interfaces.ITask TaskForWindow(string contentWindowId)
	{
		ValidateContainedContentWindowId(contentWindowId);
		return ((ContentWindowInfo)_list[Indexof(contentWindowId)]!).Task;
	}


	public Interfaces.ITask TaskForWindowAt(int index)
	{
		ArgumentValidator.ValidateIntegerRange(index, "index", "ShellContentWindowCollection", 0,
			_list.Count-1);
		return ((ContentWindowInfo)_list[index]!).Task;
	}

	#endregion //Methods --------------------------------------------------------------------------

	#region Private/protected methods -----------------------------------------------------------

	/// <summary>
	/// Clears the local reference and tells the host to show no window at all.
	/// </summary>
	private void ClearContentWindow()
	{
		_currentContentWindow = null;
		_hostWindow.SetCurrentContentWindow(null, null);
	}

	/// <summary>
	/// Rejects empty IDs and IDs not in the collection, logging the formatted error before throwing
	/// ArgumentException.
	/// </summary>
	private void ValidateContainedContentWindowId(string contentWindowId)
	{
		ArgumentValidator.ValidateNonEmptyString(contentWindowId, "contentWindowId",
			"ShellContentWindowCollection");
		if (!Contains(contentWindowId))
		{
			string message = string.Format(Strings.NoContentWindowWithIdFormat, contentWindowId);
			EventLogger.WriteMessage("ShellContentWindowCollection", message, MessageType.Error);
			throw new ArgumentException(message, "contentWindowId");
		}
	}

	/// <summary>
	/// Raises the ListChanged event.
	/// </summary>
	/// <param name="args">A <see cref="ListChangedEventArgs"/> that contains the event data.</param>
	protected virtual void OnListChanged(System.ComponentModel.ListChangedEventArgs args)
	{
		// With no subscribers the event is null, and raising it does nothing.
		if (ListChanged != null)
		{
			ListChanged(this, args);
		}
	}

	#endregion //Private/protected methods --------------------------------------------------------

}

/// <summary>
/// Walks the collection by position through ItemAt, so Current yields IContentWindow objects rather
/// than the internal info entries.
/// </summary>
internal class ContentWindowEnumerator : IEnumerator, IDisposable
{
	#region Fields ------------------------------------------------------------------------------

	private readonly ContentWindowCollection _collection;
	/// <summary>
	/// -1 means positioned before the first element; MoveNext moves to 0.
	/// </summary>
	private int _index = -1;
	/// <summary>
	/// Cleared by a ListChanged notification once enumeration has begun; MoveNext and Current then
	/// throw.
	/// </summary>
	private bool _isValid = true;

	#endregion //Fields ---------------------------------------------------------------------------

	#region Constructors ------------------------------------------------------------------------

	public ContentWindowEnumerator(ContentWindowCollection collection)
	{
		ArgumentValidator.ValidateNonNullReference(collection, "Collection",
			"ShellContentWindowEnumerator");
		_collection = collection;
		// The enumerator subscribes to ListChanged so it can detect modification, until it is
		// disposed (foreach disposes it at the end).
		_collection.ListChanged += new System.ComponentModel.ListChangedEventHandler(OnCollectionChanged);
	}

	/// <summary>
	/// Changes before the first MoveNext leave the enumerator valid, because it has not read
	/// anything yet.
	/// </summary>
	private void OnCollectionChanged(object? sender, System.ComponentModel.ListChangedEventArgs args)
	{
		if (_index != -1)
		{
			_isValid = false;
		}
	}

	#endregion //Constructors --------------------------------------------------------------------

	#region Methods -----------------------------------------------------------------------------

	/// <summary>
	/// Removing a new delegate instance works because delegates for the same method and target
	/// compare equal.
	/// </summary>
	public void Dispose()
	{
		_collection.ListChanged -= new System.ComponentModel.ListChangedEventHandler(OnCollectionChanged);
	}

	/// <summary>
	/// Also clears the modified flag, so after Reset the enumerator can walk the changed collection
	/// from the start.
	/// </summary>
	public void Reset()
	{
		_index = -1;
		_isValid = true;
	}


	/// <summary>
	/// Advances while a next position exists. For example, with Count 3 the index goes 0, 1, 2 and
	/// the fourth call returns false without moving.
	/// </summary>
	public bool MoveNext()
	{
		if (!_isValid)
		{
			string message = Strings.AttemptingToEnumerateOverModifiedCollection;
			EventLogger.WriteMessage("ShellContentWindowEnumerator", message, MessageType.Error);
			throw new InvalidOperationException(message);
		}
		bool result = false;
		if (_collection.Count > 0)
		{
			if(_index+1 < _collection.Count)
			{
				_index++;
				result = true;
			}
		}
		return result;
	}
    #endregion //Methods --------------------------------------------------------------------------

    #region Properties --------------------------------------------------------------------------

	/// <summary>
	/// Throws if the collection changed after enumeration began, or if called before the first
	/// MoveNext or after the end.
	/// </summary>
	public object? Current
	{
		get
		{
			if (!_isValid)
			{
				string message = Strings.AttemptingToRetrieveElementFromModifiedCollection;
				EventLogger.WriteMessage("ShellContentWindowEnumerator", message,
					MessageType.Error);
				throw new InvalidOperationException(message);
			}
			if (_index == -1 || _index >= _collection.Count)
			{
				string message = Strings.AttemptingToRetrieveElementFromInvalidPosition;
				EventLogger.WriteMessage("ShellContentWindowEnumerator",
					message, MessageType.Error);
				throw new InvalidOperationException(message);
			}
            object? element = null;
			if (_index != -1)
			{
				// Fetched on each read, so it reflects the entry at this position at the moment
				// Current is read.
				element = _collection.ItemAt(_index);
			}
			return element;
		}
	}

    #endregion //Properties -----------------------------------------------------------------------
}

/// <summary>
/// Icon indexes handed out here are shared by the small and large ImageLists, so both lists must
/// always grow together.
/// </summary>
internal class ShellImageManager : Sage.Drawing.IImageManager, Sage.Drawing.IIconStore
{
    #region Fields ------------------------------------------------------------------------------

    /// <summary>
    /// Win32 icon copy and release, used so the manager works on its own handles rather than the
    /// caller's.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern IntPtr CopyIcon(IntPtr hIcon);

    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr hIcon);

    /// <summary>
    /// Maps icon name to image index; names added later keep the index from their first
    /// registration.
    /// </summary>
    private readonly SortedList _imageIndexes = new SortedList();
    /// <summary>
    /// Keyed by the decimal string of an index, such as "3", with the matching small store below
    /// using the same keys.
    /// </summary>
    private readonly SortedList _largeIcons = new SortedList();
    private readonly SortedList _smallIcons = new SortedList();
    private ImageList? _smallImages = null;
    private ImageList? _largeImages = null;

    #endregion //Fields ---------------------------------------------------------------------------

    #region Constructors ------------------------------------------------------------------------

    /// <summary>
    /// Either list may be null, but adding icons later locks and uses both lists. The nine defaults
    /// go only into the name map and icon stores, not into these lists.
    /// </summary>
    public ShellImageManager(ImageList? smallImages, ImageList? largeImages)
    {
        _smallImages = smallImages;
        _largeImages = largeImages;
        InitializeWithDefaultIcons();
    }


    #endregion //Constructors --------------------------------------------------------------------

    #region Methods -----------------------------------------------------------------------------

    public bool Contains(string iconName)
    {
        ArgumentValidator.ValidateNonEmptyString(iconName, "iconName", "ShellImageManager");
        return _imageIndexes.Contains(iconName);
    }


    /// <summary>
    /// Unknown names are logged and raise ArgumentException instead of falling back to a default
    /// index.
    /// </summary>
    public int IndexOfIcon(string iconName)
    {
        ArgumentValidator.ValidateNonEmptyString(iconName, "iconName", "ShellImageManager");
        if (_imageIndexes.Contains(iconName))
        {
            return (int)_imageIndexes[iconName]!;
        }
        string message = Strings.UnknownIconName;
        EventLogger.WriteMessage("ShellImageManager", message, MessageType.Error);
        throw new ArgumentException(message);
    }


    /// <summary>
    /// Registration is once per name: a second call with the same name returns the stored index and
    /// ignores the new handle. If adding fails, the private helper returns 0 and that index is
    /// recorded for the name.
    /// </summary>
    public int AddIconToImageList(string iconName, IntPtr iconHandle)
    {
        ArgumentValidator.ValidateNonEmptyString(iconName, "iconName", "ShellImageManager");
        ArgumentValidator.ValidateNonNullIntPtr(iconHandle, "iconHandle", "ShellImageManager");
        if (!_imageIndexes.Contains(iconName))
        {
            _imageIndexes.Add(iconName, AddIconToImageLists(iconHandle));
        }
        return (int)_imageIndexes[iconName]!;
    }


    /// <summary>
    /// Same once-per-name rule as AddIconToImageList, but with separate small and large source
    /// handles, and failures propagate as exceptions.
    /// </summary>
    public int AddIconsToImageList(string iconName, IntPtr smallIconHandle, IntPtr largeIconHandle)
    {
        ArgumentValidator.ValidateNonEmptyString(iconName, "iconName", "ShellImageManager");
        ArgumentValidator.ValidateNonNullIntPtr(smallIconHandle, "smallIconHandle",
            "ShellImageManager");
        ArgumentValidator.ValidateNonNullIntPtr(largeIconHandle, "largeIconHandle",
            "ShellImageManager");
        if (!_imageIndexes.Contains(iconName))
        {
            _imageIndexes.Add(iconName, AddIconsToImageLists(smallIconHandle, largeIconHandle));
        }
        return (int)_imageIndexes[iconName]!;
    }


    /// <summary>
    /// Returns null when no icon is stored under that index rather than throwing.
    /// </summary>
    public System.Drawing.Icon? GetLargeIcon(int index)
    {
        System.Drawing.Icon? result = null;
        if (_largeIcons.Contains(index.ToString()))
        {
            result = (System.Drawing.Icon?)_largeIcons[index.ToString()];
        }
        return result;
    }


    public System.Drawing.Icon? GetSmallIcon(int index)
    {
        System.Drawing.Icon? result = null;
        if (_smallIcons.Contains(index.ToString()))
        {
            result = (System.Drawing.Icon?)_smallIcons[index.ToString()];
        }
        return result;
    }

    #endregion //Methods --------------------------------------------------------------------------

    #region Private/protected methods -----------------------------------------------------------

    /// <summary>
    /// Builds both sizes from one handle and adds them to the two ImageLists under a shared index,
    /// which is the last position after the adds. Any exception, including the out-of-sync check,
    /// is swallowed and 0 is returned.
    /// </summary>
    private int AddIconToImageLists(IntPtr iconHandle)
    {
        System.Drawing.Icon? icon = null, smallIcon=null, largeIcon=null;
        IntPtr iconCopy = IntPtr.Zero;
        try
        {
            // The handle is copied with CopyIcon, so the caller keeps ownership of the handle it
            // passed in. The temporary Icon built from the copy and the copy are freed in the
            // finally block, while the 16x16 and 32x32 icons made from it are stored.
            icon = System.Drawing.Icon.FromHandle(iconCopy = CopyIcon(iconHandle));
            smallIcon = new System.Drawing.Icon(icon, 16, 16);
            largeIcon = new System.Drawing.Icon(icon, 32, 32);
            // Both methods that add images lock the small list before the large one, always in
            // that order.
            lock (_smallImages!)
            {
                lock (_largeImages!)
                {
                    // Equal counts guarantee that the next add gives both lists the same new
                    // index.
                    if (_smallImages.Images.Count != _largeImages.Images.Count)
                    {
                        ThrowOutofSyncError();
                    }
                    _smallImages.Images.Add(smallIcon);
                    _largeImages.Images.Add(largeIcon);
                    int index = _largeImages.Images.Count - 1;
                    // Icons are keyed by the decimal string of their index, for example "3".
                    // GetLargeIcon and GetSmallIcon look them up with the same key.
                    _smallIcons.Add(index.ToString(), smallIcon);
                    _largeIcons.Add(index.ToString(), largeIcon);
                    return index;
                }
            }
        }
        catch (Exception)
        {
            // sync the lists
            if (_smallImages!.Images.Count > _largeImages!.Images.Count)
            {
                // A failure between the two adds leaves the small list one longer, so its last
                // image is dropped to bring the counts back into line.
                _smallImages.Images.RemoveAt(_smallImages.Images.Count-1);
            }
            return 0;
        }
        finally
        {
            if (icon != null) { icon.Dispose(); }
            if (iconCopy != IntPtr.Zero) { DestroyIcon(iconCopy); }
        }
    }


    /// <summary>
    /// Unlike the single-handle version, each size comes from its own handle copy, and the Icons
    /// built from the copies are stored directly rather than disposed. Errors are logged and
    /// rethrown through ThrowAddIconError.
    /// </summary>
    private int AddIconsToImageLists(IntPtr smallIconHandle, IntPtr largeIconHandle)
    {
        System.Drawing.Icon? smallIcon=null, largeIcon=null;
        try
        {
            smallIcon = System.Drawing.Icon.FromHandle(CopyIcon(smallIconHandle));
            largeIcon = System.Drawing.Icon.FromHandle(CopyIcon(largeIconHandle));
            lock (_smallImages!)
            {
                lock (_largeImages!)
                {
                    if (_smallImages.Images.Count != _largeImages.Images.Count)
                    {
                        ThrowOutofSyncError();
                    }
                    _smallImages.Images.Add(smallIcon);
                    _largeImages.Images.Add(largeIcon);
                    int index = _largeImages.Images.Count - 1;
                    _smallIcons.Add(index.ToString(), smallIcon);
                    _largeIcons.Add(index.ToString(), largeIcon);
                    return index;
                }
            }
        }
        catch (Exception error)
        {
            // ThrowAddIconError always throws, so the caller receives the original exception.
            ThrowAddIconError(error);
            return -1;
        }
    }

    /// <summary>
    /// Logged before throwing so the mismatch is recorded even if a caller catches it.
    /// </summary>
    private void ThrowOutofSyncError()
    {
        string message = Strings.SmallAndLargeImageListsOutOfSync;
        EventLogger.WriteMessage("ShellImageManager", message, MessageType.Error);
        throw new ApplicationException(message);
    }

    /// <summary>
    /// Logs the error text and rethrows the same exception object.
    /// </summary>
    private void ThrowAddIconError(Exception error)
    {
        string message = String.Format(Strings.ErrorHasOccuredAddingIconsFormat, error.Message);
        EventLogger.WriteMessage("ShellImageManager", message, MessageType.Error);
        throw error;
    }


    /// <summary>
    /// Populate the image lists with the default icons
    /// </summary>
    private void InitializeWithDefaultIcons()
    {
        // Default Icon
        _imageIndexes.Add("Default", 0);
        // Each default name is paired with a fixed index from 0 to 8, and the icon stores use that
        // same index as their key.
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.New.ico", 0);

        // Timberline Icon
        _imageIndexes.Add("Timberline", 1);
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.TimberlineGeneric.ico", 1);

        // Folder Icon
        _imageIndexes.Add("Folder", 2);
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.OPENFOLD.ICO", 2);

        // Web
        _imageIndexes.Add("Explorer", 3);
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.Web.ico", 3);

        // Report
        _imageIndexes.Add("Report", 4);
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.Report.ico", 4);

        // Report Dim
        _imageIndexes.Add("ReportDim", 5);
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.ReportsDim.ico", 5);

        // Unavailable
        _imageIndexes.Add("Unavailable", 6);
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.ProhibitedDim.ico", 6);

        // Close Button
        _imageIndexes.Add("CloseButton", 7);
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.Close.ico", 7);

        // Closed folder
        _imageIndexes.Add("ClosedFolder", 8);
        AddDefaultIconToIconStore("Sage.UI.AppShell.Res.CLSDFOLD.ICO", 8);
    }


    /// <summary>
    /// The resource icon is disposed by the using block once its 16x16 and 32x32 copies exist; only
    /// the copies are kept. A resource name that is not found, or a key that is already present,
    /// makes this throw.
    /// </summary>
    private void AddDefaultIconToIconStore(string iconResource, int index)
    {
        System.Drawing.Icon icon = new System.Drawing.Icon(
            System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(iconResource));
        using (icon)
        {
            System.Drawing.Icon smallIcon = new System.Drawing.Icon(icon, 16, 16);
            System.Drawing.Icon largeIcon = new System.Drawing.Icon(icon, 32, 32);
            _smallIcons.Add(index.ToString(), smallIcon);
            _largeIcons.Add(index.ToString(), largeIcon);
        }
    }

    #endregion //Private/protected methods --------------------------------------------------------
}
