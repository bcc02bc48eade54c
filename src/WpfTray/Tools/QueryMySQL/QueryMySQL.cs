/*
 * Provides a window that runs MySQL commands from an editor against a connection string made of a
 * stored text plus a separately stored password. The editor text is classified by its leading
 * keyword. Result-returning commands go to Select, which fills a DataTable into the grid. Any
 * other command goes to Execute, which shows a one-row table with the affected-row count. Both
 * show exceptions in a message box instead of throwing.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Windows;
using System.Windows.Controls;
using MySql.Data.MySqlClient;
using System.Data;

namespace WpfTray.Tools.QueryMySQL
{
    /// <summary>
    /// Interaction logic for QueryMySQL.xaml
    /// </summary>
    public partial class QueryMySQL : Window
    {
        /// <summary>
        /// Plain concatenation, so the password lands directly after the connection text, which
        /// must end where a password value belongs.
        /// </summary>
        string fullConnString;

        public QueryMySQL()
        {
            InitializeComponent();
            FileSearcher.UserConfig.Load();
            passwordBox.Password = FileSearcher.UserConfig.Data.MySqlpass;
            tbConnectionString.Text = FileSearcher.UserConfig.Data.MySql;
            fullConnString = tbConnectionString.Text + passwordBox.Password;

        }
        /// <summary>The statements that return a result set, each the start of such a command.</summary>
        const string ReturnResultQueryStatements = "select,show,describe,desc,explain";

        /// <summary>
        /// Splits ReturnResultQueryStatements on commas into lowercased, trimmed pieces. Empty
        /// pieces are dropped.
        /// </summary>
        private string[] GetReturnResultQueryStatement()
        {
            // For example, "select,show" gives { "select", "show" }.
            string[] queries = ReturnResultQueryStatements.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < queries.Length; i++)
            {
                queries[i] = queries[i].ToLower().Trim();
            }
            return queries;
        }

        private void btnExecuteQuery_Click(object sender, RoutedEventArgs e)
        {
            // Lowercased and without leading whitespace, as the pieces are.
            string cmd = tbCommands.Text.ToLower().TrimStart();
            // Prefix match in list order. For example, "  SELECT * FROM t" becomes "select * from
            // t", matches "select" and goes to Select, while "update t set ..." matches nothing
            // and goes to Execute.
            foreach (var query in GetReturnResultQueryStatement())
            {
                if (cmd.StartsWith(query))
                {
                    // The original text is passed, not the lowercased copy, so string literals
                    // keep their case.
                    Select(tbCommands.Text);
                    return;
                }
            }
            Execute(tbCommands.Text);
            return;
        }
        private void Execute(string input)
        {
            try
            {
                int rowAffected = 0;
                using (MySqlConnection conn = new MySqlConnection(fullConnString))
                {
                    MySqlCommand cmd = new MySqlCommand();
                    cmd.Connection = conn;

                    conn.Open();

                    cmd.CommandText = input;

                    rowAffected = cmd.ExecuteNonQuery();

                    conn.Close();
                }

                //Add Rows Affected header to return table from this query
                DataTable table = new DataTable();
                table.Columns.Add("Rows affected");

                string sPluralize = "";
                // For example, 3 gives "3 rows affected..." and 1 gives "1 row affected...".
                if (rowAffected > 1)
                    sPluralize = "s";

                table.Rows.Add(rowAffected.ToString() + " row" + sPluralize + " affected by the last command. No resultset returned.");

                // Replaces any previous result in the grid.
                dataGrid.DataContext = table;
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString(),"Error 78e:");
            }
        }
       
        private void Select(string input)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(fullConnString))
                {
                    MySqlCommand cmd = new MySqlCommand();
                    cmd.Connection = conn;

                    conn.Open();

                    cmd.CommandText = input;

                    MySqlDataAdapter da = new MySqlDataAdapter(cmd);

                    DataTable dt = new DataTable();
                    // Fill keeps going past row errors instead of throwing on them.
                    da.ContinueUpdateOnError = true;
                    da.Fill(dt);
                    dataGrid.DataContext = dt;

                    conn.Close();
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString(), "Error 98e:");
            }
        }
    
        private void _ExecuteQuery_Click(object sender, RoutedEventArgs e)
        {
            btnExecuteQuery_Click(null, null);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            FileSearcher.UserConfig.Data.MySql = tbConnectionString.Text;
            FileSearcher.UserConfig.Data.MySqlpass = passwordBox.Password;
            FileSearcher.UserConfig.Save();
            // Refreshed so the next query uses the saved values without reopening the window.
            fullConnString = tbConnectionString.Text+ passwordBox.Password;
            MessageBox.Show("fullConnString: "+fullConnString+"\n----------------------\npassword: "+passwordBox.Password);
        }
  
    }
}
