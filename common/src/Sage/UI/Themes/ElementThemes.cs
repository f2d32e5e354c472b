/*
 * Gives typed access to the colours of four shell areas. Each class wraps an ITheme and turns
 * every property read into a GetColor call with a fixed element key. Nothing is cached, so each
 * read returns the theme's current colour. A key the theme lacks fails as GetColor does, which for
 * Theme is an ArgumentException. The keys are public constants, so ThemeManager fills a theme
 * under the same strings the readers ask for.
 */
using System.Drawing;

namespace Sage.UI.Themes
{
    /// <summary>
    /// The colours of the menus.
    /// </summary>
    public class MenuTheme
    {
        /// <summary>
        /// Keys have the form Area.Property, and a theme must hold a colour under exactly these
        /// strings for the properties to resolve.
        /// </summary>
        public const string BackColorElement = "Menu.BackColor";
        public const string DropDownBackColorElement = "Menu.DropDownBackColor";
        public const string LeftStripColorElement = "Menu.LeftStripColor";
        public const string SelectionColorElement = "Menu.SelectionColor";
        public const string TextColorElement = "Menu.TextColor";
        public const string DisabledTextColorElement = "Menu.DisabledTextColor";
        private readonly ITheme _theme;

        /// <summary>
        /// The theme is stored as given; with a null theme, the first property read throws.
        /// </summary>
        public MenuTheme(ITheme theme)
        {
            _theme = theme;
        }

        public Color BackColor { get { return _theme.GetColor(BackColorElement); } }
        public Color DropDownBackColor { get { return _theme.GetColor(DropDownBackColorElement); } }
        public Color LeftStripColor { get { return _theme.GetColor(LeftStripColorElement); } }
        public Color SelectionColor { get { return _theme.GetColor(SelectionColorElement); } }
        public Color TextColor { get { return _theme.GetColor(TextColorElement); } }
        public Color DisabledTextColor { get { return _theme.GetColor(DisabledTextColorElement); } }
    }

    /// <summary>
    /// The colours of the tool bar.
    /// </summary>
    public class ToolBarTheme
    {
        public const string BackColorElement = "ToolBar.BackColor";
        private readonly ITheme _theme;

        public ToolBarTheme(ITheme theme)
        {
            _theme = theme;
        }

        public Color BackColor { get { return _theme.GetColor(BackColorElement); } }
    }

    /// <summary>
    /// The colours of the bar above the content area that names the current window.
    /// </summary>
    public class ContentBarTheme
    {
        /// <summary>
        /// There are two gradient keys, so a theme must colour both ends; the Default theme maps
        /// them to the active caption colours.
        /// </summary>
        public const string BackGradient1Element = "ContentBar.BackGradient1";
        public const string BackGradient2Element = "ContentBar.BackGradient2";
        public const string TextColorElement = "ContentBar.TextColor";
        private readonly ITheme _theme;

        public ContentBarTheme(ITheme theme)
        {
            _theme = theme;
        }

        public Color BackGradient1 { get { return _theme.GetColor(BackGradient1Element); } }
        public Color BackGradient2 { get { return _theme.GetColor(BackGradient2Element); } }
        public Color TextColor { get { return _theme.GetColor(TextColorElement); } }
    }

    /// <summary>
    /// The colour of the area that holds the content windows.
    /// </summary>
    public class ContentAreaTheme
    {
        public const string BackColorElement = "ContentArea.BackColor";
        private readonly ITheme _theme;

        public ContentAreaTheme(ITheme theme)
        {
            _theme = theme;
        }

        public Color BackColor { get { return _theme.GetColor(BackColorElement); } }
    }
}
