/*
 * Collects a password, counting typed characters against maxCharCount, and hands it back through
 * the public password field once the window closes. With isDecrypt set, every change in the first
 * box enables Submit and stores the text. Otherwise the text is stored only when the confirm box
 * reaches full length and matches. Cancel clears password before closing, while Submit and Return
 * close without clearing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Tools.Core.CopyBackup
{
    /// <summary>
    /// Interaction logic for frmPass.xaml
    /// </summary>
    public partial class frmPass : Window
    {
        /// <summary>
        /// Read on every change of the first box, so the caller sets it before showing the window.
        /// </summary>
        public bool isDecrypt;
        public int maxCharCount = 8;
        public String password = "";
        public frmPass()
        {
            InitializeComponent();
        }

        private void tbEncryptPass_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (isDecrypt)
            {
                btnSubmit.IsEnabled = true;
                password = tbEncryptPass.Password;
            }
            lblPassword1.Content = "Pasword:  " + tbEncryptPass.Password.Length.ToString() + "/" + maxCharCount;

            // Ok appears only at exactly maxCharCount: with 8, typing eight characters shows Ok,
            // while nine shows 9/8.
            if (tbEncryptPass.Password.Length == maxCharCount)
            {
                lblPassword1.Content = "Ok";
            }
        }

        private void tbEncryptPassConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            lblPassword2.Content = "Confirm Pasword:  " + tbEncryptPassConfirm.Password.Length.ToString() + "/" + maxCharCount;
            if (tbEncryptPassConfirm.Password.Length == maxCharCount)
            {
                // The two boxes are compared only at full length; a match stores the text and
                // enables Submit.
                if (tbEncryptPass.Password == tbEncryptPassConfirm.Password)
                {
                    lblPassword2.Content = "Ok";
                    lblPassword2.Background = new SolidColorBrush(Colors.LightGreen);
                    password = tbEncryptPass.Password;
                    btnSubmit.IsEnabled = true;
                }
                else
                {
                    lblPassword2.Content = "Passwords Does Not Match";
                    lblPassword2.Background = new SolidColorBrush(Colors.White);
                    btnSubmit.IsEnabled = false;
                }
            }
            else
            {
                // Shortening the confirm text disables Submit but leaves password holding any
                // value stored by an earlier match.
                lblPassword2.Background = new SolidColorBrush(Colors.White);
                btnSubmit.IsEnabled = false;
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            password = "";
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Activate();
            this.Focus();
            tbEncryptPass.Focus();
        }

        private void tbEncryptPassConfirm_KeyDown(object sender, KeyEventArgs e)
        {
            // Return closes whatever Submit's state is, so password keeps the last value
            // stored.
            if (e.Key == Key.Return)
            {
                this.Close();
            }
        }

        private void tbEncryptPass_KeyDown(object sender, KeyEventArgs e)
        {
            // Return in the first box closes the window only while the confirm box is not visible.
            if (e.Key == Key.Return && tbEncryptPassConfirm.IsVisible == false)
            {
                this.Close();
            }
        }
    }
}
