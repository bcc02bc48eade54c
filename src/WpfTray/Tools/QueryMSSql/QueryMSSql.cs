/*
 * Provides a window for running SQL Server queries typed into an editor and showing the first
 * result table in a grid. Connection fields are filled from the user configuration only after an
 * admin event, or at once if the tools admin flag is already set, and are cleared again by the
 * non-admin event. Execute, F5 and the menu all lead to btnExecuteQuery_Click, which rebuilds
 * connectionString from the fields and calls RunQuery. RunQuery reports failure through the shared
 * err field rather than by throwing. Errors light the status bar, and a two-second timer restores
 * its colours.
 */
using Microsoft.CSharp;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Data;
using System.Windows;
using UserDBQuery;
using System.Data.SqlClient;

namespace WpfTray.Tools.QueryMSSql
{
    /// <summary>
    /// Interaction logic for QueryMSSql.xaml
    /// </summary>
    public partial class QueryMSSql : Window
    {
        private static string sqlServer = "SERVER=SQLOLEDB;Data source=203.0.113.10";
        private static string UserName = "selsaVex_user1";
        /// <summary>
        /// Overwritten from the form fields by runEvent and by btnExecuteQuery_Click before
        /// RunQuery reads it.
        /// </summary>
        public static string connectionString = "1234";
        private static string db = "selsaVex_main_ms2016_db";

        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Sample script loaded into the editor; all but one line begin with "--", so running the
        /// whole editor executes only the single SELECT TOP 10.
        /// </summary>
        static string Query = "--SELECT * FROM INFORMATION_SCHEMA.TABLES" + Environment.NewLine
            +
            "SELECT TOP 10 * FROM whatsapp where recipientName like '%jones%' ORDER BY CreationDate DESC" + Environment.NewLine
            +
            "--Dictionary:--SELECT * FROM dictionary WHERE word like '%stout%' or translation like '%stout%'" + Environment.NewLine
            +
            "--INSERT INTO dictionary(word, translation, language, creationDate) VALUES('stout', 'strong, thick, and sturdy', 'english', CURRENT_TIMESTAMP);" + Environment.NewLine
            +
            "--DELETE FROM dictionary where id='81185'" + Environment.NewLine
            +
            "--SELECT * FROM dictionary WHERE language = 'Arabic'" + Environment.NewLine
            +
            "--SELECT TOP 100 * FROM dictionary ORDER BY creationDate DESC;" + Environment.NewLine
            +
            "--SELECT count(*) FROM dictionary" + Environment.NewLine
            +
            "--BACKUP DATABASE selsaVex_main_ms2016_db TO DISK = 'C:\\r\\my-docs\\s\\b\\mssql_backup_5-mar-2026.bak';" + Environment.NewLine
            +
            "--SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='marquee'" + Environment.NewLine
            +
            "--SELECT * FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE CONSTRAINT_TYPE = 'PRIMARY KEY' ALTER TABLE responds ADD CONSTRAINT PK_responds PRIMARY KEY CLUSTERED (id);" + Environment.NewLine
            +
            "--alter table tasks alter column taskName nchar(150)" + Environment.NewLine
            +
            "--SELECT * FROM BLOGS WHERE id like'%azar%'" + Environment.NewLine
            +
            "--SELECT post,id from marquee" + Environment.NewLine
            +
            "--UPDATE blogs SET blog='blabla' WHERE id='16-may-2010'" + Environment.NewLine
            +
            "--DELETE FROM tasks where noworlater='finished'" + Environment.NewLine
            +
            "--SELECT is_identity FROM sys.columns WHERE object_id = object_id('songs') AND name = 'id'" + Environment.NewLine
            +
            "--UPDATE marquee SET post='<span align=\"center\"style=\"color:white;background-color:#193\">23/7/12 .. WRITE HERE ..</span>' where id=20";
        /// <summary>
        /// Written by RunQuery, through the ExecuteQuery out argument or its catch block, and read
        /// by btnExecuteQuery_Click right after RunQuery returns to choose between the grid and the
        /// status bar.
        /// </summary>
        string err;
        public QueryMSSql()
        {
            InitializeComponent();
  
            // One-shot timer: the tick stops it, and runErrorStatusBar starts it again, so a
            // highlight lasts about two seconds. Starting it here resets the status bar two
            // seconds after the window opens.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
            dispatcherTimer.Start();
            // Config must be loaded before runEvent below reads the MSSql values from it.
            FileSearcher.UserConfig.Load();
           
            beltaRio.frmLogin.IsAdminEvent += runEvent;
            beltaRio.frmLogin.notAdminEvent += runEventDisable;
            // The events only cover later changes of admin state, so a window opened while already
            // admin is filled here directly.
            if (controls.alvirex.constants.isToolsGlobalAdmin)
            {
                runEvent(null, null);
            }
            tbCommands.FontSize= 17;


        }
        /// <summary>
        /// Builds the same key layout as runEvent but from the stored config. The user name is used
        /// as stored, while the other three values are trimmed.
        /// </summary>
        public static string prepareConnString()
        {
            return "Data Source=" + FileSearcher.UserConfig.Data.MSSql.Trim() + ";Initial Catalog=" + FileSearcher.UserConfig.Data.MSSqlDB.Trim() + ";User ID=" + FileSearcher.UserConfig.Data.MSSqlUser + ";Password=" + FileSearcher.UserConfig.Data.MSSqlPass.Trim();
        }
        void runEvent(object sender, EventArgs e)
        {
            tbServerURL.Text = FileSearcher.UserConfig.Data.MSSql;
            tbUserName.Text = FileSearcher.UserConfig.Data.MSSqlUser;
            passwordBoxEncrypted.Password = FileSearcher.UserConfig.Data.MSSqlPass;
            comboBoxDBs.Text = FileSearcher.UserConfig.Data.MSSqlDB;
            tbCommands.Text = Query;
            // Built from the trimmed box values, so surrounding spaces in the config do not reach
            // the connection string.
            connectionString = "Data Source=" + tbServerURL.Text.Trim() + ";Initial Catalog=" + comboBoxDBs.Text.Trim() + ";User ID=" + tbUserName.Text.Trim() + ";Password=" + passwordBoxEncrypted.Password.Trim();
        }

        void runEventDisable(object sender, EventArgs e)
        {
            tbCommands.Text = "";
            tbServerURL.Text = "";
            tbUserName.Text = "";
            passwordBoxEncrypted.Password = "";
            comboBoxDBs.Text = "";
            // Detaching the grid also hides any earlier results.
            dataGrid.DataContext = null;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Values are stored untrimmed; trimming happens only when a connection string is
            // built.
            FileSearcher.UserConfig.Data.MSSql = tbServerURL.Text;
            FileSearcher.UserConfig.Data.MSSqlUser = tbUserName.Text;
            FileSearcher.UserConfig.Data.MSSqlPass = passwordBoxEncrypted.Password;
            FileSearcher.UserConfig.Data.MSSqlDB = comboBoxDBs.Text;
            FileSearcher.UserConfig.Save();
        }
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            statusBarTextBlock.Background = new SolidColorBrush(Colors.Transparent);
            statusBarTextBlock.Foreground = Brushes.Black;
            // Stopping makes each Start yield exactly one reset.
            dispatcherTimer.Stop();
        }

        private void passwordBoxEncrypted_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Runs on every keystroke, but acts only once the whole typed password matches the
            // admin hash, then restores the sample script.
            if (controls.alvirex.constants.VerifyPassword(passwordBoxEncrypted.Password, controls.alvirex.constants.hashAdmin))
            {
                statusBarTextBlock.Text = "";
                tbCommands.Text = Query;
            }

        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F5)
            {
                // Null arguments are passed; the handler does not read them.
                btnExecuteQuery_Click(null, null);
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void _ExecuteQuery_Click(object sender, RoutedEventArgs e)
        {
            btnExecuteQuery_Click(null, null);
        }
        /// <summary>
        /// Runs the selected text, or the whole editor when nothing is selected, against the server
        /// in connectionString. Returns an empty DataSet, with the error in err, if an exception is caught.
        /// </summary>
        private System.Data.DataSet RunQuery()
        {
            System.Data.DataSet dataset = new System.Data.DataSet();
            // Invoke is synchronous, so the lambda has finished and dataset is assigned before the
            // return below. A caught exception leaves the initial DataSet with no tables.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
              new ThreadStart(() =>
              {
                  try
                  {
                      string input = tbCommands.SelectedText;
                      // An empty selection means the whole editor text is run.
                      if (input.Length < 1)
                      {
                          input = tbCommands.Text;
                      }
                      if (input.Length < 1)
                      {
                          runErrorStatusBar("You must enter a query, Error y12", Brushes.Red);
                      }
                      QueryMaster UserDBMaster = new QueryMaster(connectionString);
                      dataset = UserDBMaster.ExecuteQuery(input, out err);
                  }
                  catch (Exception ex)
                  {
                      err = "Error nh8: " + ex.ToString();
                      runErrorStatusBar("Error nh8: " + ex.ToString(), Brushes.Red);
                  }
                  return;
              })
              );
            return dataset;

        }
        private bool checkFields()
        {
            // Whitespace-only entries count as empty. For example, a server of "  " blocks
            // execution.
            if (string.IsNullOrWhiteSpace(tbServerURL.Text) || string.IsNullOrWhiteSpace(tbUserName.Text) || string.IsNullOrWhiteSpace(passwordBoxEncrypted.Password) || string.IsNullOrWhiteSpace(comboBoxDBs.Text))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handler for the Execute button, F5 and the Execute Query menu (the last two call it with
        /// null arguments), so it must not use sender or e.
        /// </summary>
        private void btnExecuteQuery_Click(object sender, RoutedEventArgs e)
        {
            statusBarTextBlock.Text = "";
            if (!checkFields())
            {
                runErrorStatusBar("Please fill all fields first", Brushes.Red);
                return;
            }
            // Rebuilt on every run, so edits to the boxes take effect without saving.
            connectionString = "Data Source=" + tbServerURL.Text.Trim() + ";Initial Catalog=" + comboBoxDBs.Text.Trim() + ";User ID=" + tbUserName.Text.Trim() + ";Password=" + passwordBoxEncrypted.Password.Trim();
            try
            {
                System.Data.DataSet dataset = RunQuery();
                if (string.IsNullOrEmpty(err))
                {
                    // Only the first table is shown. A statement with no result set makes
                    // Tables[0] throw, which the catch below handles.
                    dataGrid.DataContext = dataset.Tables[0].DefaultView;
                    dataGrid.RowHeight = 22;
                }
                else
                {
                    
                    runErrorStatusBar(err, Brushes.Red);
                }
            }
            catch (Exception ex)
            {
                // This is the DataSet message for a missing table 0, meaning the command ran but
                // returned no rows to show, so it is reported as success in green.
                if (ex.ToString().ToLower().Contains("cannot find table 0"))
                {
                    runErrorStatusBar("ok: ", Brushes.Green);
                }
                else
            {
                        runErrorStatusBar("Error nn8: " + ex.ToString(), Brushes.Red);

                }
            }
        }

        private void StatusBar_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggles the window height. For example, 660 becomes 700, while 700 or any height
            // above 680 becomes 660.
            if(this.Height<=680)
            {
                this.Height=700;
            }
            else
            {
                this.Height = 660;
            }
        }

        void runErrorStatusBar(string err,Brush bgcolor)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
              new ThreadStart(() =>
              {
                  statusBarTextBlock.Text = err;
                  statusBarTextBlock.Background = bgcolor;
                  // White text on the given background; the timer tick later restores black on
                  // transparent but leaves the text.
                  statusBarTextBlock.Foreground = Brushes.White;
                  
                  return;
              })
              );

            // Restarted so the colours are reset two seconds after this message.
            dispatcherTimer.Start();
        }
   
    }
}
