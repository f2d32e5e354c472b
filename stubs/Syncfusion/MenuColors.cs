// Stand-in for the Syncfusion Windows Forms library (not served by NuGet): the process-wide menu
// and command bar colours that the shell's theme sets and its menus read. Only the members the
// shell uses.
using System.Drawing;

namespace Syncfusion.Windows.Forms
{
    public static class MenuColors
    {
        public static Color MainMenuBackColor = SystemColors.Control;
        public static Color MenuBGColor = SystemColors.Window;
        public static Color MenuLeftStripColor = SystemColors.ControlLight;
        public static Color SelColor = SystemColors.Highlight;
        public static Color MenuTextColor = SystemColors.MenuText;
        public static Color DisabledMenuTextColorBase = SystemColors.GrayText;
        public static Color CommandBarBackColor = SystemColors.Control;
    }
}
