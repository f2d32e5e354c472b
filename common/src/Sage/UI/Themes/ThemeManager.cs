/*
 * Holds colour themes by name and hands them out as ITheme. Theme maps element keys to colours and
 * throws for unknown keys. ThemeManager registers one theme, Default, built from system colours,
 * and looks themes up by name without regard to case.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Sage.UI.Themes
{
    /// <summary>
    /// A named set of colours, one per themed element, such as "ContentBar.BackGradient1".
    /// </summary>
    public interface ITheme
    {
        string Name { get; }
        Color GetColor(string element);
    }

    public class Theme : ITheme
    {
        private readonly string _name;
        private readonly Hashtable _colors = new Hashtable();

        public Theme(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public void SetColor(string element, Color color)
        {
            // Setting an element again keeps the last colour. Element keys compare
            // case-sensitively, unlike theme names.
            _colors[element] = color;
        }

        /// <summary>
        /// Throws for an element the theme does not colour.
        /// </summary>
        public Color GetColor(string element)
        {
            // Contains is checked first because a missing key gives null, and the unboxing cast to
            // the Color struct cannot take null.
            if (!_colors.Contains(element))
            {
                throw new ArgumentException(String.Format("The theme {0} has no colour for {1}.", _name, element), "element");
            }
            return (Color)_colors[element];
        }
    }

    /// <summary>
    /// The themes a shell can apply, by name; "Default" follows the system colours.
    /// </summary>
    public class ThemeManager
    {
        public const string DefaultThemeName = "Default";
        /// <summary>
        /// The case-insensitive comparer makes "default" and "DEFAULT" find the same entry.
        /// </summary>
        private readonly Hashtable _themes = new Hashtable(StringComparer.OrdinalIgnoreCase);

        public ThemeManager()
        {
            Theme theme = new Theme(DefaultThemeName);
            // Every key the four element readers define is set here, eleven in all, so Default
            // answers each of their properties.
            theme.SetColor(MenuTheme.BackColorElement, SystemColors.Control);
            theme.SetColor(MenuTheme.DropDownBackColorElement, SystemColors.Window);
            theme.SetColor(MenuTheme.LeftStripColorElement, SystemColors.ControlLight);
            theme.SetColor(MenuTheme.SelectionColorElement, SystemColors.Highlight);
            theme.SetColor(MenuTheme.TextColorElement, SystemColors.MenuText);
            theme.SetColor(MenuTheme.DisabledTextColorElement, SystemColors.GrayText);
            theme.SetColor(ToolBarTheme.BackColorElement, SystemColors.Control);
            theme.SetColor(ContentBarTheme.BackGradient1Element, SystemColors.ActiveCaption);
            theme.SetColor(ContentBarTheme.BackGradient2Element, SystemColors.GradientActiveCaption);
            theme.SetColor(ContentBarTheme.TextColorElement, SystemColors.ActiveCaptionText);
            theme.SetColor(ContentAreaTheme.BackColorElement, SystemColors.AppWorkspace);
            _themes[theme.Name] = theme;
        }

        /// <summary>
        /// Names are matched without regard to case; an unknown name throws.
        /// </summary>
        public ITheme GetTheme(string name)
        {
            // A null name skips the lookup, since Hashtable throws on a null key, and gets the
            // same ArgumentException as an unknown name.
            ITheme theme = name == null ? null : (ITheme)_themes[name];
            if (theme == null)
            {
                throw new ArgumentException(String.Format("No theme is named {0}.", name), "name");
            }
            return theme;
        }
    }
}
