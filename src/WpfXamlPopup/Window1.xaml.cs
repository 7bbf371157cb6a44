/*
 * Code-behind for the slider window that MainNotifyWindow opens with F12 and reads test values
 * from; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using SLAB_HID_TO_SMBUS;

namespace WpfXamlPopup
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
