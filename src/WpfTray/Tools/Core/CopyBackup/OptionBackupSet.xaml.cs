/*
 * A dialog window that creates or edits a backup set, which holds a name, a target directory and a
 * list of source directories. Both constructors leave one BackupSetInfo in a field. The editing
 * constructor copies its values into the controls. The OK handler writes the control values back
 * into that same object and passes it to msb.Backup.Backup's Update. The delete handler passes the
 * set's stored name to Delete instead, and each finished action closes the window.
 */
using msb.Backup;
using System;
using System.IO;
using System.Windows;

namespace WpfTray.Tools.Core.CopyBackup
{
    /// <summary>
    /// Interaction logic for OptionBackupSet.xaml
    /// </summary>
    public partial class OptionBackupSet : Window
    {
        /// <summary>
        /// Every handler uses this field. With the second constructor it is the caller's own
        /// object, so OK changes that object in place.
        /// </summary>
        BackupSetInfo bs;

        public OptionBackupSet()
        {
            InitializeComponent();
            bs = new BackupSetInfo();
        }

        public OptionBackupSet(BackupSetInfo SettingsInfoOf)
        {
            InitializeComponent();
            bs = SettingsInfoOf;
            tbBackupName.Text = bs.BackupName;
            tbBackupTo.Text = bs.BackupToDirectory;
            if (bs.BackupDirectories != null)
            {
                foreach (var item in bs.BackupDirectories)
                {
                    listBoxDirectories.Items.Add(item);
                }
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // A path is accepted only if it exists when added, and the same path can be added more
            // than once.
            string s = tbDirName.Text.Trim();

            if (Directory.Exists(s))
            {
                listBoxDirectories.Items.Add(s);
            }
            else
            {
                MessageBox.Show("Directory does not exist:" + s,"Error");
            }

        }
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog result is not checked, so the text box takes SelectedPath whatever the
            // user chose.
            dlg.ShowDialog();
            tbDirName.Text = dlg.SelectedPath;
        }

        private void btnRemoveFromList_Click(object sender, RoutedEventArgs e)
        {
            // This guard tests only that the list has items, not that one is selected.
            if (listBoxDirectories.Items.Count < 1)
            {
                MessageBox.Show("Please select a directory to remove first", "Error");
                return;
            }
            listBoxDirectories.Items.Remove(listBoxDirectories.SelectedItem);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (tbBackupName.Text.Trim().Length==0)
            {
                MessageBox.Show("Backup name is required.", "Error");
                return;
            }
            if (listBoxDirectories.Items.Count<1)
            {
                MessageBox.Show("Please add at least one directory", "Error");
                return;
            }
            // A trimmed path shorter than four characters is rejected, so C:\ (three characters)
            // fails while D:\B passes.
            if (tbBackupTo.Text.Trim().Length<4)
            {
                MessageBox.Show("Backup to location directory path is required", "Error");
                return;
            }
            // The name is checked in trimmed form but stored as typed, including any surrounding
            // spaces.
            bs.BackupName = tbBackupName.Text;
            bs.BackupToDirectory = tbBackupTo.Text;
            // The stored list, which may be null, is replaced by the list box contents in their
            // shown order.
            bs.BackupDirectories = new System.Collections.Generic.List<string>();
            foreach (string item in listBoxDirectories.Items)
            {
                bs.BackupDirectories.Add(item);
            }

            var b= new msb.Backup.Backup();
            b.Update(bs);
            Close();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Delete Backupset?", 
                "Question",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning)==MessageBoxResult.No)
            {
                return;
            }
            var b = new msb.Backup.Backup();
            // Deletion uses the name held in the set, not any edit made in the name box.
            b.Delete(bs.BackupName);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnBrowseTo_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.ShowDialog();
            // A backslash is appended, so a chosen D:\Backups becomes D:\Backups\.
            tbBackupTo.Text = dlg.SelectedPath + "\\";
        }
    }
}
