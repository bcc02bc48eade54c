/*
 * Lists, adds and deletes rows of the groups table in the SQLite database at dbPath, opening each
 * DalSQLite with the pass field; both fields are read when the window loads. Each add or delete is
 * followed by loadList, which rebuilds the groups list from the table and rebinds the list box.
 * selectedGroup follows the list box choice and names the group that btnRemoveGroup_Click deletes.
 */
using BeltaRio;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.Sqlite;

using System.Windows;
using System.Windows.Controls;

namespace beltaRio
{
    public partial class frmAddGroup : Window
    {
        /// <summary>
        /// Backing list for listBoxGroups; the same instance is cleared and refilled on every load.
        /// </summary>
        List<string> groups;
        public string pass;
        public string dbPath;
        /// <summary>
        /// Group name last chosen in the list box, which the delete uses.
        /// </summary>
        string selectedGroup;
        public frmAddGroup()
        {
            InitializeComponent();
           
            groups = new List<String>();

        }

        private void btnAddGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DalSQLite DalSql = new DalSQLite(dbPath, pass);
                // The name is trimmed and its single quotes doubled to stay inside the SQL
                // literal; CreationDate gets the current date as yyyy-MM-dd, and owner gets the
                // fixed text owner.
                string qry = "insert into groups (GroupName,CreationDate,owner) values ('" + txtGroupName.Text.Trim().Replace("'", "''") + "','" + DateTime.Now.ToString("yyyy-MM-dd") + "','owner')";
                DalSql.fnExecuteNonQuerySqLite(qry);
                txtGroupName.Text = "";
            }catch(SqliteException ex)
            {
                MessageBox.Show(ex.ToString(), "2qx");
            }
            // The list is reloaded whether or not the insert failed.
            loadList();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                loadList();
                // Remove starts disabled when there are no groups to choose from.
                if (listBoxGroups.Items.Count == 0)
                {
                    btnRemoveGroup.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(),"Error gw2");
            }
        }

        private void btnRemoveGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show("Do you want to delete this group: " + selectedGroup + " ?", "Question",
                                   MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return;
                }

                DalSQLite DalSql = new DalSQLite(dbPath, pass);
                // Deletes every row whose groupName matches the selected name.
                string qry = "delete from groups where groupName = '" + (selectedGroup ?? "").Replace("'", "''") + "'";
                DalSql.fnExecuteNonQuerySqLite(qry);
                loadList();
            }
            catch (SqliteException ex)
            {
                MessageBox.Show(ex.ToString(), "2xx");
            }
        }

        private void listBoxGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                selectedGroup = listBoxGroups.SelectedValue.ToString();
            }catch(SqliteException ex)
            {
                MessageBox.Show(ex.ToString(), "2x3");
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void loadList()
        {
            try
            {
                string sqlText = "select GroupName from groups";
                DalSQLite DalSql = new DalSQLite(dbPath, pass);
                //Clear the group list before filling
                groups.Clear();
                //Get table to fill the list
                using (DataTable dt = DalSql.fillDataSet(sqlText).Tables[0])
                {

                    foreach (DataRow s in dt.Rows)
                    {
                        groups.Add(s["GroupName"].ToString());
                    }

                }
                // Assigning the same List instance does not make the box read it again, so
                // Items.Refresh below redraws it from the refilled list.
                listBoxGroups.ItemsSource = groups;
                //Must remove event handler or it will throw NullReferenceException because the selected value is null.
                listBoxGroups.SelectionChanged -= listBoxGroups_SelectionChanged;
                listBoxGroups.Items.Refresh();
                listBoxGroups.SelectionChanged += listBoxGroups_SelectionChanged;
            }catch(Exception ex)
            {
                MessageBox.Show(ex.ToString(), "26x");
            }
        }

    }
}
