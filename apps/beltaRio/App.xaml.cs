/*
 * Starts the program by showing beltaRio's main window once startup has run.
 */
using System.Windows;

namespace beltaRioApp
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new beltaRio.MainWindow().Show();
        }
    }
}
