/*
 * Starts the program by showing RecordArchiver's main window once startup has run.
 */
using System.Windows;

namespace RecordArchiverApp
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new RecordArchiver.MainWindow().Show();
        }
    }
}
