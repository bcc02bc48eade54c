using System.Windows;
using FileSearcher;
using Tools.Network;

namespace Tools.Core.CopyBackup
{
    /// <summary>
    /// Takes the mail recipient, account and SMTP host and sends a test message through them; the
    /// host is kept in UserConfig.
    /// </summary>
    public partial class MailConfiguration : Window
    {
        public MailConfiguration()
        {
            InitializeComponent();
            UserConfig.Load();
            tbHost.Text = UserConfig.Data.smtpHost;
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            UserConfig.Data.smtpHost = tbHost.Text.Trim();
            UserConfig.Save();
            new SendEMail().SendMail(null, "Backup mail test", "This is a test message from the backup manager.",
                tbTo.Text.Trim(), tbUser.Text.Trim(), tbPass.Password);
        }
    }
}
