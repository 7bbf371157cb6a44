/*
 * Code-behind for a user control; its constructor only loads the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfXamlPopup
{
    public partial class HorizontalSeparator : UserControl
    {
        public HorizontalSeparator()
        {
            InitializeComponent();
        }
    }
}
