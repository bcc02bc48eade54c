/*
 * Saves edited details for one record. btnSave_Click opens the SQLite data layer with DBpath and
 * pass, which the caller must set first, passes lblID's ID and the trimmed text fields to
 * updateRecordDetails, then closes. Cancel closes without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RecordArchiver
{
    /// <summary>
    /// Interaction logic for frmUpdateDetails.xaml
    /// </summary>
    public partial class frmUpdateDetails : Window
    {
        public string DBpath;
        public string pass;
        public frmUpdateDetails()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            BeltaRio.DalSQLite dal = new BeltaRio.DalSQLite(DBpath, pass);
            dal.updateRecordDetails(lblID.Content.ToString(), txtConversationDetails.Text.Trim(), txtPhoneNumber.Text.Trim(), txtCallWith.Text.Trim(), txtReference.Text.Trim());
            Close();
        }

    }
}
