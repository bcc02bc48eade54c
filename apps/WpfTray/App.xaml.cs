using System.Windows;

namespace WpfTray
{
    public partial class App : Application
    {
    }
}
