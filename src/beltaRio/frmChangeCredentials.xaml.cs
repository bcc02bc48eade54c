/*
 * Dialog that either creates the first login account or changes the current user's password,
 * selected by the constructor flag. In change mode it reveals the old-password box and checks it
 * against the stored password field for userName before writing the new one. After a successful
 * write it ends the whole process, and the Close button ends it too, in both modes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;





namespace beltaRio
{
    /// <summary>
    /// Interaction logic for frmChangeCredentials.xaml
    /// </summary>
    public partial class frmChangeCredentials : Window
    {
        /// <summary>
        /// isInsert false switches the label and shows the old-password box; the caller sets
        /// dbPath, pass and, in change mode, userName before showing the dialog.
        /// </summary>
        public frmChangeCredentials(bool isInsert)
        {
            InitializeComponent();
            _isInsert = isInsert;
            if (!_isInsert)
            {
                lblUserNameOrOldPass.Content = "Old Password:";
                txtOldPassword.Visibility = Visibility.Visible;
            }

        }
        bool _isInsert;
        public string pass;
        public string dbPath;
        public string userName;
        public string userPass;
        private void txtPass_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void PasswordChangedHandler(object sender,  RoutedEventArgs e)
        {
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Both new-password boxes must match before anything is written. Insert mode stores the
        /// typed name with the fixed strings "user private name" and "email"; a false result from
        /// the DAL, or a wrong old password, leaves the dialog open.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (txtPass.Password != txtConfirmPass.Password)
            {
                MessageBox.Show("Password Does not match");
                return;
            }

            BeltaRio.DalSQLite DAL = new BeltaRio.DalSQLite(dbPath, pass);
            Boolean isDbRunFine = false;

            if (_isInsert)
            {
                isDbRunFine = DAL.insertLoginCredentials(txtUserName.Text, txtPass.Password, "user private name", "email");
            }
            else
            {
                if (controls.alvirex.constants.VerifyPassword(txtOldPassword.Password, DAL.SelectFieldFromT_admin(userName,"password")))
                {
                    isDbRunFine = DAL.updateLoginCredentials(userName, txtConfirmPass.Password);
                }
                else
                {
                    MessageBox.Show("The current password that you provided does not match the old one");
                    txtOldPassword.Password = "";
                }
            }

            if (isDbRunFine)
            {
                MessageBox.Show("Password saved, please restart the program (for you to remember and check..)");
                Process.GetCurrentProcess().Kill();
            }
        }
    }
}
