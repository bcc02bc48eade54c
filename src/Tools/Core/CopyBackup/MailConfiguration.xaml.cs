using System.Windows;
using Tools.Network;

namespace Tools.Core.CopyBackup
{
    /// <summary>Takes the mail recipient and account and sends a test message through them.</summary>
    public partial class MailConfiguration : Window
    {
        public MailConfiguration()
        {
            InitializeComponent();
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            new SendEMail().SendMail(null, "Backup mail test", "This is a test message from the backup manager.",
                tbTo.Text.Trim(), tbUser.Text.Trim(), tbPass.Password);
        }
    }
}
