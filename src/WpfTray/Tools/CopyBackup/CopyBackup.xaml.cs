/*
 * A WPF window that backs up the directories of a chosen backup set and offers tools for zipping,
 * splitting, encrypting, decrypting, merging, comparing and extracting files. A backup copies each
 * directory with xcopy, one process at a time: the process's Exited event calls cont, which starts
 * the next copy or, after the last, moves to DeleteDirectories, then prepareDeleteFiles, which
 * zips each copy and passes the zip to Encrypt3DES. The field globalProcessNumber indexes the
 * current directory in the parallel GlobalFromDir and GlobalToDir lists across all these stages.
 * storedPassword, set by checkPassword, is the key for every encryption and decryption. Progress
 * and errors go to the rtbRespond log through UpdateMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Documents;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.IO;
using Tools.Core.CopyBackup;
using Tools.Core;
using System.ComponentModel;
using System.IO.Compression;
using System.Windows.Threading;
using MySql.Data.MySqlClient;
using System.Data;
using System.Net.NetworkInformation;
using msb.Backup;
using msb;
using System.Xml.Linq;
using System.Net.Mail;
using Microsoft.VisualBasic.Devices;

namespace WpfTray.Tools.CopyBackup
{
    /// <summary>
    /// Interaction logic for CopyBackup.xaml
    /// </summary>
    public partial class CopyBackup : Window
    {
        /// <summary>
        /// Index of the directory the current stage works on. It is reset and advanced by the copy
        /// chain, by DeleteDirectories and by the zip loop, and Encrypt3DES reads it to find the
        /// copy to remove.
        /// </summary>
        public int globalProcessNumber = 0;
        /// <summary>
        /// The running xcopy process. runProcess replaces it for each directory, and the Cancel
        /// branch kills it.
        /// </summary>
        Process proc;
        /// <summary>
        /// Set when the user cancels. cont reads it before deleting directories and stops there.
        /// </summary>
        bool isCancel = false;
        /// <summary>
        /// True from a backup click until prepareDeleteFiles finishes. Encrypt3DES removes the zip
        /// and the copied directory only while it is set.
        /// </summary>
        bool isBtnBackupNow = false;
        /// <summary>
        /// When set, btnDecript_Click decrypts this path instead of asking for a file.
        /// </summary>
        public string fullNameWithSpaces;
        /// <summary>
        /// Parallel to GlobalFromDir: entry i is the destination of source i.
        /// </summary>
        List<string> GlobalToDir = new List<string>();
        List<string> GlobalFromDir = new List<string>();
        /// <summary>
        /// Raised after each successful encryption or decryption with the file name and completion
        /// time.
        /// </summary>
        public static event EventHandler<ProcessEventArgsCopyBackup> processCompletedBackup;
        /// <summary>
        /// The three file patterns are snapshots of the text boxes, taken by checkTextBoxes just
        /// before prepareDeleteFiles runs.
        /// </summary>
        string DelFile1;
        string DelFile2;
        string DelFile3;
        /// <summary>
        /// Last xcopy line containing "file(s) copied". Each run overwrites it, so at zip time it
        /// holds the count from the last directory copied.
        /// </summary>
        string lastCopiedMessage;
        string addRemark;
        /// <summary>
        /// Path of the zip the backup is making. Encrypt3DES compares its argument with it to
        /// decide on clean-up.
        /// </summary>
        string file2zip;
        /// <summary>
        /// Zip made by btnZipDirectory_Click. btnEncriptFile_Click encrypts it and clears it
        /// afterwards.
        /// </summary>
        public string zippedFilePath;
        string fileNameNoExtention;
        string fileFullPath;
        string directoryPath;
        string fileNameOnly;
        /// <summary>
        /// Chunk base name with the last 10 characters removed. For "Proj.00000.zip" the 10
        /// characters ".00000.zip" go, leaving "Proj".
        /// </summary>
        string fileNameNo000x;
        /// <summary>
        /// One TripleDES provider shared by Encrypt3DES and Decrypt3DES. Each call sets its key,
        /// mode and padding again.
        /// </summary>
        private TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
        public FileStream fs;
        /// <summary>
        /// Holds the loaded backup sets. LoadComboBox refreshes ListOfBackupSetInfo, which the
        /// backup and options code search by name.
        /// </summary>
        Backup backup = new Backup();
        /// <summary>
        /// File btnEncriptFile_Click works on. If it is set before the call, no file dialog
        /// appears.
        /// </summary>
        public string encryptedPath = "";

        #region Public Events
        /// <summary>
        /// Raises the event only when it has subscribers.
        /// </summary>
        protected virtual void OnProcessCompletedBackup(ProcessEventArgsCopyBackup e)
        {
            if (processCompletedBackup != null)
                processCompletedBackup(this, e);
        }
        #endregion

        public CopyBackup()
        {
            InitializeComponent();
            // Selects the second entry of the split count list as the default.
            SplitToNumber.SelectedIndex = 1;
            proc = new Process();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // LoadBackupSets blanks the directory boxes, so it must run before the defaults below
            // are written or it would erase them.
            LoadBackupSets();
            checkBoxDeleteFiles.IsChecked = true;
            checkBoxDeleteDirectories.IsChecked = true;
            checkBoxZip.IsChecked = true;
            checkBoxEncrypt.IsChecked = true;
            checkBoxEncrypt.IsEnabled = true;

            tbDelDir2.Text = "obj";
            tbDelDir1.Text = ".vs";
            tbDelDir3.Text = "debug";
            tbDelDir4.Text = "bin";
            tbDelDir5.Text = "packages";

            tbDelFile1.Text = "*.sdf";
            tbDelFile2.Text = "*.lib";
            tbDelFile3.Text = "desktop.ini";
        }

        private string storedPassword = "";

        /// <summary>
        /// The chained assignments give every listed control the same enabled state. Going through
        /// the dispatcher lets this be called from the xcopy event threads as well as from the UI
        /// thread.
        /// </summary>
        private void enableDisableControls(bool IsEnabled)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
            {
                tbDelFile2.IsEnabled = tbDelFile3.IsEnabled = IsEnabled;
                tbDelFile1.IsEnabled = tbDelFile2.IsEnabled;
                tbDelDir5.IsEnabled = tbDelFile1.IsEnabled;
                tbDelDir4.IsEnabled = tbDelDir5.IsEnabled;
                tbDelDir3.IsEnabled = tbDelDir4.IsEnabled;
                checkBoxEncrypt.IsEnabled = tbDelDir3.IsEnabled;
                tbDelDir2.IsEnabled = checkBoxEncrypt.IsEnabled;
                tbDelDir1.IsEnabled = tbDelDir2.IsEnabled;
                checkBoxZip.IsEnabled = tbDelDir1.IsEnabled;
                checkBoxDeleteFiles.IsEnabled = checkBoxZip.IsEnabled;
                checkBoxDeleteDirectories.IsEnabled = checkBoxDeleteFiles.IsEnabled;
                btnOptions.IsEnabled = checkBoxDeleteDirectories.IsEnabled;
                comboList.IsEnabled = btnOptions.IsEnabled;
                // The button reads "Cancel" while a backup runs, that is while its controls are
                // disabled.
                if (IsEnabled)
                    btnBackupNow.Content = "Backup Now";
            }));
        }

        /// <summary>
        /// Returns true when the box is blank, meaning it names nothing.
        /// </summary>
        private bool checkTextBox(TextBox tb)
        {
            if (string.IsNullOrWhiteSpace(tb.Text))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The same button starts a backup and, while one runs and its text reads "Cancel", stops
        /// it. The checks, the password prompt and the cancel branch all run in that order on each
        /// click. A backup only starts the first xcopy here; the rest follow through the process
        /// Exited chain.
        /// </summary>
        private void btnBackupNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isBtnBackupNow = true;
                progressEncrypt.Value = 0;
                if (comboList.Text == "")
                {
                    MessageBox.Show("Please choose a backupset", "Error");
                    return;
                }
                if (string.IsNullOrWhiteSpace(textBoxAddRemark.Text))
                {
                    WpfWindow.ShowCrashReport("Please Add a remark before backup", "Error");
                    return;
                }

                if (checkBoxDeleteDirectories.IsChecked == false && checkBoxDeleteFiles.IsChecked == false && checkBoxZip.IsChecked == false && checkBoxEncrypt.IsChecked == false)
                {
                    WpfWindow.ShowCrashReport("Please check At least one of the check boxes", "Error");
                    return;
                }
                if (checkBoxDeleteDirectories.IsChecked == true && checkTextBox(tbDelDir1) && checkTextBox(tbDelDir2) && checkTextBox(tbDelDir3) && checkTextBox(tbDelDir4) && checkTextBox(tbDelDir5))
                {
                    WpfWindow.ShowCrashReport("Please fill at least one of the directory names tp delete", "Error");
                }
                if (checkBoxDeleteFiles.IsChecked == true && checkTextBox(tbDelFile1) && checkTextBox(tbDelFile2) && checkTextBox(tbDelFile3))
                {
                    WpfWindow.ShowCrashReport("Please fill at least one of the files to delete", "Error");
                }

                if (checkBoxEncrypt.IsChecked == true)
                {
                    // Cleared so that checkPassword's result alone decides the key.
                    storedPassword = "";
                    if (!checkPassword(true))
                    {
                        return;
                    }
                }

                // If xcopy is still running, it is killed, the controls come back, and after two
                // seconds the log shows the cancel and proc gets a fresh Process. If xcopy has
                // already exited, the click falls through with isCancel still set, which cont
                // checks.
                if (btnBackupNow.Content.ToString() == "Cancel")
                {
                    isCancel = true;
                    if (!proc.HasExited)
                    {
                        proc.Kill();
                        proc.Dispose();
                        enableDisableControls(true);
                        Task.Delay(2000).ContinueWith(_ =>
                        {
                            UpdateMessage("Proccess Canceled By User Intervention", "red");
                            proc = new Process();
                        });
                        return;
                    }
                }
                if (btnBackupNow.Content.ToString() == "Backup Now")
                {
                    isCancel = false;
                }

                // Clears the lists and the log before rebuilding them for the chosen set.
                GlobalFromDir.Clear();
                GlobalToDir.Clear();
                rtbRespond.SelectAll();
                rtbRespond.Selection.Text = "";

                globalProcessNumber = 0;
                // Finds the set whose name matches the combo box selection.
                foreach (var element in backup.ListOfBackupSetInfo)
                {
                    if (element.BackupName == comboList.SelectedValue.ToString())
                    {

                        int i = 0;
                        foreach (var fromDirectory in element.BackupDirectories)
                        {
                            GlobalFromDir.Add(fromDirectory);
                            // The destination is the set's BackupToDirectory followed directly by
                            // the source's last path segment, with no separator added. "D:\Bak\"
                            // plus "C:\Src\Proj" gives "D:\Bak\Proj".
                            GlobalToDir.Add(element.BackupToDirectory + extractDirNameFromPath(fromDirectory));
                            // Any existing destination stops the whole backup before anything is
                            // copied or disabled.
                            if (Directory.Exists(GlobalToDir[i]))
                            {
                                WpfWindow.ShowCrashReport("At least one destination directory exists here:\n" + GlobalToDir[i] + "\n Please delete it first", "Error");
                                return;
                            }
                            i = i + 1;
                        }

                        enableDisableControls(false);
                        btnBackupNow.Content = "Cancel";

                        // Starts only directory 0. myProcess_Exited and cont start the others.
                        runProcess(GlobalFromDir[globalProcessNumber], GlobalToDir[globalProcessNumber]);
                    }
                }
            }
            catch (Exception er)
            {
                UpdateMessage("Error by2:" + er.Message, "red");
            }
        }

        /// <summary>
        /// Returns the text after the last backslash. "C:\Src\Proj" gives "Proj"; a path ending in
        /// a backslash gives "".
        /// </summary>
        private string extractDirNameFromPath(string path)
        {
            string[] ar = path.Split('\\');
            return (ar[ar.Count() - 1]);
        }

        /// <summary>
        /// Starts xcopy for one directory without a window and returns at once. Output lines arrive
        /// on proc_OutputDataReceived, and exit raises myProcess_Exited, which continues the chain.
        /// </summary>
        private void runProcess(string fromPath, string toDirPath)
        {
            try
            {
                proc = new Process();
                // xcopy switches: /e copies subdirectories, including empty ones; /h includes
                // hidden and system files; /c continues after errors; /I treats the destination as
                // a directory.
                string cmd = "\"" + fromPath + "\" \"" + toDirPath + "\" /e /h /c /I";
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.FileName = "xcopy";
                proc.StartInfo.Arguments = cmd;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.UseShellExecute = false;
                proc.OutputDataReceived += new DataReceivedEventHandler(proc_OutputDataReceived);
                proc.EnableRaisingEvents = true;
                proc.Exited += new EventHandler(myProcess_Exited);
                proc.Start();
                // Output must be read asynchronously once the process starts, or no
                // OutputDataReceived events are raised.
                proc.BeginOutputReadLine();
            }
            catch (Exception er)
            {
                UpdateMessage("Error gc8:" + er.Message, "red");
            }
        }

        /// <summary>
        /// Runs on the thread that raises Exited, not the UI thread, so the ten-second wait blocks
        /// only that thread before the chain continues.
        /// </summary>
        private void myProcess_Exited(object sender, EventArgs e)
        {
            Thread.Sleep(10000);
            cont();
        }

        /// <summary>
        /// Moves to the next directory's copy. After the last copy, it hands the post-copy work to
        /// the UI thread. If directory deletion is checked, that work goes through
        /// DeleteDirectories, which itself calls prepareDeleteFiles; otherwise it goes straight to
        /// prepareDeleteFiles when files or zip are checked.
        /// </summary>
        private void cont()
        {
            globalProcessNumber++;

            if (globalProcessNumber < GlobalFromDir.Count)
            {
                runProcess(GlobalFromDir[globalProcessNumber], GlobalToDir[globalProcessNumber]);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                {
                    try
                    {
                        // The post-copy stages walk the directories again from index 0.
                        globalProcessNumber = 0;
                        if (checkBoxDeleteDirectories.IsChecked.Value)
                        {
                            UpdateMessage("start with deleting directories: " + GlobalToDir[globalProcessNumber], "red");
                            if (isCancel)
                            {
                                enableDisableControls(true);
                                return;
                            }
                            DeleteDirectories();
                        }
                        else if (checkBoxDeleteFiles.IsChecked.Value || checkBoxZip.IsChecked.Value)
                        {
                            // File deletion and zipping share prepareDeleteFiles, so the pattern
                            // snapshot is taken even when only zipping is checked.
                            UpdateMessage("start 1 with deleting files: " + GlobalToDir[globalProcessNumber], "red");
                            checkTextBoxes();
                            prepareDeleteFiles();
                        }
                    }
                    catch (Exception er)
                    {
                        UpdateMessage("Error gq8:" + er.Message, "red");
                    }
                }));
            }
        }

        private void checkTextBoxes()
        {
            DelFile1 = tbDelFile1.Text;
            DelFile2 = tbDelFile2.Text;
            DelFile3 = tbDelFile3.Text;
        }

        /// <summary>
        /// Logs each xcopy output line and keeps the summary line. For example, "12 File(s) copied"
        /// matches after lowering case.
        /// </summary>
        private void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                UpdateMessage(e.Data, "");
                if (e.Data != null)
                {
                    if (e.Data.ToLower().Contains("file(s) copied"))
                    {
                        lastCopiedMessage = e.Data;
                    }
                }
            }
            catch (Exception er)
            {
                UpdateMessage("Error gz8:" + er.Message, "red");
            }
        }

        /// <summary>
        /// Appends one paragraph to the log on the UI thread and scrolls to it. Invoke waits until
        /// the UI thread has added it. Only "red", "green", "lightblue" and "gray" set colours; any
        /// other value, including "" and "lightgreen", keeps the default look.
        /// </summary>
        public void UpdateMessage(string message, string col)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                {
                    var paragraph = new System.Windows.Documents.Paragraph(new Run(message))
                    {
                        Margin = new Thickness(0)
                    };
                    if (col == "red")
                    {
                        paragraph.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
                        paragraph.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                    if (col == "green")
                    {
                        paragraph.Background = new SolidColorBrush(System.Windows.Media.Colors.Green);
                        paragraph.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                    if (col == "lightblue")
                    {
                        paragraph.Background = new SolidColorBrush(System.Windows.Media.Colors.LightBlue);
                        paragraph.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    }
                    if (col == "gray")
                    {
                        paragraph.Background = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                        paragraph.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }

                    rtbRespond.Document.Blocks.Add(paragraph);
                    rtbRespond.ScrollToEnd();
                }));
            }
            catch (Exception er)
            {
                UpdateMessage("Error gv8:" + er.Message, "red");
            }
        }

        /// <summary>
        /// Runs on the UI thread after copying, and after directory deletion when that is checked.
        /// It removes the file patterns from every copy, then zips each copy and encrypts the zip
        /// when encryption is checked.
        /// </summary>
        private void prepareDeleteFiles()
        {
            try
            {
                // Files are deleted only when Delete Files is checked; the zip step below runs either way.
                for (int i = 0; checkBoxDeleteFiles.IsChecked.Value && i < GlobalToDir.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(DelFile1))
                    {
                        DeleteFiles(DelFile1, GlobalToDir[i]);
                    }
                    if (!string.IsNullOrWhiteSpace(DelFile2))
                    {
                        DeleteFiles(DelFile2, GlobalToDir[i]);
                    }
                    if (!string.IsNullOrWhiteSpace(DelFile3))
                    {
                        DeleteFiles(DelFile3, GlobalToDir[i]);
                    }
                    progressDeleteFiles.Value = progressDeleteFiles.Value + 20;
                }

                progressDeleteFiles.Value = 100;

                // Each copied directory is zipped, and encrypted, in turn.
                for (globalProcessNumber = 0; checkBoxZip.IsChecked.Value && globalProcessNumber < GlobalToDir.Count; globalProcessNumber++)
                {
                    addRemark = textBoxAddRemark.Text;
                    CultureInfo uiCulture;
                    uiCulture = CultureInfo.CreateSpecificCulture("en-US");
                    // Builds the zip name next to the copy: the copy path, then "_", the en-US
                    // short date, ".", the short time, "_", the first word of lastCopiedMessage,
                    // "(f)" and the remark. The replacements apply only to that suffix, so the
                    // drive colon survives. In the suffix, spaces become dots, slashes become
                    // dashes and colons become underscores. With a count of 12 and the remark "my
                    // fix", the tail reads "_12(f)my.fix.zip".
                    file2zip = GlobalToDir[globalProcessNumber] + ("_" + DateTime.Now.ToString(uiCulture.DateTimeFormat.ShortDatePattern, uiCulture) + "." + DateTime.Now.ToShortTimeString() + "_" + lastCopiedMessage.Split(' ')[0] + "(f)" + addRemark).Replace(" ", ".").Replace("/", "-").Replace(":", "_") + ".zip";
                    UpdateMessage("Start zipping: " + file2zip, "green");
                    progressZip.Value = 20;

                    string dir = GlobalToDir[globalProcessNumber];
                    string file = file2zip;

                    System.IO.Compression.ZipFile.CreateFromDirectory(dir, file);
                    progressZip.Value = 100;
                    // All of this runs on the UI thread, so the controls enabled here cannot be
                    // clicked until the loop finishes.
                    enableDisableControls(true);

                    UpdateMessage("Finished zipping: " + file2zip, "green");
                    // Encrypt3DES sees filepath equal to file2zip and, because the loop variable
                    // is globalProcessNumber, deletes this zip and this copy's directory once the
                    // .enf exists.
                    if (checkBoxEncrypt.IsChecked == true)
                    {
                        Encrypt3DES(file, storedPassword);
                    }
                }
                // The backup is over: a later Encrypt deletes nothing, and the controls are back.
                isBtnBackupNow = false;
                enableDisableControls(true);
            }
            catch (Exception er)
            {
                WpfWindow.ShowCrashReport(er.ToString(), "Error pv9");
            }
        }

        /// <summary>
        /// Zips a chosen folder and then encrypts that zip. zippedFilePath is emptied first, so a
        /// failed or cancelled zip leaves it empty and skips encryption.
        /// </summary>
        private void btnEncriptDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                zippedFilePath = "";
                btnZipDirectory_Click(null, null);
                if (!string.IsNullOrWhiteSpace(zippedFilePath))
                {
                    btnEncriptFile_Click(null, null);
                }
            }
            catch (Exception er)
            {
                UpdateMessage("Error rk4:" + er.ToString(), "red");
            }
        }

        /// <summary>
        /// Asks for a password, then picks the file: a preset encryptedPath, else the zip from
        /// btnZipDirectory_Click, else a file dialog. After that it asks whether to split.
        /// Splitting writes numbered .tmp chunks beside the file and encrypts each one; otherwise
        /// the whole file is encrypted to a single .enf.
        /// </summary>
        public void btnEncriptFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!checkPassword(true))
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(encryptedPath))
                {
                    if (string.IsNullOrWhiteSpace(zippedFilePath))
                    {
                        OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                        openFileDialog1.Filter = "Rar files|*.rar|Zip files|*.zip|All files (*.*)|*.*";
                        openFileDialog1.RestoreDirectory = true;
                        openFileDialog1.Title = "Select a file";
                        if (openFileDialog1.ShowDialog() == false)
                            return;
                        encryptedPath = openFileDialog1.FileName;
                    }
                    else
                    {
                        encryptedPath = zippedFilePath;
                    }
                }


                // Cancel stops here; OK splits the file, and No encrypts the file whole.
                WpfMessage.TopMostMessageBox("Do you want to split the file into > " + SplitToNumber.Text + " < chunks?", true, true);
                if (WpfMessage.isCancelClicked)
                {
                    return;
                }

                if (WpfMessage.isOkClicked == true)
                {
                    UpdateMessage("Starting to split the zip file into: " + SplitToNumber.Text + " peaces, program might freeze, please wait", "green");

                    // Dispatcher.Invoke from the UI thread runs the delegate directly, so the
                    // window stays busy until the split ends.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                    {
                        SplitFile(encryptedPath, Convert.ToInt16(SplitToNumber.Text));
                    }));

                    // Every .tmp file in that directory, not only the new chunks, is encrypted and
                    // then deleted.
                    string[] files = Directory.GetFiles(Path.GetDirectoryName(encryptedPath), "*.tmp");
                    foreach (string file in files)
                    {
                        Encrypt3DES(file, storedPassword);
                    }
                    foreach (string file in files)
                    {
                        File.Delete(file);
                        UpdateMessage("Deleting .tmp file: " + file, "red");
                    }
                    // Only a zip made by the zip step is removed after its chunks are encrypted; a
                    // file picked in the dialog stays.
                    if (!string.IsNullOrWhiteSpace(zippedFilePath))
                    {
                        UpdateMessage("Deleting zip file: " + zippedFilePath, "red");
                        File.Delete(zippedFilePath);
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                    {
                        Encrypt3DES(encryptedPath, storedPassword);
                    }));
                }
            }
            catch (Exception er)
            {
                UpdateMessage("Error r54:" + er.ToString(), "red");
            }
            finally
            {
                // The next encryption asks for its own file.
                encryptedPath = zippedFilePath = "";
            }
        }

        /// <summary>
        /// Shows the password dialog modally and stores what it returns. With needConfirm false,
        /// the confirmation field is hidden for decryption. Only 16 or more characters pass. The
        /// UTF-8 bytes become the TripleDES key, which must be 16 or 24 bytes long, so 16 ASCII
        /// characters give a 16-byte key. A non-ASCII character takes several bytes and changes the
        /// size, so Encrypt3DES or Decrypt3DES then reports a wrong password.
        /// </summary>
        private bool checkPassword(bool needConfirm)
        {
            global::Tools.Core.CopyBackup.frmPass frm = new global::Tools.Core.CopyBackup.frmPass();
            if (!needConfirm)
            {
                frm.lblPassword2.Visibility = Visibility.Collapsed;
                frm.tbEncryptPassConfirm.Visibility = Visibility.Collapsed;
                frm.isDecrypt = true;
            }
            frm.maxCharCount = 16;
            frm.ShowDialog();
            storedPassword = frm.password;
            progressEncrypt.Value = 0;
            if (string.IsNullOrWhiteSpace(storedPassword) || storedPassword.Length < 16)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Decrypts one .enf file, or, for a chunk, every chunk with the same base name, and then
        /// merges the decrypted chunks. The file comes from fullNameWithSpaces when set, otherwise
        /// from a dialog.
        /// </summary>
        public void btnDecript_Click(object sender, RoutedEventArgs e)
        {
            if (!checkPassword(false))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(fullNameWithSpaces))
            {
                OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                openFileDialog1.Filter = "Encrypted files|*.enf|All files (*.*)|*.*";
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.Title = "Select an Encrypted file";
                if (openFileDialog1.ShowDialog() == false)
                    return;
                fileFullPath = openFileDialog1.FileName;
            }
            else
            {
                fileFullPath = fullNameWithSpaces;
            }

            // Chunk names carry a five-digit index, so a chunk with index 0 to 9, such as
            // "Proj.00000.zip.tmp.enf", contains "0000" and takes the chunk route.
            if (fileFullPath.Contains("0000"))
            {
                directoryPath = System.IO.Path.GetDirectoryName(fileFullPath);
                fileNameOnly = System.IO.Path.GetFileName(fileFullPath);
                fileNameNoExtention = fileNameOnly.Replace(".tmp.enf", "");
                // "Proj.00000.zip.tmp.enf" loses ".tmp.enf" to give "Proj.00000.zip", then its
                // last 10 characters to give "Proj". This assumes a four-character extension such
                // as ".zip".
                fileNameNo000x = fileNameNoExtention.Substring(0, fileNameNoExtention.Length - 10);

                // Counts the .enf files in the folder whose path contains the base name, so the
                // prompt shows how many chunks will be decrypted.
                string[] fileEntries = Directory.GetFiles(directoryPath, "*.enf");
                int filesCount = 0;
                foreach (string file in fileEntries)
                {
                    if (file.Contains(fileNameNo000x))
                    {
                        filesCount++;
                    }
                }
                WpfMessage.TopMostMessageBox("I see that you have > " + filesCount + " < encrypted files, Do you want to decrypt all of them and merge them into one?", true);
                if (WpfMessage.isOkClicked == false)
                {
                    return;
                }

                if (WpfMessage.isOkClicked == true)
                {
                    // Each chunk is decrypted to a "-DECRYPTED" .tmp file. Decrypt3DES asks its
                    // "Open After Decryption" question once per chunk.
                    foreach (string file in fileEntries)
                    {
                        string tempEnf = file;
                        bool wasOK = true;
                        if (tempEnf.Contains(fileNameNo000x))
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                            {
                                this.Title = "Decrypting: " + tempEnf;
                                wasOK = Decrypt3DES(tempEnf, storedPassword);
                            }));
                        }
                    }

                    // MergeFile joins every .tmp file in the folder into one file named from
                    // fileNameNo000x.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                    {
                        MergeFile(directoryPath, fileFullPath);
                    }));
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                {
                    Decrypt3DES(fileFullPath, storedPassword);
                }));
            }
        }


        /// <summary>
        /// Encrypts the whole file in memory with the UTF-8 password bytes as key and writes it to
        /// filepath plus ".enf". It returns that path, or "" after reporting the error through
        /// checkDecryptEncryptResult. The source file is kept unless it is the backup's own zip.
        /// </summary>
        public string Encrypt3DES(string filepath, string pass)
        {
            try
            {
                // An invalid key length or a weak key throws here; checkDecryptEncryptResult turns
                // the exception into a message.
                des.Key = UTF8Encoding.UTF8.GetBytes(pass);
                des.Mode = System.Security.Cryptography.CipherMode.ECB;
                des.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                byte[] bytes = File.ReadAllBytes(filepath);
                byte[] final = des.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
                System.IO.File.WriteAllBytes(filepath + ".enf", final);
                this.progressEncrypt.Value = 100;
                this.UpdateMessage("Finished Encrypting 3DES: " + System.IO.Path.GetFileName(filepath) + ".enf", "green");

                // The backup's own clean-up, only for the zip that backup just made of the directory
                // at globalProcessNumber.
                if (isBtnBackupNow && filepath == file2zip)
                {
                    UpdateMessage("Deleting zip file (projects): " + file2zip, "red");
                    File.Delete(file2zip);
                    UpdateMessage("Deleting TMP Directory: " + GlobalToDir[globalProcessNumber], "red");
                    System.IO.Directory.Delete(GlobalToDir[globalProcessNumber], true);
                }

                // Subscribers get the source path, not the .enf path.
                ProcessEventArgsCopyBackup eventHandler = new ProcessEventArgsCopyBackup();
                eventHandler.fileName = filepath;
                eventHandler.CompletionTime = DateTime.Now;
                OnProcessCompletedBackup(eventHandler);

                return filepath + ".enf";
            }
            catch (Exception error)
            {
                this.checkDecryptEncryptResult(error);
                return "";
            }
        }

        /// <summary>
        /// Decrypts a .enf file next to itself under a "-DECRYPTED" name and reports the result. It
        /// can then open the output and, when that opened process exits, encrypt it back over the
        /// original. It returns false after reporting any failure, including a wrong password.
        /// </summary>
        public bool Decrypt3DES(string fileName, string pass)
        {
            try
            {
                string ext;
                string newFileName;

                // A chunk "Proj.00000.zip.tmp.enf" gives ext ".zip" and
                // "Proj.00000-DECRYPTED.zip.tmp", which keeps .tmp so MergeFile finds it. A whole
                // file "Proj.zip.enf" gives "Proj-DECRYPTED.zip".
                if (fileName.Contains(".tmp"))
                {
                    ext = System.IO.Path.GetExtension(fileName.Replace(".tmp.enf", ""));
                    newFileName = fileName.Replace(ext + ".tmp.enf", "-DECRYPTED" + ext + ".tmp");
                }
                else
                {
                    ext = System.IO.Path.GetExtension(fileName.Replace(".enf", ""));
                    newFileName = fileName.Replace(ext + ".enf", "-DECRYPTED" + ext);
                }
                    des.Key = UTF8Encoding.UTF8.GetBytes(pass);
                des.Mode = System.Security.Cryptography.CipherMode.ECB;
                des.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                byte[] bytes = System.IO.File.ReadAllBytes(fileName);
                byte[] final = des.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length);
                System.IO.File.WriteAllBytes(newFileName, final);
                this.UpdateMessage(System.IO.Path.GetFileName(fileName) + " was decrypted with 3DES to: " + newFileName + " AT: " + DateTime.Now.ToLocalTime(), "green");

                // Opening starts the decrypted file as a process with exit events on, so the
                // re-encryption handler below can run when it ends.
                WpfMessage.TopMostMessageBox("Open After Decryption");
                if (WpfMessage.isOkClicked)
                {
                    Process process = new Process();
                    WpfMessage.TopMostMessageBox("Encrypt it later?");
                    if (WpfMessage.isOkClicked)
                    {
                        // Exited is raised off the UI thread, so Encrypt3DES, which updates
                        // controls, is marshalled to the dispatcher.
                        process.Exited += (sender, e) =>
                        {
                            try
                            {

                                string backupFilePath = newFileName.Replace("-DECRYPTED", "") + ".enf";
                                string decFileName = "";
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                                {
                                    decFileName = Encrypt3DES(newFileName, storedPassword);
                                }));
                                // A failed encryption (already reported) keeps the original.
                                if (string.IsNullOrEmpty(decFileName))
                                    return;

                                // Replaces the original .enf with the new encryption and removes
                                // the decrypted plain copy, so only the encrypted file remains.
                                File.Delete(fileName);
                                File.Move(decFileName, fileName);
                                File.Delete(newFileName);
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                                {
                                    this.Title = "Finished Encrypting the file back to: " + fileName;
                                }));
                            }
                            catch (Exception err)
                            {
                                WpfWindow.ShowCrashReport(err.ToString(), "Error kb7");
                            }
                        };
                    }
                    process.StartInfo.FileName = newFileName;
                    process.EnableRaisingEvents = true;
                    process.Start();

                }

                // Raised whether or not the file was opened, with the decrypted file's name.
                ProcessEventArgsCopyBackup eventHandler = new ProcessEventArgsCopyBackup();
                eventHandler.fileName = newFileName;
                eventHandler.CompletionTime = DateTime.Now;
                OnProcessCompletedBackup(eventHandler);

                return true;
            }
            catch (Exception error)
            {
                WpfWindow.ShowCrashReport(error.Message, "Error mb7");
                this.checkDecryptEncryptResult(error);
                return false;
            }
        }

        /// <summary>
        /// Maps a crypto exception to a short log line by its text. A failed padding check ("bad
        /// data") or a wrong key size reads as a wrong password. TripleDES also refuses a key whose
        /// halves repeat, such as the same eight characters typed twice, which shows as a weak
        /// password. Anything else is logged in full.
        /// </summary>
        private void checkDecryptEncryptResult(Exception e)
        {
            bool isWeakKey = false;
            if (e.ToString().ToLower().Contains("bad data") || e.ToString().Contains("Specified key is not a valid size for this algorithm."))
            {
                UpdateMessage("Wrong Password!!", "red");
                isWeakKey = true;
            }

            if (e.ToString().Contains("Specified key is a known weak key for 'TripleDES' and cannot be used."))
            {
                UpdateMessage("Weak Password", "red");
                isWeakKey = true;
            }

            if (!isWeakKey)
            {
                UpdateMessage("Error u77:" + e.ToString(), "red");
            }

        }

        /// <summary>
        /// Deletes every file matching the pattern anywhere under path, logging each one first. The
        /// first failure shows a crash report and leaves the rest of that pattern undone.
        /// </summary>
        private void DeleteFiles(string file, string path)
        {
            try
            {
                string[] Files = Directory.GetFiles(path, file, SearchOption.AllDirectories);
                foreach (string f in Files)
                {
                    UpdateMessage("file: " + f + " was deleted", "green");
                    File.Delete(f);
                }
            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error pa9");
            }
        }

        /// <summary>
        /// Runs on the UI thread and handles one copy per call, the one at globalProcessNumber. For
        /// each of the five name boxes it removes matching directories, then calls itself for the
        /// next copy. After the last copy it passes on to file deletion and zipping, or re-enables
        /// the controls when neither is checked.
        /// </summary>
        private void DeleteDirectories()
        {
            try
            {
                if (checkBoxDeleteDirectories.IsChecked.Value)
                {
                    // Blank entries are passed through too; DeleteMatchingDirectories ignores
                    // them.
                    string[] directoryList = new string[5];
                    directoryList[0] = tbDelDir1.Text;
                    directoryList[1] = tbDelDir2.Text;
                    directoryList[2] = tbDelDir3.Text;
                    directoryList[3] = tbDelDir4.Text;
                    directoryList[4] = tbDelDir5.Text;

                    foreach (string dirPattern in directoryList)
                    {
                        progressDeleteDirectories.Value = 0;
                        DeleteMatchingDirectories(GlobalToDir[globalProcessNumber], dirPattern);
                        progressDeleteDirectories.Value = 20;
                    }
                    // Recursion depth equals the number of copied directories in the set.
                    globalProcessNumber = globalProcessNumber + 1;
                    if (globalProcessNumber < GlobalFromDir.Count)
                    {
                        DeleteDirectories();
                    }
                    else
                    {
                        progressDeleteDirectories.Value = 100;
                        if (checkBoxDeleteFiles.IsChecked.Value || checkBoxZip.IsChecked.Value)
                        {
                            UpdateMessage("start 2 with deleting files: ", "red");
                            checkTextBoxes();
                            prepareDeleteFiles();
                        }
                        else
                            enableDisableControls(true);
                    }
                }
            }
            catch (Exception e)
            {
                UpdateMessage(e.ToString() + " Error rs4", "red");
            }
        }

        /// <summary>
        /// Total size in bytes of all files under d, summed recursively through its subdirectories.
        /// </summary>
        public static long DirSize(DirectoryInfo d)
        {
            long Size = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                Size += fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                Size += DirSize(di);
            }
            return (Size);
        }

        /// <summary>
        /// Deletes every directory matching the pattern at any depth below SourceDirectory. The
        /// search matches names case-insensitively on Windows, so "debug" also removes "Debug".
        /// Whitespace-only patterns do nothing.
        /// </summary>
        private void DeleteMatchingDirectories(string SourceDirectory, string SearchPattern)
        {
            try
            {
                if (SearchPattern.Trim() != "")
                {
                    // Without a search option, GetDirectories matches direct children only, so
                    // depth comes from the recursion below.
                    string[] Dir = Directory.GetDirectories(SourceDirectory, SearchPattern);
                    foreach (string dir in Dir)
                    {
                        if (Directory.Exists(dir))
                        {
                            UpdateMessage("Deleted direcory: " + dir, "green");

                            Directory.Delete(dir, true);
                        }
                    }

                    // Listed after the deletions above, so removed directories are not descended
                    // into.
                    string[] SubDirs = Directory.GetDirectories(SourceDirectory);
                    foreach (string dir in SubDirs)
                    {
                        string[] Dir1 = Directory.GetDirectories(dir, SearchPattern);
                        foreach (string dir1 in Dir1)
                        {
                            if (Directory.Exists(dir1))
                            {
                                Directory.Delete(dir1, true);
                                UpdateMessage("Deleted recursive directory: " + dir1, "green");
                            }
                        }
                        // For "bin" under "Proj", Proj\bin goes first, then Proj\App\bin here, and
                        // the recursion into Proj\App repeats this for its own children.
                        DeleteMatchingDirectories(dir, SearchPattern);
                    }
                }
            }
            catch (Exception e)
            {
                UpdateMessage(e.ToString() + " Error hy6", "red");
            }
        }

        private void btnConfigureMail_Click(object sender, RoutedEventArgs e)
        {
            MailConfiguration f = new MailConfiguration();
            f.ShowDialog();
        }

        /// <summary>
        /// Edits the selected backup set, or offers to create one when nothing is selected. Either
        /// way the list is reloaded from storage afterwards, unless the user declines the new set.
        /// </summary>
        private void btnOptions_Click(object sender, RoutedEventArgs e)
        {
            if (comboList.SelectedItem != null)
            {
                LoadOptions(comboList.SelectedValue.ToString());
            }
            else
            {
                WpfMessage.TopMostMessageBox("Make new Backupset?");
                if (!WpfMessage.isOkClicked)
                {
                    return;
                }

                WpfTray.Tools.Core.CopyBackup.OptionBackupSet f = new WpfTray.Tools.Core.CopyBackup.OptionBackupSet();
                f.ShowDialog();
            }
            LoadComboBox();
        }

        /// <summary>
        /// Reloads the sets and refills the combo box by name. Clearing the items also drops the
        /// current selection.
        /// </summary>
        void LoadComboBox()
        {
            backup.LoadBackupSets();
            comboList.Items.Clear();
            foreach (var element in backup.ListOfBackupSetInfo)
            {
                comboList.Items.Add(element.BackupName);
            }
        }

        /// <summary>
        /// Blanks the directory name boxes and fills the backup set list. Window_Loaded then writes
        /// its defaults over the blank boxes.
        /// </summary>
        void LoadBackupSets()
        {
            try
            {
                tbDelDir1.Text = "";
                tbDelDir2.Text = "";
                tbDelDir3.Text = "";
                tbDelDir4.Text = "";
                tbDelDir5.Text = "";

                tbDelDir1.Text = "";
                tbDelDir2.Text = "";
                LoadComboBox();
            }
            catch (Exception er)
            {
                UpdateMessage("Error nr4:" + er.Message, "red");
            }
        }

        /// <summary>
        /// Opens the editor for each set with that name.
        /// </summary>
        private void LoadOptions(string BackupName)
        {
            try
            {
                foreach (var element in backup.ListOfBackupSetInfo)
                {
                    if (element.BackupName == BackupName)
                    {
                        WpfTray.Tools.Core.CopyBackup.OptionBackupSet f = new WpfTray.Tools.Core.CopyBackup.OptionBackupSet(element);
                        f.ShowDialog();
                    }
                }
            }
            catch (Exception er)
            {
                UpdateMessage("Error r74:" + er.Message, "red");
            }
        }

        /// <summary>
        /// Reads the box's state, so it serves checking and unchecking alike. Encryption works on
        /// the zip, so without zipping it is both unchecked and disabled.
        /// </summary>
        private void checkBoxZip_Checked(object sender, RoutedEventArgs e)
        {
            if (checkBoxZip.IsChecked == true)
            {
                checkBoxEncrypt.IsEnabled = true;
            }
            else
            {
                checkBoxEncrypt.IsEnabled = false;
                checkBoxEncrypt.IsChecked = false;
            }
        }

        /// <summary>
        /// Asks for two folders and logs how their file lists differ. The same dialog is reused, so
        /// the second prompt starts from the first selection.
        /// </summary>
        private void btnFileCompare_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "Select the first folder";
                dialog.ShowDialog();
                string path1 = dialog.SelectedPath;
                dialog.Description = "Select the second folder";
                dialog.ShowDialog();
                string path2 = dialog.SelectedPath;
                if (string.IsNullOrWhiteSpace(path1) || string.IsNullOrWhiteSpace(path2))
                {
                    UpdateMessage("Comparing Folders was Canceled", "red");
                }
                else
                {
                    UpdateMessage("Comparing Folder:    " + path1 + "    To:    " + path2, "gray");
                    compareDirectories(path1, path2);
                }
            }
            catch (Exception er)
            {
                // An empty folder path makes DirectoryInfo throw with this text, which is shown as
                // a cancel.
                if (er.ToString().Contains("The path is not of a legal form"))
                {
                    UpdateMessage("Compare operation canceled", "gray");
                }
                else
                {
                    UpdateMessage("Error rn4:" + er.ToString(), "red");
                }
            }
        }

        /// <summary>
        /// Lists all files under each folder recursively and compares the two lists with
        /// FileCompare as the equality comparer. SequenceEqual needs the same count and order, so
        /// the lists can differ even when Except finds nothing missing on either side.
        /// </summary>
        private void compareDirectories(string pathA, string pathB)
        {
            System.IO.DirectoryInfo dirA = new System.IO.DirectoryInfo(@pathA);
            System.IO.DirectoryInfo dirB = new System.IO.DirectoryInfo(@pathB);

            IEnumerable<System.IO.FileInfo> list1 = dirA.GetFiles("*.*", System.IO.SearchOption.AllDirectories);
            IEnumerable<System.IO.FileInfo> list2 = dirB.GetFiles("*.*", System.IO.SearchOption.AllDirectories);

            //A custom file comparer
            FileCompare myFileCompare = new FileCompare();


            if (list1.SequenceEqual(list2, myFileCompare))
            {
                UpdateMessage("The two folders have same file names and sizes", "green");
            }
            else
            {
                UpdateMessage("The two folders have differences in file names or sizes", "red");
            }

            IEnumerable<FileInfo> queryFileList1 = from file in list1 select file;
            IEnumerable<FileInfo> queryFileList2 = from file in list2 select file;

            //Find the difference between list1 and list2
            IEnumerable<System.IO.FileInfo> differenceQuery1 = queryFileList1.Except(list2, myFileCompare);

            // Except yields the files of the first list with no equal in the second, each listed
            // once.
            UpdateMessage("The following files are in list1 but not list2:", "red");
            foreach (var v in differenceQuery1)
            {
                UpdateMessage(v.FullName + " " + v.Length.ToString() + " Bytes ", "lightblue");
            }

            //Find the difference between list2 and list1
            IEnumerable<FileInfo> differenceQuery2 = queryFileList2.Except(list1, myFileCompare);

            UpdateMessage("The following files are in list2 but not list1:", "red");
            foreach (var v in differenceQuery2)
            {
                UpdateMessage(v.FullName + " " + v.Length.ToString() + " Bytes ", "lightblue");
            }
        }

        /// <summary>
        /// Merges every .tmp file in a chosen folder; an empty string as the second argument makes
        /// MergeFile derive the name from the chunks.
        /// </summary>
        private void btnMerge_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Select folder where merged files reside";
            dialog.ShowDialog();
            string mergedFolder = dialog.SelectedPath;
            
            if (string.IsNullOrWhiteSpace(mergedFolder))
            {
                UpdateMessage("merged files were canceled", "red");
                return;
            }

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
            {
                MergeFile(mergedFolder, "");
            }));
        }

        /// <summary>
        /// Concatenates every .tmp file in the folder, in the order Directory.GetFiles returns
        /// them, into one file named from fileNameNo000x. It then deletes all the .tmp files and
        /// logs the merged size in whole megabytes. Decrypted chunks produce
        /// "Proj.DECRYPTED-MERGED.zip"; plain chunks produce "Proj.MERGED.zip".
        /// </summary>
        public bool MergeFile(string mergedFolder, string originalFilePath4Compare)
        {
            bool retval = false;
            string mergedFileName = "";

            try
            {
                string[] fileEntries = Directory.GetFiles(mergedFolder, "*.tmp");
                if (fileEntries.Count() == 0)
                {
                    UpdateMessage("There is no *.tmp file in this directory", "red");
                    return false;
                }

                // Merge alone takes the name from the chunks, as btnDecript_Click does.
                if (originalFilePath4Compare == "")
                {
                    // "Proj.00000-DECRYPTED.zip.tmp" becomes "Proj.00000.zip", and dropping its
                    // last 10 characters gives "Proj".
                    string chunkName = Path.GetFileName(fileEntries[0]).Replace("-DECRYPTED", "").Replace(".tmp", "");
                    fileNameNo000x = chunkName.Substring(0, chunkName.Length - 10);
                }

                FileStream Fs = null;
                string fileWritten = "";

                foreach (string file in fileEntries)
                {
                    this.UpdateMessage("Merging:  " + file + " AT: " + DateTime.Now.ToLocalTime(), "lightblue");
                    // For "Proj.00000-DECRYPTED.zip.tmp" the name is "Proj.00000-DECRYPTED.zip",
                    // so the field marks it as decrypted and ext becomes ".zip".
                    string name = Path.GetFileNameWithoutExtension(file);
                    string field = ".MERGED";
                    if (name.Contains("DECRYPTED"))
                    {
                        field = ".DECRYPTED-MERGED";
                    }
                    string ext = Path.GetExtension(name);
                    mergedFileName = mergedFolder + "\\" + fileNameNo000x + field + ext;

                    // fileNameNo000x does not change inside the loop, so the output stream is
                    // created once on the first chunk and every later chunk is appended to it.
                    if (!fileWritten.Equals(fileNameNo000x))
                    {
                        if (Fs != null)
                        {
                            Fs.Flush();
                            Fs.Close();

                        }
                        Fs = new System.IO.FileStream(mergedFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    }
                    int ReadByte = 0;

                    Byte[] buffer = new byte[1024];
                    // Copies the chunk in 1024-byte blocks.
                    FileStream FsChunk = new System.IO.FileStream(file, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read);
                    while ((ReadByte = FsChunk.Read(buffer, 0, 1024)) > 0)
                    {
                        Fs.Write(buffer, 0, ReadByte);
                    }
                    FsChunk.Close();
                    fileWritten = fileNameNo000x;
                }

                Fs.Close();
                this.UpdateMessage("Files have been merged and saved at location:  " + mergedFolder + " " + mergedFileName + " AT: " + DateTime.Now.ToLocalTime(), "green");

                // The chunks are deleted only after the merged file is closed.
                foreach (string file in fileEntries)
                {
                    File.Delete(file);
                    UpdateMessage("Deleting .tmp file after decrypt: " + file, "red");
                }

                if (System.IO.File.Exists(mergedFileName))
                {
                    // Drops the two oldest log lines before reporting the merged file.
                    this.rtbRespond.Document.Blocks.Remove(this.rtbRespond.Document.Blocks.FirstBlock);
                    this.rtbRespond.Document.Blocks.Remove(this.rtbRespond.Document.Blocks.FirstBlock);

                    FileInfo f = new FileInfo(mergedFileName);
                    // Integer division gives whole megabytes: 5,000,000 bytes shows as 4.
                    UpdateMessage("this is the decrypted file: " + mergedFileName + " size: " + (f.Length / 1024 / 1024), "lightgreen");
                }
                else
                {
                    UpdateMessage("you got some error: ", "lightgreen");
                }
            }
            catch (Exception er)
            {
                UpdateMessage("Error rv4:" + er.ToString(), "red");
            }

            return retval;
        }
        /// <summary>
        /// Opens the chosen file into the fs field and splits it into the number of parts chosen in
        /// SplitToNumber.
        /// </summary>
        private void btnSplit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                openFileDialog1.Filter = "Rar files|*.rar|Zip files|*.zip|All files (*.*)|*.*";
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.Title = "Select a file";
                if (openFileDialog1.ShowDialog() == false)
                    return;
                string splitFilePath = openFileDialog1.FileName;
                UpdateMessage("Splitting file: " + splitFilePath, "gray");
                fs = new FileStream(splitFilePath, FileMode.Open, FileAccess.Read);
                int size = (int)((fs.Length) / 1024);
                string fileName = Path.GetFileName(splitFilePath);


                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                {
                    SplitFile(splitFilePath, Convert.ToInt16(SplitToNumber.Text));
                }));
            }
            catch (Exception error)
            {
                UpdateMessage("Error r54:" + error.ToString(), "red");
            }
        }


        /// <summary>
        /// Cuts the file into numberOfFiles chunks of ceil(length / numberOfFiles) bytes each,
        /// named with a five-digit index before the extension. A 10-byte "Proj.zip" split three
        /// ways gives "Proj.00000.zip.tmp", "Proj.00001.zip.tmp" and "Proj.00002.zip.tmp" of 4, 4
        /// and 2 bytes.
        /// </summary>
        public bool SplitFile(string SourceFile, int numberOfFiles)
        {
            bool retval = false;

            try
            {
                FileStream FsSource = new System.IO.FileStream(SourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                int chunkSize = (int)Math.Ceiling((double)FsSource.Length / numberOfFiles);
                for (int i = 0; i < numberOfFiles; i++)
                {
                    string nameNoExt = Path.GetFileNameWithoutExtension(SourceFile);
                    string ext = Path.GetExtension(SourceFile);
                    // The chunk file is created before any data is read, so a source shorter than
                    // the part count still yields numberOfFiles files, the surplus ones empty.
                    System.IO.FileStream FsDest = new System.IO.FileStream(Path.GetDirectoryName(SourceFile) + "\\" + nameNoExt + "." + i.ToString().PadLeft(5, '0') + ext + ".tmp", System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    string FilePath = Path.GetDirectoryName(SourceFile);

                    int ReadByte = 0;
                    byte[] buffer = new byte[chunkSize];
                    // A single Read fills each chunk; the log line shows a three-digit index.
                    if ((ReadByte = FsSource.Read(buffer, 0, chunkSize)) > 0)
                    {
                        FsDest.Write(buffer, 0, ReadByte);
                        string msg = nameNoExt + "." + i.ToString().PadLeft(3, '0') + ext;
                        UpdateMessage(msg + ".tmp", "green");
                    }
                    FsDest.Close();
                }

                FsSource.Close();
                UpdateMessage("Splitting files has finished", "green");
            }
            catch (Exception error)
            {
                UpdateMessage("Error b74:" + error.ToString(), "red");
            }

            return retval;
        }

        /// <summary>
        /// Zips the chosen folder into a .zip beside it, so "D:\Work\Proj" becomes
        /// "D:\Work\Proj.zip". It then logs the folder's size in bytes. A cancelled dialog leaves
        /// an empty path, so setting the current directory throws and the error is logged.
        /// </summary>
        private void btnZipDirectory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog();

                dialog.Description = "Select the folder you want to zip";
                dialog.ShowDialog();
                // Setting Environment.CurrentDirectory changes the current directory of the whole
                // process.
                zipFolder = dialog.SelectedPath;
                Environment.CurrentDirectory = zipFolder;
                string path = Directory.GetCurrentDirectory();
                zippedFilePath = path + ".zip";
                UpdateMessage("Starting to zip the directory to: " + zippedFilePath + " the program might freeze, please wait", "green");

                // Runs directly on the UI thread, so the window stays busy while zipping.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                {
                    System.IO.Compression.ZipFile.CreateFromDirectory(zipFolder, zippedFilePath);
                }));

                DirectoryInfo dif = new DirectoryInfo(zipFolder);
                UpdateMessage("Finished Zipping: " + zippedFilePath + "  Dir size was: " + DirSize(dif), "green");

            }
            catch (Exception error)
            {
                UpdateMessage("Error r72:" + error.ToString(), "red");
            }
        }
        /// <summary>
        /// Folder chosen in btnZipDirectory_Click.
        /// </summary>
        string zipFolder;

        /// <summary>
        /// Extracts a chosen zip into a chosen folder. The archive is opened in update mode, which
        /// needs write access to the zip file.
        /// </summary>
        private void btnExtractZip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                openFileDialog1.Filter = "Rar files|*.rar|Zip files|*.zip|All files (*.*)|*.*";
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.Title = "Select a Zip file";
                if (openFileDialog1.ShowDialog() == false)
                    return;
                string zipPath = openFileDialog1.FileName;
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "Select the destination folder to extract the files there";
                dialog.ShowDialog();
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)(() =>
                {
                    string extractPath = dialog.SelectedPath;
                    using (FileStream zipToOpen = new FileStream(zipPath, FileMode.Open))
                    {
                        using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
                        {
                            // This overload stops with an exception when a file it would write
                            // already exists.
                            archive.ExtractToDirectory(extractPath);
                        }
                    }
                }));

                UpdateMessage("Finished Extracting: " + zipPath, "green");
            }
            catch (Exception error)
            {
                UpdateMessage("Error r74:" + error.ToString(), "red");
            }
        }
    }
}
