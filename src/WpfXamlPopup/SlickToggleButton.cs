/*
 * A ToggleButton subclass with three string properties kept in plain fields rather than dependency
 * properties, so XAML can set them but they cannot be binding targets; nothing here reads them.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace WpfXamlPopup
{
    public class SlickToggleButton : ToggleButton
    {
        string cornerRadius;
        public string CornerRadius
        {
            get { return cornerRadius; }
            set { cornerRadius = value; }
        }

        string highlightBackground;
        public string HighlightBackground
        {
            get { return highlightBackground; }
            set { highlightBackground = value; }
        }

        string pressedBackground;
        public string PressedBackground
        {
            get { return pressedBackground; }
            set { pressedBackground = value; }

        }
    }
}
