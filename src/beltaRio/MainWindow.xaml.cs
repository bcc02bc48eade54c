/*
 * Main contact-list window: on load it checks the license, locates the SQLite database beside the
 * executable, runs login when that file exists, and fills the grid with a search on empty text.
 * Selecting a grid row copies its columns into private fields, and the edit and delete actions
 * work from those cached values rather than reading the grid again. New, edit and delete each act
 * through a data-access object built from DBpath and the fixed database password, then refresh the
 * grid with the current search text. The login step also stores the user name and password that
 * the credentials dialog later needs.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;




namespace beltaRio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Database password passed to every DalSQLite instance and to each child window that opens
        /// the database.
        /// </summary>
        const string pass = "DB_PASSWORD_PLACEHOLDER";
        string userName;
        string userPass;
        string WorkPhone;
        string FirstName;
        string LastName;
        string MobilePhone;
        string mail;
        string HomePhone;
        string address;
        string city;
        string more;
        string fax;
        string details2;
        string debt;
        string details;
        string groupName;
        /// <summary>
        /// personId of the selected row, set by dgContacts_SelectionChanged and used by delete and
        /// edit; null until a row has been selected.
        /// </summary>
        string id;
        string DBpath;
        /// <summary>
        /// Days left in the trial as returned by IsTrial; a negative value means the trial has
        /// ended.
        /// </summary>
        int trialDays;
        string configPath = AppDomain.CurrentDomain.BaseDirectory + "config.txt";
        public MainWindow()
        {
            InitializeComponent();
           
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// Order matters: the license check runs first because an ended trial kills the process
        /// before any database access, and the grid is loaded last.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Title += CheckLicense();

                gridMain.Visibility = System.Windows.Visibility.Visible;


              

                 DBpath = System.AppDomain.CurrentDomain.BaseDirectory + "\\beltaRio.db";

                // Login only runs when the database file is present; without the file, search is
                // still called.
                if (File.Exists(DBpath))
                {
                    LoginForm();
                }
                search("");

            

            }
            catch (Exception ex)
            {
                Tools.Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error jd6");
            }

        }

        /// <summary>
        /// Opens the credentials dialog in change-password mode, passing the user name captured at
        /// login so the old password is checked against that account.
        /// </summary>
        private void btnConfigure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                frmChangeCredentials fm = new frmChangeCredentials(false);
                fm.pass = pass;
                fm.dbPath = DBpath;
                fm.userName = userName;
                fm.userPass = userPass;
                fm.ShowDialog();

             


            }
            catch (Exception ex)
            {
                Tools.Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error pd6");
            }
        }



        /// <summary>
        /// Returns the suffix appended to the window title. Example: a valid license gives " -
        /// Registered Version"; a trial with 3 days left gives " - Trial Version. 3 day(s) left",
        /// and 0 still counts as trial; any negative value shows the trial dialog with the serial
        /// key and then kills the process, so the empty return never reaches the title.
        /// </summary>
        private string CheckLicense()
        {
            TestPage.TheFoolProofRegistrationKey RK =
             new TestPage.TheFoolProofRegistrationKey();
            if (RK.IsLicenceOK())
            {

                return " - Registered Version";

            }
            else
            {
                //   else trial mode which you can authorize for x days
                trialDays = RK.IsTrial(false, true);
                if (trialDays >= 0)
                {
                    return " - Trial Version. " + trialDays.ToString() + " day(s) left";
                }
                else
                {
                    Tools.Network.RegisterWS.frmTrial fm = new Tools.Network.RegisterWS.frmTrial();
                    fm.lblSerial.Content = RK.SerialKey;
                    fm.ShowDialog();

                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                    return "";
                }

            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            dgContacts_MouseDoubleClick(null, null);
        }

        private void btnGroups_Click(object sender, RoutedEventArgs e)
        {
            frmAddGroup fm = new frmAddGroup();
            fm.pass = pass;
            fm.dbPath = DBpath;
            fm.ShowDialog();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgContacts.SelectedItems.Count == 0)
                {
                    MessageBox.Show("Please select a contact first");
                    return;
                }
                // Uses the names cached from the last selection, so the prompt names the same
                // contact whose cached id is deleted.
                if (MessageBox.Show("Do you want to delete this contact: " + FirstName + " " + LastName + " ?",
                    "Question", MessageBoxButton.YesNo) == MessageBoxResult.No) return;
                // Single quotes in the id are doubled so the value stays inside the SQL string
                // literal; a null id becomes an empty string.
                string q = "delete from Contacts where personId ='" + (id ?? "").Replace("'", "''") + "'";

                BeltaRio.DalSQLite DAL = new BeltaRio.DalSQLite(DBpath, pass);


                DAL.fnExecuteNonQuerySqLite(q);
                // Refreshes the grid using whatever text is currently in the search box.
                btnSearch_Click(null, null);
            }
            catch (Exception ex)
            {
                Tools.Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error vgf");
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                frmBeltaRio fm = new frmBeltaRio();
                fm.pass = pass;
                fm.dbPath = DBpath;
                // IsUpdate false makes the edit window create a new personId on its first save.
                fm.IsUpdate = false;
                fm.ShowDialog();
                btnSearch_Click(null, null);

            }
            catch (Exception ex)
            {
                Tools.Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error 26x");
            }
        }

        /// <summary>
        /// Also called by btnEdit_Click with null arguments. Every value shown comes from the
        /// fields cached on selection, so the form reflects the row as it was when selected.
        /// </summary>
        private void dgContacts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (dgContacts.SelectedItems.Count == 0)
                {
                    Tools.Core.WpfWindow.ShowCrashReport("Please Select a Contact First", "Info");
                    return;
                }

                frmBeltaRio fm = new frmBeltaRio();
                fm.lblID.Content = id;
                fm.txtFirstName.Text = FirstName;
                fm.txtLastName.Text = LastName;
                fm.txtHomePhone.Text = HomePhone;
                fm.txtWorkNumber.Text = WorkPhone;
                fm.txtMobilePhone.Text = MobilePhone;
                fm.txtFaxNumber.Text = fax;
                fm.txtEmail.Text = mail;
                fm.txtBoxDetails2.myText = details2;
                fm.txtBoxMore.myText = more;
                // Reset after filling so the close-without-saving prompt only reacts to edits the
                // user makes afterwards.
                fm.txtBoxDetails2.IsChanged = fm.txtBoxMore.IsChanged = false;
                fm.txtBoxDebt.Text = debt;
                fm.txtBoxAddress.Text = address;
                // The city column is shown in the box named txtBoxCountry.
                fm.txtBoxCountry.Text = city;
                fm.txtDetails.Text = details;
                // Passed so the edit window can preselect this group once it loads its group list.
                fm.groupName = groupName;
           
                fm.dbPath = DBpath;
                fm.pass = pass;
                fm.IsUpdate = true;
                fm.ShowDialog();
                btnSearch_Click(null, null);
            }
            catch (Exception ex)
            {
                Tools.Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error 24x");
            }
        }



        /// <summary>
        /// Copies the first selected row's columns by position: 0 to 13 go to the name, phone,
        /// mail, address and detail fields and column 17 is the personId, while 14 to 16 are not
        /// read. These positions must match the column order of the table returned by
        /// refreshListContacts, or every field shifts.
        /// </summary>
        private void dgContacts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgContacts.SelectedItems.Count == 0) return;
            else
            {
                DataRowView rv = (DataRowView)dgContacts.SelectedItems[0];

                id = Convert.ToString(rv.Row.ItemArray[17]);
                FirstName = Convert.ToString(rv.Row.ItemArray[0]);
                LastName = Convert.ToString(rv.Row.ItemArray[1]);
                WorkPhone = Convert.ToString(rv.Row.ItemArray[2]);
                MobilePhone = Convert.ToString(rv.Row.ItemArray[3]);
                mail = Convert.ToString(rv.Row.ItemArray[4]);
                HomePhone = Convert.ToString(rv.Row.ItemArray[5]);
                address = Convert.ToString(rv.Row.ItemArray[6]);
                city = Convert.ToString(rv.Row.ItemArray[7]);
                more = Convert.ToString(rv.Row.ItemArray[8]);
                fax = Convert.ToString(rv.Row.ItemArray[9]);
                details2 = Convert.ToString(rv.Row.ItemArray[10]);
                debt = Convert.ToString(rv.Row.ItemArray[11]);
                details = Convert.ToString(rv.Row.ItemArray[12]);
                groupName = Convert.ToString(rv.Row.ItemArray[13]);
            }
        }

        /// <summary>
        /// An empty T_admin table means no account exists yet, so the credentials dialog opens in
        /// create mode; otherwise the login dialog runs and, if it ends without a correct password,
        /// the main window closes.
        /// </summary>
        private void LoginForm()
        {
            BeltaRio.DalSQLite DAL = new BeltaRio.DalSQLite(DBpath, pass);

            string q = "select count(*) from T_admin";

            if (Convert.ToInt16(DAL.fnExecuteScalarSqLite(q)) == 0)
            {
                frmChangeCredentials fm = new frmChangeCredentials(true);
                fm.pass = pass;
                fm.dbPath = DBpath;
                fm.ShowDialog();
                
            }
            else
            {
                frmLogin fm = new frmLogin();
                fm.pass = pass;
                fm.dbPath = DBpath;
                fm.Topmost = true;
                fm.ShowDialog();
                // Read back even when login failed; these values are what btnConfigure_Click hands
                // to the credentials dialog.
                userName = fm.txtName.Text;
                userPass = fm.txtPass.Password;
                if (fm.IsCancelClosing)
                {
                    this.Close();
                }
            }

        }


        /// <summary>
        /// Rebuilds the grid's source from a fresh query for the given text; Dispatcher.Invoke runs
        /// the work on the window's UI thread, where grid properties may be set.
        /// </summary>
        void search(string s)
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    BeltaRio.DalSQLite DAL = new BeltaRio.DalSQLite(DBpath, pass);

                    dgContacts.ItemsSource = DAL.refreshListContacts(s).DefaultView;
                    dgContacts.RowHeight = 22;
                    dgContacts.MaxColumnWidth = 100;

                }));
            }
            catch (Exception ex)
            {
                Tools.Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error 27x");
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            search(tbSearch.Text);


        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void tbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same search as the search button; other keys do nothing here.
            if (e.Key == Key.Return)
            {
                search(tbSearch.Text);
            }
        }
    }
}
