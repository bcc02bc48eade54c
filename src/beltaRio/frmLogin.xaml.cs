/*
 * Login dialog with two modes. With isToolsApplet set, it checks for the name "admin" against a
 * hash constant, sets a global admin flag and raises the static IsAdminEvent, or, when the button
 * is not captioned "Admin Login", clears the flag and raises notAdminEvent. Otherwise it checks
 * the typed name and password against T_admin and reports success to the caller through
 * IsCancelClosing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace beltaRio
{
    /// <summary>
    /// Interaction logic for frmLogin.xaml
    /// </summary>
    public partial class frmLogin : Window
    {
        public frmLogin()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Static, so handlers subscribe once for all instances and receive the raising window as
        /// sender.
        /// </summary>
        public static event EventHandler IsAdminEvent;
        protected virtual void IsAdminEventTrue(EventArgs e)
        {
            try
            {
                if (IsAdminEvent != null)
                    IsAdminEvent(this, e);
            }
            catch (InvalidOperationException exx)
            {
                Tools.Core.WpfWindow.ShowCrashReport(string.Format("{0}", exx), "Errorr jz9");
            }

        }

        public static event EventHandler notAdminEvent;
        protected virtual void notAdminEventTrue(EventArgs e)
        {
            try
            {
                if (notAdminEvent != null)
                    notAdminEvent(this, e);
            }
            catch (InvalidOperationException exx)
            {
                Tools.Core.WpfWindow.ShowCrashReport(string.Format("{0}", exx), "Errorr jr9");
            }

        }


        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            if (isToolsApplet)
            {
                // The button caption selects the branch, so changing its text in the markup
                // changes which path runs.
                if (btnGo.Content.ToString() == "Admin Login")
                {
                    if (txtName.Text == "admin" && controls.alvirex.constants.VerifyPassword(txtPass.Password, controls.alvirex.constants.hashAdmin))
                    {
                        controls.alvirex.constants.isToolsGlobalAdmin = true;
                        IsAdminEventTrue(e);
                        Close();
                        return;
                    }
                    else
                    {
                        Tools.Core.WpfWindow.ShowCrashReport("Wrong Password", "Error f089");
                        txtPass.Password = txtName.Text = "";
                        txtName.Focus();
                        return;
                    }
                }
                else
                {
                    // Here the window closes before notAdminEvent is raised, whereas the admin
                    // path raises its event first and then closes.
                    controls.alvirex.constants.isToolsGlobalAdmin = false;
                    Close();
                    notAdminEventTrue(e);
                    return;
                }
            }

            BeltaRio.DalSQLite DAL = new BeltaRio.DalSQLite(dbPath, pass);

            // A match is the only path that sets IsCancelClosing false; MainWindow closes itself
            // while it is still true.
            if (controls.alvirex.constants.VerifyPassword(txtPass.Password,
                DAL.SelectFieldFromT_admin(txtName.Text, "password")))
            {
                IsCancelClosing = false;
                this.Close();
            }
            else
            {
                MessageBox.Show("Wrong Password Or Username");
                txtName.Text = txtPass.Password = "";
                txtName.Focus();

            }

        }
        /// <summary>
        /// Starts true, so closing the window in any way other than a correct login counts as a
        /// cancel.
        /// </summary>
        public bool IsCancelClosing = true;
        public string pass;
        public string dbPath;
        public bool isToolsApplet;

        private void txtPass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Called with null arguments; in applet mode the events then pass null EventArgs
                // to their handlers.
                btnGo_Click(null, null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsCancelClosing = true;
            Close();
        }
    }
}
