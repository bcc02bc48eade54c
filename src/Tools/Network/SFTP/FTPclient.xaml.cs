/*
 * A WPF window that works as an FTP client. Window_Loaded and btnApply_Click copy the connection
 * settings between the saved user config, the text boxes and private fields, and every
 * FtpUploadCom call reads those fields. A refresh lists the remote folder, parses each listing
 * line into an ftpFile, and binds the result to the remote list. Uploads and downloads move
 * entries into itemsQueue and start one thread-pool worker each; the worker waits on a static
 * two-slot semaphore and starts the transfer through an async delegate. The delegate's callback
 * moves the matching entries to itemsFinished on the UI thread and frees the slot. Folder
 * navigation edits the path in txtServerIP, then calls apply and refresh in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Tools.Core;
using WellaDor;
using Tools.Network.SFTP;
using Application = System.Windows.Application;

namespace Tools.Network.SFTP
{
    public partial class FTPclient : Window
    {
        /// <summary>
        /// The field is static, so the two slots are shared by every FTPclient window in the
        /// process. A slot is taken in RunUploadFiles or RunDownloadFiles and is given back in the
        /// matching callback's finally block.
        /// </summary>
        static Semaphore semaphore = new Semaphore(2, 2); // Limit to 2 concurrent transfers

        /// <summary>
        /// These are the lists bound to the four list views. Local files wait in itemsLocal,
        /// transfers in both directions share itemsQueue, and completed ones go to itemsFinished.
        /// </summary>
        List<ftpFile> itemsLocal = new List<ftpFile>();
        List<ftpFile> itemsRemote = new List<ftpFile>();
        List<ftpFile> itemsQueue = new List<ftpFile>();
        List<ftpFile> itemsFinished = new List<ftpFile>();

        /// <summary>
        /// The connection settings used for every FtpUploadCom call. Window_Loaded and
        /// btnApply_Click fill them, and worker threads read them when a transfer starts.
        /// </summary>
        private string FtpServerIP;
        private string FtpUsername;
        private string FtpPassword;
        private bool FTPisSSL = false;

        /// <summary>
        /// The base directory text with "downloads" appended. RunDownloadFiles and
        /// menuOpenDownloadDir_Click create the folder when it is missing.
        /// </summary>
        string downloadPath = AppDomain.CurrentDomain.BaseDirectory + "downloads";

        /// <summary>
        /// Passed to GetFilesDetailList on every refresh. Nothing here sets it to false.
        /// </summary>
        private bool WithDetails = true;
        private string DIRname;


        public FTPclient()
        {
            InitializeComponent();

            // The handlers are attached to events on the FtpUploadCom type itself, not on an
            // instance. Both handlers have empty bodies, so raising these events changes nothing
            // in this window.
            FtpUploadCom.UploadThreadEvent += runUploadFinished;
            FtpUploadCom.DownloadThreadEvent += runDownloadFinished;

        }


        private void runUploadFinished(object filePath)
        {

        }


        private void runDownloadFinished(object filePath)
        {

        }


        /// <summary>
        /// Each chained assignment writes the control value to the config and to the field in one
        /// step, and Save then persists it. Navigation calls this with null arguments so that the
        /// new path is in FtpServerIP before the refresh reads it.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            FtpServerIP = FileSearcher.UserConfig.Data.serverIP = txtServerIP.Text;
            FtpUsername = FileSearcher.UserConfig.Data.ftpUser = txtUserName.Text;
            FtpPassword = FileSearcher.UserConfig.Data.ftpPass = txtPass.Password;
            FTPisSSL = FileSearcher.UserConfig.Data.IsftpSSH = (bool)chekcboxSSL.IsChecked;
            FileSearcher.UserConfig.Save();
        }


        /// <summary>
        /// Load runs first so that the fields, the controls and the title all take the saved
        /// values.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           FileSearcher.UserConfig.Load();
            FtpServerIP = txtServerIP.Text = FileSearcher.UserConfig.Data.serverIP;
            Title = "Ftp:" + FtpServerIP;
            FtpUsername = txtUserName.Text = FileSearcher.UserConfig.Data.ftpUser;
            FtpPassword = txtPass.Password = FileSearcher.UserConfig.Data.ftpPass;
            chekcboxSSL.IsChecked = FTPisSSL = FileSearcher.UserConfig.Data.IsftpSSH;
        }


        /// <summary>
        /// Lists the current remote folder and rebuilds itemsRemote from the lines returned. When
        /// isCalculateSize is set, it also totals the sizes, reports the count and size once, then clears
        /// the flag.
        /// </summary>
        private void btnRefreshServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is disabled for the whole run and turned back on in finally,
                // whichever way the method exits.
                btnRefreshServer.IsEnabled = false;

               

                string[] filenames = { };

                // Invoke waits for the delegate to finish, so filenames is filled before the
                // checks below read it. The listing is fetched with the current fields, so a path
                // change must go through btnApply_Click first.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                {
            FtpUploadCom ftp = new FtpUploadCom("", FtpServerIP, FtpUsername, FtpPassword, FTPisSSL);

                    filenames = ftp.GetFilesDetailList(WithDetails);

                }));


                // The first line is checked for known error text before any parsing. On a match a
                // message is shown and itemsRemote keeps its old content. If filenames is empty,
                // indexing it throws, and the catch shows a report instead.
                if (filenames[0].ToLower().Contains("not logged in"))
                {
                    WpfWindow.ShowCrashReport("not logged in","FTP message");
					return;
                }

                // 550, 534 and 227 are standard FTP reply codes, used here to choose the message.
                // Only the 550 case also colours the path box, to point at the path.
                if (filenames[0].Contains("550"))
                {
                    WpfWindow.ShowCrashReport("File Unabalable - Check Path", "FTP message");
                    txtServerIP.Background = new SolidColorBrush(Colors.Tomato);
					return;
                }

                if (filenames[0].Contains("534"))
                {
                    WpfWindow.ShowCrashReport("Policy requires SSL", "FTP message");
					return;
                }


                if (filenames[0].Contains("227"))
                {
                    WpfWindow.ShowCrashReport("ports SSL/FTP are closed","FTP message");
					return;
                }

                if (filenames[0].Contains("the operation has timed out"))
                {
                    WpfWindow.ShowCrashReport("The operation has timed out", "FTP message");
					return;
                }

                if (filenames[0].ToLower().Contains("object reference not set"))
                {
                    WpfWindow.ShowCrashReport(filenames[0], "FTP message");
					return;
                }


                // An empty first line means an empty folder, so the list stays cleared and the
                // view is bound to an empty list.
                itemsRemote.Clear();
                long dirByteCounter = 0;
                if (string.IsNullOrWhiteSpace(filenames[0]))
                {
                    itemsRemote.Clear();
                }
                else //fill it
                {
                    foreach (string path in filenames)
                    {
                        char[] splitChar = { ' ', '\t' };

                        // Columns are split on runs of spaces or tabs. Items[0] is the date,
                        // Items[1] the time, and Items[2] the size or <DIR>. A line with fewer
                        // than three columns throws here and goes to the catch.
                        string[] Items = path.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                        // This holds the three columns in reverse order. Only filedata[2], the
                        // date, is read below.
                        string[] filedata = {Items[2], Items[1], Items[0]};

                        // The name is the rest of the line after the third column (the size or
                        // <DIR>), whatever the server's padding; spaces inside the name stay.
                        string filename = path.Substring(path.IndexOf(Items[2], path.IndexOf(Items[1]) + Items[1].Length) + Items[2].Length).TrimStart();

                        // Only file sizes are added up; <DIR> rows add nothing. For example, rows
                        // of 100 and 250 bytes plus one folder give 350 bytes, while the count
                        // reported below is 3, because folders are counted too.
                        if (isCalculateSize && Items[2] != "<DIR>")
                        {
                            dirByteCounter = dirByteCounter + Convert.ToInt64(Items[2]);
                        }
                        

                        itemsRemote.Add(new ftpFile
                                 {
                                     Name = filename,
                                     size = Items[2],
                                     date = filedata[2],
                                     hour = Items[1],
                                     DoingWhat = ftpFile.ProcedureType.nothing
                                 });
                    }
                }

                listViewRemote.ItemsSource = itemsRemote;

                // The flag is cleared only after a successful parse. If an error message returns
                // early above, the flag stays set and the next refresh reports the totals.
                if (isCalculateSize)
                {

                    int count = itemsRemote.Count;

                    updateProgress(count.ToString() + " remote items with total size: " + dirByteCounter.ToString() + " bytes");

                    isCalculateSize = false;
                }

                
                listViewRemote.Items.Refresh();


            }
            catch (Exception ex)
            {
                // Any parse failure, such as a size column that is not a number while totals are
                // being calculated, ends here. In that case itemsRemote may hold only the rows
                // added before the failure.
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fx8:");
            }
            finally
            {
                btnRefreshServer.IsEnabled = true;
            }

        }


        #region FTP upload & Download

        /// <summary>
        /// With UpdateSubItemOnly set, the row at ItemNumberForUpdate is replaced by the filename
        /// string. Otherwise listViewItem is appended.
        /// </summary>
        public void listViewServerItemsAdd(ListViewItem listViewItem, bool UpdateSubItemOnly, int ItemNumberForUpdate, string filename)
        {
            try
            {
                if (UpdateSubItemOnly)
                {
                    listViewRemote.Items[ItemNumberForUpdate] = filename;
                }
                else
                {
                    listViewRemote.Items.Add(listViewItem);
                }
            }
            catch (Exception ex)
            {
                // An index outside the list is matched by the exception text and ignored without a
                // message. Every other exception is reported.
                if (ex.ToString().Contains("ArgumentOutOfRangeException"))
                    return;

                WpfWindow.ShowCrashReport(ex.ToString(), "Error fz8:");
            }
        }


        /// <summary>
        /// Set by btnCalculate_Click and read and cleared by the refresh handler.
        /// </summary>
        bool isCalculateSize = false;


        /// <summary>
        /// These signatures match FtpUploadCom.Upload and Download, so that BeginInvoke can run
        /// them and the callbacks can get the returned text through EndInvoke.
        /// </summary>
        private delegate string SendFtpDelegate(string fileName);
        private delegate string GetFtpDelegate(string filePath, string fileName);


        #endregion


        #region Context Menus

        private void listViewRemote_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listViewRemote.Items.Count < 1 || listViewRemote.SelectedValue == null)
                return;

            // The row's text form is tested for <DIR>. Its part before the first comma is taken as
            // the folder name and appended to the path with "/".
            if (listViewRemote.SelectedValue.ToString().Contains("<DIR>"))
            {
                DIRname = listViewRemote.SelectedValue.ToString().Split(',')[0];
                txtServerIP.Text = txtServerIP.Text + "/" + DIRname;

                Title = "Ftp:" + txtServerIP.Text;
                // Apply must run before refresh, because the refresh lists the path held in
                // FtpServerIP. This also saves the new path to the config.
                btnApply_Click(null, null);
                btnRefreshServer_Click(null, null);

            }

        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            string dirPath = string.Empty;

            dirPath = txtServerIP.Text.TrimEnd();


            // This returns null when the path is at a root, which has no folder above it.
            string parentDirectory = Path.GetDirectoryName(dirPath);
            if (parentDirectory == null)
                return;
            // GetDirectoryName can return the parent with backslashes. They are turned back into
            // "/" before the path is shown and used.
            parentDirectory = parentDirectory.Replace("\\", "/");
            txtServerIP.Text = parentDirectory;

            Title = "Ftp:" + parentDirectory;

            // The same apply-then-refresh order as a double click, so that the parent path is
            // stored before it is listed.
            btnApply_Click(null, null);
            btnRefreshServer_Click(null, null);
        }
        #endregion


        #region Move Files

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Multiselect = true;
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == true)
                {
                    foreach (var path in dlg.FileNames)
                    {
                        FileInfo fileDate = new FileInfo(path);
                        // Date and hour are the first two space-separated parts of the last-access
                        // time text in the current culture. If that text has no space, temp[1]
                        // throws into the catch.
                        string[] temp = fileDate.LastAccessTimeUtc.ToString().Split(' ');
                        string[] filedata = {Path.GetFileName(path), fileDate.Length.ToString(), temp[0], temp[1], path};

                        // Entries are appended without a duplicate check, so picking the same file
                        // again adds a second entry.
                        itemsLocal.Add(new ftpFile
                                 {
                                     Name = filedata[0],
                                     size = filedata[1],
                                     date = filedata[2],
                                     hour = filedata[3],
                                     fullPath = filedata[4],
                                     DoingWhat = ftpFile.ProcedureType.nothing
                                 });

                    }
                    listViewLocal.ItemsSource = itemsLocal;
                    listViewLocal.Items.Refresh();
                    listViewLocal.Focus();
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fv8:");
            }
        }
        #endregion




        /// <summary>
        /// Moves the selected local items into the queue as Uploading. It then starts one worker
        /// for each of them.
        /// </summary>
        private void menuUpload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IList items = listViewLocal.SelectedItems;

                if (items.Count == 0)
                    return;
                // Only the items queued by this click get a worker; earlier ones already have one.
                ftpFile[] added = items.Cast<ftpFile>().ToArray();

                // Each selected entry leaves itemsLocal and joins the shared queue marked
                // Uploading, which the callback later matches on.
                foreach (ftpFile item in items)
                {
                    itemsLocal.Remove(item);
                    item.DoingWhat = ftpFile.ProcedureType.Uploading;
                    itemsQueue.Add(item);
                }

                listViewLocal.ItemsSource = itemsLocal;
                listViewQueue.ItemsSource = itemsQueue;
                listViewLocal.Items.Refresh();
                listViewQueue.Items.Refresh();

                foreach (var item in added)
                {
                    if (item.DoingWhat == ftpFile.ProcedureType.Uploading)
                    {
                        // The worker gets the full local path, and that path is what Upload
                        // returns for the callback to match against queue names.
                        ThreadPool.QueueUserWorkItem(RunUploadFiles, item.fullPath);
                        updateProgress("uploading: " + item.fullPath);
                    }
                }

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fz8:");
            }
        }


        /// <summary>
        /// This runs on the thread that finished the async Upload, not on the UI thread. If the
        /// returned text contains "error" in any case, it is shown and the method returns, while
        /// finally still frees the slot.
        /// </summary>
        public void CallBackMethodUpload(IAsyncResult result)
        {

            try
            {
                SendFtpDelegate del = (SendFtpDelegate)result.AsyncState;
                string filePath = del.EndInvoke(result);


                if (filePath.ToLower().Contains("error"))
                {
                    updateProgress(filePath);
                   return;
                }

                updateProgress("Finished uploading: " + filePath);

                // The queue lists are changed on the UI thread, which also reads and changes them.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                {
                    var matched = new List<ftpFile>();

                    foreach (var item in itemsQueue)
                    {
                        // An entry matches when its name occurs anywhere in the returned path. For
                        // example, an entry named report.txt matches a returned
                        // C:\data\report.txt.
                        if (filePath.Contains(item.Name))
                            matched.Add(item);
                    }

                    // Matches are collected first and moved afterwards, because removing from
                    // itemsQueue while enumerating it would throw.
                    foreach (var item in matched)
                    {
                        itemsQueue.Remove(item);
                        item.DoingWhat = ftpFile.ProcedureType.Upload_Finished;
                        itemsFinished.Add(item);
                    }

                    listViewQueue.ItemsSource = itemsQueue;
                    listViewFinished.ItemsSource = itemsFinished;
                    listViewQueue.Items.Refresh();
                    listViewFinished.Items.Refresh();
                    Task.Run(() => { Thread.Sleep(3000); });

                    // The remote list is relisted so that the uploaded file appears. This runs
                    // inside the UI-thread delegate that the callback waits on.
                    btnRefreshServer_Click(null, null);

                }));
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error f09:");
            }
            finally
            {
                semaphore.Release();
            }


        }
        /// <summary>
        /// Invoke lets workers and callbacks call this from any thread. The caller waits until the
        /// label and the title show the message.
        /// </summary>
        private void updateProgress(string message)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
           {
                lblUpdateProgress.Content = message;
                Title = "Ftp download: " + message;
                  }));
        }

        /// <summary>
        /// Builds the status text from the percentage and the file name, for example "42% name".
        /// </summary>
        private void uploadProgressChanged(object sender, FtpUploadCom.SendingProgressEventArgs e)
        {
            updateProgress(e.ActualPercentage + "% " + e.actualFileName);

        }


        /// <summary>
        /// Runs on a thread-pool thread. WaitOne blocks it while two transfers hold slots, so a
        /// third queued upload waits here until a callback releases one.
        /// </summary>
        private void RunUploadFiles(object filePath)
        {
            try
            {
                semaphore.WaitOne(); // Wait for a slot in the semaphore

                // A new FtpUploadCom is built for each file from the connection fields as they are
                // when the worker starts.
                FtpUploadCom uploadCommand = new FtpUploadCom(filePath.ToString(), FtpServerIP, FtpUsername, FtpPassword, FTPisSSL);

                uploadCommand.FtpProgress += uploadProgressChanged;
                SendFtpDelegate uploadDelegate = new SendFtpDelegate(uploadCommand.Upload);

                // The delegate itself is passed as the async state, so that the callback can cast
                // it back and call EndInvoke.
                uploadDelegate.BeginInvoke(filePath.ToString(), CallBackMethodUpload, uploadDelegate);
            }
            catch (Exception ex)
            {
                // The transfer never started, so its callback will not release the slot.
                semaphore.Release();
                WpfWindow.ShowCrashReport(ex.ToString(), "Error du5:");
            }
        }


        #region Download
        private void menuDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IList items = listViewRemote.SelectedItems;

                if (items.Count == 0)
                    return;
                // Only the items queued by this click get a worker; earlier ones already have one.
                ftpFile[] added = items.Cast<ftpFile>().ToArray();

                // Unlike an upload, the entry stays in itemsRemote as well as joining the queue.
                foreach (ftpFile item in items)
                {
                    item.DoingWhat = ftpFile.ProcedureType.Downloading;
                    itemsQueue.Add(item);
                }

                listViewQueue.ItemsSource = itemsQueue;

                listViewQueue.Items.Refresh();

                foreach (var item in added)
                {
                    if (item.DoingWhat == ftpFile.ProcedureType.Downloading)
                    {
                        // The worker gets only the remote name, which is combined with the current
                        // remote path inside FtpUploadCom.
                        ThreadPool.QueueUserWorkItem(RunDownloadFiles, item.Name);
                        updateProgress("downloading: " + item.Name);
                    }
                }
 
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error df5:");
            }
        }


        private void RunDownloadFiles(object file)
        {

            try
            {
                semaphore.WaitOne(); // Wait for a slot in the semaphore

                // Same slot rule as uploads. The download waits here until fewer than two
                // transfers are running.
                FtpUploadCom uploadCommand = new FtpUploadCom(file.ToString(), FtpServerIP, FtpUsername, FtpPassword, FTPisSSL);

                uploadCommand.FtpProgressDownload += downloadProgressChanged;
                GetFtpDelegate uploadDelegate = new GetFtpDelegate(uploadCommand.Download);

                // Perform actual download on a new thread
                if (!Directory.Exists(downloadPath))
                    Directory.CreateDirectory(downloadPath);

                // Download receives the local folder and the remote name, and its returned text
                // goes to CallBackMethodDownload.
                uploadDelegate.BeginInvoke(downloadPath, file.ToString(), CallBackMethodDownload, uploadDelegate);

            }
            catch (Exception ex)
            {
                // The transfer never started, so its callback will not release the slot.
                semaphore.Release();
                WpfWindow.ShowCrashReport(ex.ToString(), "Error do5:");
            }
        }

        public void CallBackMethodDownload(IAsyncResult result)
        {
            try
            {
                GetFtpDelegate del = (GetFtpDelegate)result.AsyncState;
                string filePath = del.EndInvoke(result);


                // Error text is shown with its own prefix. The slot is still released in finally,
                // and the entry stays in the queue.
                if (filePath.ToLower().Contains("error"))
                {
                    updateProgress("Error frr:" + filePath);
                    return;
                }

                updateProgress("Finished downloading: " + filePath);

                // The queue lists are changed on the UI thread, which also reads and changes them.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                {
                    var matched = new List<ftpFile>();

                    foreach (var item in itemsQueue)
                    {
                        // Same substring matching and two-step move as the upload callback. Unlike
                        // uploads, no remote refresh follows.
                        if (filePath.Contains(item.Name))
                            matched.Add(item);
                    }

                    foreach (var item in matched)
                    {
                        itemsQueue.Remove(item);
                        item.DoingWhat = ftpFile.ProcedureType.Download_Finished;
                        itemsFinished.Add(item);
                    }

                    listViewQueue.ItemsSource = itemsQueue;
                    listViewFinished.ItemsSource = itemsFinished;
                    listViewQueue.Items.Refresh();
                    listViewFinished.Items.Refresh();

                }));

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error f89:");
            }
            finally
            {
                // This releases the slot taken in RunDownloadFiles, whether the download
                // succeeded, failed or threw.
                semaphore.Release();
            }

        }

        /// <summary>
        /// Builds the status text as the percentage followed by the file name.
        /// </summary>
        private void downloadProgressChanged(object sender, FtpUploadCom.GettingProgressEventArgs e)
        {
            updateProgress(e.ActualPercentage + "  " + e.actualFileName);
        }

        #endregion



        /// <summary>
        /// The dialog is modal. An empty or whitespace answer cancels, and otherwise the folder is
        /// made under the current path and the list is refreshed.
        /// </summary>
        private void menuAddNewDir_Click(object sender, RoutedEventArgs e)
        {
            InputDialogBox dlg = new InputDialogBox();
            dlg.ShowDialog();

            if (string.IsNullOrWhiteSpace(dlg.txtResponse.Text))
                return;

            FtpUploadCom ftp = new FtpUploadCom("", FtpServerIP, FtpUsername, FtpPassword, FTPisSSL);

            ftp.MakeDir(dlg.txtResponse.Text);

            btnRefreshServer_Click(null, null);
        }


        private void menuClearQueue_Click(object sender, RoutedEventArgs e)
        {
            // A new list replaces the old one. Transfers already started keep running, but their
            // callbacks search this new list, so their entries never reach itemsFinished.
            itemsQueue = new List<ftpFile>();
            listViewQueue.ItemsSource = itemsQueue;
            listViewQueue.Items.Refresh();
        
    }

    /// <summary>
    /// This replaces itemsFinished with a new empty list, so entries moved there later start from
    /// an empty view.
    /// </summary>
    private void menuClearFinishedQueue_Click(object sender, RoutedEventArgs e)
        {
            itemsFinished = new List<ftpFile>();
            listViewFinished.ItemsSource = itemsFinished;
            listViewFinished.Items.Refresh();
        }

        private void menuOpenDownloadDir_Click(object sender, RoutedEventArgs e)
        {
            // Downloads create the folder; before any download it is made here, empty.
            Directory.CreateDirectory(downloadPath);
            // Starts the folder path through Process.Start.
            Process.Start(downloadPath);
        }

        /// <summary>
        /// Only the field changes. The config keeps the old value until Apply is clicked.
        /// </summary>
        private void chekcboxSSL_Checked(object sender, RoutedEventArgs e)
        {
            FTPisSSL = (bool)chekcboxSSL.IsChecked;
        }

        /// <summary>
        /// The typed path is used without saving it. The flag makes the next parse add up the file
        /// sizes and report the count and total once.
        /// </summary>
        private void btnCalculate_Click(object sender, RoutedEventArgs e)
        {
            updateProgress("Calculating Backup Files..\nPlease Wait");

            FtpServerIP = txtServerIP.Text;
            isCalculateSize = true;
            btnRefreshServer_Click(null, null);
        }

        /// <summary>
        /// Delete starts the same confirm-and-delete path as the menu. Every key, Delete or not, is
        /// then marked handled here.
        /// </summary>
        private void listViewRemote_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Handled) return;

            if (e.Key == System.Windows.Input.Key.Delete)
            {
                menuDeleteFromServer_Click(null, null);
            }

            e.Handled = true;
        }

        private void btnClearFinished_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the view is unbound, and itemsFinished keeps its entries. The next finished
                // transfer binds the list again, and the old entries show once more.
                listViewFinished.ItemsSource = null;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error pz1:");
            }
        }

        /// <summary>
        /// The old name is the selected row's Name. If nothing is selected, SelectedItem is null and
        /// the call throws into the catch.
        /// </summary>
        private void menuRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // More than one selected row stops here. No selection passes this check and fails
                // at the cast below.
                if (listViewRemote.SelectedItems.Count > 1)
                {
                    WpfWindow.ShowCrashReport("Choose only one file..", "");
                    return;
                }

                string selectedText =
                    ((ftpFile)listViewRemote.SelectedItem).Name;

                InputDialogBox dlg = new InputDialogBox();
                dlg.txtResponse.Text = selectedText;
                dlg.ShowDialog();

                if (string.IsNullOrWhiteSpace(dlg.txtResponse.Text))
                    return;

                FtpUploadCom ftp = new FtpUploadCom("", FtpServerIP, FtpUsername, FtpPassword, FTPisSSL);

                // The dialog starts with the old name. An answer equal to it still sends a rename,
                // and only an empty answer cancels.
                ftp.Rename(selectedText, dlg.txtResponse.Text);

                btnRefreshServer_Click(null, null);


            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error lz1:");
            }
        }

        private void menuDeleteFromServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The answer is read from the static WpfMessage.isOkClicked after the box closes.
                WpfMessage.TopMostMessageBox("Delete selected files/directories permanently from remote FTP server?", true, false);


                if (!WpfMessage.isOkClicked) return;



                IList items = listViewRemote.SelectedItems;

                if (items.Count == 0)
                    return;

                foreach (ftpFile item in items)
                {
                   bool isFile = true;
                    // A row whose size column is <DIR> is deleted as a folder.
                    if (item.size.Contains("<DIR>"))
                    {
                        isFile = false;
                    }

                    FtpUploadCom ftp = new FtpUploadCom("", FtpServerIP, FtpUsername, FtpPassword, FTPisSSL);

                    if (isFile)
                    {
                        ftp.DeleteFtpFile(item.Name, isFile);
                    }
                    else
                    {
                        // For folders, only the part of the name before the first comma is sent.
                        ftp.DeleteFtpFile(item.Name.Split(',')[0], isFile);
                    }

                }

                // This runs once after all deletes. If one delete throws, the remaining items are
                // skipped and the catch reports the error without a refresh.
                btnRefreshServer_Click(null, null);


            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error lb1:");
            }
        }
    }
}
