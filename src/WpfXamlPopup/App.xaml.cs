using System.Windows;

namespace WpfXamlPopup
{
    public partial class App : Application
    {
    }
}
