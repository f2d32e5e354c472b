using System.Windows.Forms;

namespace Sage.UI.WindowsAPI
{
    public static class Gdi32
    {
        /// <summary>
        /// True when the primary display shows 256 colours or fewer.
        /// </summary>
        public static bool LowColorDesktop()
        {
            return Screen.PrimaryScreen.BitsPerPixel <= 8;
        }
    }
}
