/*
 * Contact edit window used both for creating and for updating a contact, chosen by IsUpdate. The
 * caller fills the text boxes and groupName before showing it; on load the title is set from the
 * names and the group list is filled, preselecting groupName. Save checks that a group and both
 * names are present, then writes through one insert-or-update call keyed by the id in lblID. The
 * window refuses to close unless a button handler has set IsWindowClose first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;





namespace beltaRio
{
    /// <summary>
    /// Interaction logic for frmBeltaRio.xaml
    /// </summary>
    public partial class frmBeltaRio : Window
    {
        public frmBeltaRio()
        {
            InitializeComponent();
        }
        public string pass;
        public string dbPath;
        public string groupName;
        /// <summary>
        /// Defaults to true; MainWindow sets it false for a new contact, and insertUpdate sets it
        /// back to true after a save.
        /// </summary>
        public Boolean IsUpdate = true;

        private void btnManageGroups_Click(object sender, RoutedEventArgs e)
        {
            frmAddGroup fm = new frmAddGroup();
            fm.pass = pass;
            fm.dbPath = dbPath;
            fm.ShowDialog();
            // Reloads the combo so groups added or removed in the dialog appear, then reselects
            // groupName if it is still listed.
            fillGroups();
        }

        /// <summary>
        /// Window_Closing cancels every close attempt while this is false, including the title-bar
        /// close button.
        /// </summary>
        Boolean IsWindowClose;

        private void btnCloseNoSave_Click(object sender, RoutedEventArgs e)
        {
            IsWindowClose = true;
            // Only the two rich-text boxes are checked for changes; edits to the other fields
            // close without a prompt.
            if(txtBoxDetails2.IsChanged || txtBoxMore.IsChanged)
            {
                Tools.Core.WpfMessage.TopMostMessageBox("Data changed, Do you like to save it?", true, false);
                // Saving closes the window itself, and only once the required fields are filled.
                if (Tools.Core.WpfMessage.isOkClicked)
                    btnSaveClose_Click(null, null);
                else
                    Close();
            }
            else
                Close();

        }

        private void btnSaveClose_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in the order group, first name, last name; the first missing one is
            // reported and nothing is saved.
            if(comboGroup.SelectedItem==null)
            {
                MessageBox.Show("Please choose a group");
                return;
            }
            if(string.IsNullOrWhiteSpace(txtFirstName.Text))
            {
                MessageBox.Show("Please choose first name");
                return;
            }
            if(string.IsNullOrWhiteSpace(txtLastName.Text))
            {
                MessageBox.Show("Please choose last name");
                return;
            }


            insertUpdate(IsUpdate);
            IsWindowClose = true;
            this.Close();
        }

        private void insertUpdate(Boolean isUpdate)
        {
            try
            {
                BeltaRio.DalSQLite DAL = new BeltaRio.DalSQLite(dbPath, pass);

                // A new contact keeps its personId, so that a later Save updates the same row.
                if (!isUpdate)
                    lblID.Content = Guid.NewGuid().ToString("N");
                // Every value is trimmed, and the call takes the last name before the first name.
                // The fixed string "owner" and a timestamp in the yyyy-MM-dd HH:mm:ss pattern are
                // passed along; a new contact's id is a 32-character hex string from Guid format
                // N.
                DAL.insertUpdateContact(isUpdate, this.txtLastName.Text.Trim(), this.txtFirstName.Text.Trim(),
                                this.txtWorkNumber.Text.Trim(), txtMobilePhone.Text.Trim(),
                                txtHomePhone.Text.Trim(), txtEmail.Text.Trim(), txtBoxAddress.Text.Trim(),
                                 txtBoxCountry.Text.Trim(), txtBoxMore.myText.Trim(), txtFaxNumber.Text.Trim(),
                                 txtBoxDetails2.myText.Trim(), txtBoxDebt.Text.Trim(), txtDetails.Text.Trim(), comboGroup.Text.Trim(),
                                 "owner", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), (lblID.Content ?? "").ToString());
                IsUpdate = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error 7gf:");
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Delete1Row returns early when the user answers No, but the window still closes
            // afterwards.
            Delete1Row();
            IsWindowClose = true;
            Close();
        }

        private void btnSaveOnly_Click(object sender, RoutedEventArgs e)
        {
            // The same required fields as btnSaveClose_Click.
            if (comboGroup.SelectedItem == null || string.IsNullOrWhiteSpace(txtFirstName.Text) || string.IsNullOrWhiteSpace(txtLastName.Text))
            {
                MessageBox.Show("Please choose a group, first name and last name");
                return;
            }
            insertUpdate(IsUpdate);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !IsWindowClose;
        }


    
        /// <summary>
        /// Deletes by the id shown in lblID, with single quotes doubled inside the SQL literal;
        /// errors are shown in a message box and not rethrown.
        /// </summary>
        private void Delete1Row()
        {
            try
            {
                if (MessageBox.Show("Do you want to delete this contact: " + txtFirstName.Text + " " + 
                    txtLastName.Text + "?",
                    "Question", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    return;
                string q = "delete from Contacts where personId ='" + 
                    lblID.Content.ToString().Trim().Replace("'", "''") + "'";

                BeltaRio.DalSQLite DAL = new BeltaRio.DalSQLite(dbPath, pass);


                DAL.fnExecuteNonQuerySqLite(q);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error vgf:");
            }
        }



        /// <summary>
        /// Items are matched by comparing each item's ToString to groupName; an empty groupName, as
        /// for a new contact, leaves nothing selected, so the user must pick a group before saving.
        /// </summary>
        private void fillGroups()
        {
            BeltaRio.DalSQLite DAL = new BeltaRio.DalSQLite(dbPath, pass);
            DAL.fillComboBoxWithGroups(comboGroup);

            foreach (var item in comboGroup.Items)
            {
                if (!string.IsNullOrEmpty(groupName) && item.ToString() == groupName)
                {
                    comboGroup.SelectedItem = item;
                    break;
                }
            }



        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // For a new contact the boxes are empty, so the title is just the two spaces.
                this.Title = txtFirstName.Text + "  " + txtLastName.Text;
                fillGroups();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error vg6");
            }
        }
    }
}
