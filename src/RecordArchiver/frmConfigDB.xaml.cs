using System;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Win32;

namespace RecordArchiver
{
    /// <summary>
    /// Picks or names the records database and writes its full path as line 0 of config.txt
    /// beside the program; a new file is created with the records key.
    /// </summary>
    public partial class frmConfigDB : Window
    {
        readonly string configPath = AppDomain.CurrentDomain.BaseDirectory + "config.txt";

        public frmConfigDB()
        {
            InitializeComponent();
            txtDBPath.Text = AppDomain.CurrentDomain.BaseDirectory + "records.db";
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog
            {
                FileName = txtDBPath.Text,
                Filter = "Database (*.db)|*.db|All files (*.*)|*.*",
                OverwritePrompt = false
            };
            if (dialog.ShowDialog(this) == true)
                txtDBPath.Text = dialog.FileName;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = Path.GetFullPath(txtDBPath.Text.Trim());
                if (!File.Exists(path))
                    new BeltaRio.DalSQLite(path, MainWindow.pass);
                File.WriteAllText(configPath, path, Encoding.UTF8);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error cf1");
            }
        }
    }
}
