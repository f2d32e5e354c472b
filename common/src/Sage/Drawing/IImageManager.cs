using System;

namespace Sage.Drawing
{
    /// <summary>
    /// Named icons of a window's shared small and large image lists; one index addresses both.
    /// </summary>
    public interface IImageManager
    {
        bool Contains(string iconName);
        int IndexOfIcon(string iconName);
        int AddIconToImageList(string iconName, IntPtr iconHandle);
        int AddIconsToImageList(string iconName, IntPtr smallIconHandle, IntPtr largeIconHandle);
    }

    /// <summary>
    /// The icons behind an image manager's indexes.
    /// </summary>
    public interface IIconStore
    {
        System.Drawing.Icon GetLargeIcon(int index);
        System.Drawing.Icon GetSmallIcon(int index);
    }
}
