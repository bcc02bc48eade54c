/*
 * Runs a two-pane file browser window: a tree of ready drives whose folders load on first
 * expansion, and a list of the selected folder's files that can be sorted, filtered, opened,
 * renamed, deleted, copied, cut and pasted. Selecting a tree node rebuilds SelectedDirPath from
 * the node's ancestors, and refreshListFiles reloads the list into fileItemObserv and sorts it
 * newest first. Copy and cut store the selected paths in file_list. Paste then copies them one at
 * a time on a single BackgroundWorker, and Worker_completed starts the next file, so Source, Dest,
 * countFiles and isDoNothing are shared between the UI thread and each copy. A WMI watcher, Win32
 * device calls for ejecting a drive, and events from the image viewer, video and CopyBackup
 * windows feed into the title bar and the file list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Tools.Core;
using Tools.Core.FileExplorer;
using Tools.Media.imageViewer;
using WpfTray.Media;
using WpfTray.Tools.CopyBackup;

namespace WPF_Explorer_Tree
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// Win32 constants for CreateFile and DeviceIoControl, used by EjectDrive to open a volume
        /// and ask it to eject its media.
        /// </summary>
        private const int OPEN_EXISTING = 3;
        private const uint GENERIC_READ = 2147483648u;
        private const uint GENERIC_WRITE = 1073741824u;
        private const uint IOCTL_STORAGE_EJECT_MEDIA = 2967560u;

        /// <summary>
        /// kernel32 entry points called by EjectDrive. P/Invoke does not throw on a Win32 failure,
        /// so EjectDrive tests the returned handle and the returned int itself.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "CloseHandle")]
        private static extern int CloseHandle(IntPtr handle);

        [DllImport("kernel32", EntryPoint = "DeviceIoControl")]
        private static extern int DeviceIoControl(IntPtr deviceHandle, uint ioControlCode, IntPtr inBuffer, int inBufferSize, IntPtr outBuffer, int outBufferSize, ref int bytesReturned, IntPtr overlapped);

        [DllImport("kernel32", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFile(string filename, uint desiredAccess, uint shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

        // For using the DispatcherTimer
        BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Ticks once a second to refresh lblClock; Window_Loaded starts it.
        /// </summary>
        DispatcherTimer tmrClock = new DispatcherTimer();

        /// <summary>
        /// Rebuilt for each ready drive in Window_Loaded. It holds only that drive's single
        /// description, which becomes the tree item's tooltip.
        /// </summary>
        List<LogicDriveDescription> _LogicDriveDescriptionList;

        /// <summary>
        /// Chooses how loadFile opens a picture: mspaint sends it to Paint, and any other value
        /// opens it in the SeeImage viewer. Files that are not pictures ignore it.
        /// </summary>
        enum fileType
        {
            mspaint,
            copyBackup,
            seeImage,
            none
        }

        public Window1()
        {
            InitializeComponent();

            AddKeyEvents();

            // WMI watcher for device-change events. Its EventArrived handler runs off the UI
            // thread, so c_ThresholdReached goes through the dispatcher before it touches Title.
            ManagementEventWatcher watcher = new ManagementEventWatcher();
            WqlEventQuery query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            watcher.EventArrived += new EventArrivedEventHandler(c_ThresholdReached);
            watcher.Query = query;
            watcher.Start();

            // WPF Image Viewer
            SeeImage.closeButtonClicked += new EventHandler(runEvent);
            // When the image viewer or the video window reports a deletion, processCompleted
            // reloads the current folder so the deleted file leaves the list.
            SeeImage.processCompleted += new EventHandler<ProcessEventArgs>(processCompleted);

            // WPF video
            video.processCompleted += new EventHandler<ProcessEventArgs>(processCompleted);
            // CopyBackup raises this static event once a file is encrypted; the handler reloads
            // the folder so the new .enf file shows up.
            CopyBackup.processCompletedBackup += new EventHandler<ProcessEventArgsCopyBackup>(processCompletedBackup);


            // These are here for the background worker.
            worker.WorkerSupportsCancellation = true;
            // One worker serves every file of a paste. DoWork copies the current Source to Dest,
            // ProgressChanged drives progressCopy on the UI thread, and the completed handler
            // picks the next file and restarts the same worker.
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += Worker_ProgressChanged;
            worker.DoWork += Worker_DoWork;
            worker.RunWorkerCompleted += Worker_completed;

            // Under one day, TimeSpan text is hours:minutes:seconds, so the part before the first
            // colon is the hour count. For 5 h 12 min it reads "05", and the label shows "Uptime:
            // 05 hours".
            lblUptime.Content = "Uptime: " + UpTime.ToString().Split(':')[0] + " hours";
            ((INotifyCollectionChanged)listBoxFiles.Items).CollectionChanged += ListBox_CollectionChanged;
        }

        private void ListBox_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Reads the Windows "System Up Time" counter in seconds and converts it to a TimeSpan. The
        /// counter is disposed after each read, so every access opens a new one.
        /// </summary>
        public TimeSpan UpTime
        {
            get
            {
                using (var uptime = new PerformanceCounter("System", "System Up Time"))
                {
                    uptime.NextValue();       //Call this an extra time before reading its value

                    return (TimeSpan.FromSeconds(uptime.NextValue()));
                }
            }
        }

        /// <summary>
        /// Reloads SelectedDirPath after a deletion in the viewer or video window and names the
        /// deleted file in the title.
        /// </summary>
        public void processCompleted(object sender, Tools.Media.imageViewer.ProcessEventArgs e)
        {
            refreshListFiles(SelectedDirPath, e.fileName + " was deleted");
        }

        /// <summary>
        /// Reloads the folder after CopyBackup finishes and shows the source name together with
        /// that name plus .enf.
        /// </summary>
        public void processCompletedBackup(object sender, WpfTray.Tools.CopyBackup.ProcessEventArgsCopyBackup e)
        {
            refreshListFiles(SelectedDirPath, e.fileName + " was encrypted to: " + e.fileName + ".enf");
        }

        void runEvent(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs on the BackgroundWorker thread for one file of a paste. With isDoNothing set it
        /// returns at once: the worker still completes, and Worker_completed moves on without
        /// copying this file. Otherwise it streams source into destination, reports percent
        /// progress and copies the last-write time. For a cut it deletes the source, and after the
        /// last entry of file_list it hides the progress bar.
        /// </summary>
        void copyFile(string source, string destination, bool isDoNothing)
        {
            if (isDoNothing) return;

            try
            {
                // This method runs off the UI thread, so window properties are set through the
                // dispatcher.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                        new ThreadStart(delegate
                        {
                            this.Title = "Pasting " + destination;
                        }));

                // FileMode.Create truncates an existing destination, which is how an approved
                // overwrite replaces the old file.
                FileStream fs = new FileStream(destination, FileMode.Create);
                FileStream infile = new FileStream(source, FileMode.Open);

                byte[] buffer = new byte[1048756];

                int n;

                while ((n = infile.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fs.Write(buffer, 0, n);
                    // Percent of the source read so far: for a 12 MB file after a 3 MB chunk,
                    // 3*100/12 = 25. An empty file never enters the loop, so this division never
                    // runs with a Length of zero.
                    worker.ReportProgress((int)((infile.Position * 100) / infile.Length));
                }

                infile.Close();
                fs.Close();

                // Set after both streams are closed, so the copy carries the source's last-write
                // time rather than the time of copying.
                DateTime dTime = File.GetLastWriteTime(source);
                File.SetLastWriteTime(destination, dTime);

                // Cut
                if (isCut == true)
                {
                    // For a cut, the source is removed only after its copy has been written and
                    // closed.
                    File.Delete(source);
                }

                if (countFiles == file_list.Count - 1)
                {
                    // countFiles is one less than file_list.Count.
                    // This is the last file item, the count is added to the list.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                        new ThreadStart(delegate
                        {
                            progressCopy.Visibility = Visibility.Collapsed;

                        }));
                }
            }
            catch (Exception ex)
            {
                // An I/O failure is shown as a crash report. DoWork still ends normally, so
                // Worker_completed continues with the next file.
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fm8");
            }
        }

        /// <summary>
        /// Reads the shared fields that menuPaste_Click or Worker_completed set just before calling
        /// RunWorkerAsync.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            copyFile(Source, Dest, isDoNothing);
        }

        // This method is to allow the principal thread to wake the background thread.
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressChanged is raised on the thread that started the worker, the UI thread here,
            // so the bar can be set directly.
            progressCopy.Value = e.ProgressPercentage;
        }

        // This is the many file copy loop.
        public void Worker_completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Chains the copy. Each completion advances countFiles, builds Dest in the selected
            // folder and starts the worker again, until the index reaches the last entry of
            // file_list. With three files, paste copies index 0, the next two completions copy 1
            // and 2, and the completion after 2 starts nothing. The list is reloaded after every
            // file.
            try
            {
                // One by one
                if (countFiles < file_list.Count - 1)
                {
                    countFiles++;
                    Source = file_list[countFiles];
                    Dest = SelectedDirPath + "\\" + Path.GetFileName(Source);

                    // A name clash goes to overwriteQuestion. A refusal still runs the worker with
                    // isDoNothing set, because only a completion advances to the next file.
                    if (File.Exists(Dest))
                    {
                        if (overwriteQuestion(Source, Dest))
                        {
                            // Path to paste
                            isDoNothing = false;
                            worker.RunWorkerAsync();
                        }
                        else
                        {
                             // Pass in silence.
                            isDoNothing = true;
                            worker.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        isDoNothing = false;
                        worker.RunWorkerAsync();
                    }
                }

                refreshListFiles(SelectedDirPath, "");
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error vm3");
            }
        }

        // Eject USB
        private void btnEjectUSB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToChar needs a one-character string, so comboDriveLetter.Text must hold
                // just the letter. Any other text throws and is reported below.
                if (EjectDrive(Convert.ToChar(comboDriveLetter.Text)))
                {
                    Title = "File Browser -Safe to remove drive " + comboDriveLetter.Text;
                    // Rebuilds the drive tree from DriveInfo.GetDrives after the eject.
                    Window_Loaded(null, null);
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fc7");
            }
        }

        // Eject USB drive
        private static bool EjectDrive(char driveLetter)
        {
            // Opens the volume as a device and sends the eject control code with no buffers. It
            // returns true only when DeviceIoControl reports success. A failed open or eject shows
            // a message box and returns false. Once the open succeeds, the handle is closed
            // whether or not the eject worked.
            try
            {
                // Device namespace path: 'E' becomes \\.\E:, which names the volume itself rather
                // than a folder on it.
                string drivePath = @"\\.\" + driveLetter + ":"; // Format for drive path

                // Read/write access with share mode 0 asks for the volume exclusively, so the open
                // can fail while other programs hold handles on it.
                IntPtr handle = CreateFile(drivePath,
                    GENERIC_READ | GENERIC_WRITE,
                    0,
                    IntPtr.Zero,
                    OPEN_EXISTING,
                    0,
                    IntPtr.Zero);

                // CreateFile reports failure with a handle value of -1. Comparing as Int64 works
                // for both 32-bit and 64-bit pointers.
                if (handle.ToInt64() == -1L)
                {
                    System.Windows.Forms.MessageBox.Show("Unable to open drive " + driveLetter);
                    return false;
                }

                int bytesReturned = 0;
                // DeviceIoControl returns zero when the drive was not ejected.
                int ejected = DeviceIoControl(handle,
                    IOCTL_STORAGE_EJECT_MEDIA,
                    IntPtr.Zero,
                    0,
                    IntPtr.Zero,
                    0,
                    ref bytesReturned,
                    IntPtr.Zero);
                CloseHandle(handle);

                if (ejected == 0)
                    System.Windows.Forms.MessageBox.Show("Unable to eject drive " + driveLetter);
                return ejected != 0;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fm7");
                return false;
            }
        }

        #region Notifications

        /// <summary>
        /// Called on the WMI watcher's thread for each matching device event, so the title is set
        /// through the dispatcher.
        /// </summary>
        void c_ThresholdReached(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                           new ThreadStart(delegate
                           {
                               Title = "File Browser - A NEW USB device was inserted.";
                           }));
        }

        #endregion


        // If click inset button after inserting a USB
        private void USBinsert_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the drive tree so a newly inserted drive appears, and puts back the plain
            // title in place of the insertion notice.
            try
            {
                Window_Loaded(null, null);

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                new ThreadStart(delegate
                {
                    Title = "File Browser";
                }));

                Window_Loaded(null, null);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fc7");
            }
        }

        #region Global variables
        /// <summary>
        /// Full path of the folder selected in the tree, rebuilt by
        /// foldersItem_SelectedItemChanged. File operations, paste targets and refreshes use it.
        /// </summary>
        public string SelectedDirPath { get; set; }
        /// <summary>
        /// Folder recorded by CopyDirTree_Click; menuPaste_Click copies it under SelectedDirPath
        /// when isFolder is set.
        /// </summary>
        public string SelectedFromDirPath { get; set; }
        #endregion

        #region Folders
        /// <summary>
        /// Placeholder child that gives an unexpanded node its expand arrow; folder_Expanded
        /// replaces it with real subfolders. Because it is null, the test for it is Items[0] ==
        /// null.
        /// </summary>
        private object dummyNode = null;
        /// <summary>
        /// Set before each RunWorkerAsync; true makes copyFile skip the current file.
        /// </summary>
        bool isDoNothing;
        TreeViewItem item;
        /// <summary>
        /// True after a tree node is selected and false after a click in the file list. The Delete
        /// key uses it to choose between deleting the folder and deleting the selected files.
        /// </summary>
        bool isDirSelected = false;
        /// <summary>
        /// Number of files loaded by the last listFilesFromDirectory call, shown in the title.
        /// </summary>
        int count = 0;
        /// <summary>
        /// Direction of the last sort. It starts as Ascending, the enum's default, so the first
        /// click on a sort button sorts descending.
        /// </summary>
        ListSortDirection sortDirection;

        /// <summary>
        /// Full path of the file last selected in the list. It keeps its value when the selection
        /// is cleared, and opening, Paint, encryption and the Delete-key refresh read it.
        /// </summary>
        string fullPath;

        /// <summary>
        /// Builds one root node per ready drive, each with a dummy child so it can expand later,
        /// and gives it a tooltip with label, type, format, size and free space. Other handlers
        /// call it with null arguments to rebuild the tree after an eject, an insertion, or a
        /// folder delete or rename. Each call clears both the tree and the file list.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                tmrClock.Tick += new EventHandler(tmrClock_Tick);
                // Setting the timer to update every second
                tmrClock.Interval = new TimeSpan(0, 0, 1);
                tmrClock.Start();

                // ItemsSource must be null before Items.Clear, because WPF rejects changes to
                // Items while a source is bound.
                listBoxFiles.ItemsSource = null;

                foldersItem.Items.Clear();
                listBoxFiles.Items.Clear();
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.IsReady == true)
                    {
                        item = new TreeViewItem();
                        // Header and Tag hold the DriveInfo itself. Its text is the root path,
                        // such as C:\, which folder_Expanded and the path rebuild in
                        // foldersItem_SelectedItemChanged depend on.
                        item.Header = drive;
                        item.Tag = drive;
                        item.FontWeight = FontWeights.Normal;
                        item.Items.Add(dummyNode);
                        item.Expanded += folder_Expanded;
                        foldersItem.Items.Add(item);

                        // TotalFreeSpace is a long, so each integer division truncates to whole
                        // units before the result becomes a double. 5,368,709,120 free bytes give
                        // 5120 MB, 5 GB and 0.00 TB.
                        double freeMB = drive.TotalFreeSpace / 1024 / 1024;
                        double freeGB = freeMB / 1024;
                        double freeTB = freeGB / 1024;

                        double totalMB = drive.TotalSize / 1024 / 1024;
                        double totalGB = totalMB / 1024;
                        double totalTB = totalGB / 1024;

                        double freePercent = (freeMB / totalMB) * 100f;

                        _LogicDriveDescriptionList = new List<LogicDriveDescription>()
                        {
                            new LogicDriveDescription(){_VolumeLabel = drive.VolumeLabel, _DriveType =  drive.DriveType.ToString (), _DriveFormat = drive.DriveFormat, _TotalSize = totalMB.ToString (), _AvailableFreeSpace = freeMB.ToString (), _allDriveInfo = "Label: " + drive.VolumeLabel + "\nType: " + drive.DriveType.ToString () + "\nFormat: " + drive.DriveFormat + "\nSize: " + totalMB.ToString () + " MB (" + totalGB.ToString ("0.00") + " GB) (" + totalTB.ToString ("0.00") + " TB)" + "\nFree Space: " + freeMB.ToString () + " MB (" + freeGB.ToString ("0.00") + " GB) (" + freeTB.ToString ("0.00") + " TB)"}
                        };

                        // The list holds a single entry, so the tooltip is this drive's
                        // description.
                        foreach (LogicDriveDescription drivedesc in _LogicDriveDescriptionList)
                        {
                            item.ToolTip = drivedesc._allDriveInfo;
                        }
                    }
                    else
                    {
                        // A drive that is not ready gets no tree node; a crash report is shown for
                        // it instead.
                        WpfWindow.ShowCrashReport("  Drive not ready.", "Error nh9");
                    }
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error ch2");
            }
        }

        void tmrClock_Tick(object sender, EventArgs e)
        {
            // The format H gives a 24-hour clock with no leading zero on the hour, for example
            // 9:05:07 or 21:05:07.
            lblClock.Content = System.DateTime.Now.ToString("H:mm:ss");
        }

        /// <summary>
        /// Fills a node's children on its first expansion only. While the node holds just the null
        /// placeholder, the placeholder is replaced by one child per subfolder of the Tag path,
        /// each with its own placeholder and this same handler. Later expansions find real children
        /// and do nothing. If listing fails, for example because access is denied, the node is left
        /// with no children.
        /// </summary>
        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;

            if (item.Items.Count == 1 && item.Items[0] == dummyNode)
            {
                item.Items.Clear();
                try
                {
                    foreach (string s in Directory.GetDirectories(item.Tag.ToString()))
                    {
                        TreeViewItem subitem = new TreeViewItem();
                        // The header shows only the last path segment, so C:\Users\Docs becomes
                        // Docs. Tag keeps the full path for the next level down.
                        subitem.Header = s.Substring(s.LastIndexOf("\\") + 1);
                        subitem.Tag = s;
                        subitem.FontWeight = FontWeights.Normal;
                        subitem.Items.Add(dummyNode);
                        subitem.Expanded += new RoutedEventHandler(folder_Expanded);
                        item.Items.Add(subitem);

                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Opens the selected folder through the shell; with no folder selected it does nothing.
        /// </summary>
        private void OpenDirTree_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(SelectedDirPath))
                return;
            Process.Start(SelectedDirPath);
        }

        /// <summary>
        /// Deletes the selected folder after confirmation, then rebuilds the tree so no node
        /// remains for the deleted folder.
        /// </summary>
        private void DeleteDirTree_Click(object sender, RoutedEventArgs e)
        {
            deleteDir();
            Window_Loaded(null, null);
        }

        /// <summary>
        /// Rebuilds the selected folder's full path by walking up from the selected node to its
        /// drive node and prepending each header. It then loads that folder's files and clears the
        /// search text.
        /// </summary>
        private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                TreeViewItem item = (TreeViewItem)((TreeView)sender).SelectedItem;
                if (item == null)
                {
                    return;
                }

                isDirSelected = item.IsSelected;

                if (item == null) return;

                SelectedDirPath = "";
                string ss = "";
                string sb = "";

                // Delete search text
                textBoxFilterNameOnly.Text = "";

                // Selecting Docs under Users under C:\ gives Docs, then Users\Docs, then
                // C:\Users\Docs. A header that contains a backslash is the drive root, which
                // already ends in one, so no extra separator goes after it.
                while (true)
                {
                    ss = item.Header.ToString();
                    if (ss.Contains("\\"))
                    {
                        sb = "";
                    }
                    SelectedDirPath = ss + sb + SelectedDirPath;

                    // The walk stops at the drive node, whose parent is the TreeView itself.
                    if (item.Parent.GetType().Equals(typeof(TreeView)))
                    {
                        break;
                    }

                    item = (TreeViewItem)item.Parent;
                    sb = @"\";
                }

                refreshListFiles(SelectedDirPath, "");

                // Replaces the title set during the refresh with the path and the file count just
                // computed.
                Title = SelectedDirPath + " " + count.ToString() + " files";
            }
            catch
            {
            }

        }

        /// <summary>
        /// Every file of the current folder as loaded by listFilesFromDirectory. The search filter
        /// and the selection lookup read it, even when the list is bound to the filtered copy
        /// instead.
        /// </summary>
        public ObservableCollection<fileItem> fileItemObserv { get; set; }

        /// <summary>
        /// Loads the folder's files, ordered by name descending, into parallel arrays, builds a new
        /// fileItem collection from them, binds it to the list and appends the file count to the
        /// title. A blank path returns without touching the list.
        /// </summary>
        private void listFilesFromDirectory(string workingDirectory)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(workingDirectory))
                { return; }

                DirectoryInfo di = new DirectoryInfo(workingDirectory);

                FileInfo[] fileItemObservArray = di.GetFiles().OrderByDescending(p => p.Name).ToArray();

                count = 0;

                string[] fileName = new string[fileItemObservArray.Length];
                string[] filePath = new string[fileItemObservArray.Length];
                int[] fileSize = new int[fileItemObservArray.Length];
                DateTime[] fileDate = new DateTime[fileItemObservArray.Length];
                string[] imagePath = new string[fileItemObservArray.Length];

                foreach (FileInfo fileInfo in fileItemObservArray)
                {
                    if (string.IsNullOrWhiteSpace(fileInfo.Name)) { continue; }
                    fileDate[count] = fileInfo.LastWriteTime;
                    fileName[count] = fileInfo.Name;
                    filePath[count] = fileInfo.FullName;
                    // Size is stored in whole KB, truncated: a 1,500-byte file shows 1, and
                    // anything under 1,024 bytes shows 0.
                    fileSize[count] = (int)(fileInfo.Length / 1024);
                    imagePath[count] = fileInfo.FullName;

                    count++;

                }

                // Remove empty elements.
                fileDate = fileDate.Where(x => !string.IsNullOrEmpty(x.ToString())).ToArray();
                // Only the first count slots of each array were filled, and the loop below reads
                // indexes below count only.
                fileName = fileName.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                filePath = filePath.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                fileSize = fileSize.Where(x => !string.IsNullOrEmpty(x.ToString())).ToArray();
                imagePath = imagePath.Where(x => !string.IsNullOrEmpty(x)).ToArray();

                fileItemObserv = new ObservableCollection<fileItem> { };

                for (int i = 0; i < count; i++)
                {
                    fileItemObserv.Add(new fileItem
                    {
                        fileDate = fileDate[i],
                        fileName = fileName[i],
                        fileSize = fileSize[i],
                        filePath = filePath[i],
                        imagePath = imagePath[i]
                    });
                }

                // Binding a new collection replaces any search result. refreshListFiles then
                // applies the date sort to it.
                listBoxFiles.ItemsSource = fileItemObserv;
                Title = Title + "  " + count.ToString() + " files";
            }
            catch (Exception ex)
            {
                // When the message says the device is not ready, only the title changes and no
                // crash report is shown.
                if (ex.ToString().Contains("The device is not ready."))
                {
                    Title = " The device is not ready.";
                    return;
                }
                WpfWindow.ShowCrashReport(ex.ToString(), "Error ac7");

            }
        }
        #endregion  


        #region sorting
        enum SortStyle
        {
            Date,
            Size,
            Name,
            None
        }
        /// <summary>
        /// Key of the last applied sort, recorded by sortIT.
        /// </summary>
        SortStyle sortAs = SortStyle.None;

        /// <summary>
        /// Each sort button reverses the current direction and sorts by the named fileItem member.
        /// </summary>
        private void btnSortDate_Click(object sender, RoutedEventArgs e)
        {
            sortIT("fileDate", true);
        }

        private void btnSortSize_Click(object sender, RoutedEventArgs e)
        {
            sortIT("fileSize", true);
        }

        private void btnSortName_Click(object sender, RoutedEventArgs e)
        {
            sortIT("fileName", true);
        }

        /// <summary>
        /// Sorts the list's default collection view by the fileItem member named in byWhat and
        /// highlights the matching button. A button click flips the direction. A refresh passes
        /// false and always gets descending, so after a reload the newest file is first. With fewer
        /// than two items it returns before anything changes, direction included.
        /// </summary>
        private void sortIT(string byWhat, bool isButtonClicked)
        {
            if (listBoxFiles.Items.Count < 2)
            {
                return;
            }

            // The default view belongs to whichever collection is bound now, the full list or the
            // search result.
            ICollectionView view = CollectionViewSource.GetDefaultView(listBoxFiles.ItemsSource);
            // Clearing first keeps a single sort key; without it, the new key would only order
            // ties of the old one.
            view.SortDescriptions.Clear();

            if (isButtonClicked)
            {
                if (sortDirection == System.ComponentModel.ListSortDirection.Ascending)
                {
                    sortDirection = System.ComponentModel.ListSortDirection.Descending;
                }
                else
                {
                    sortDirection = System.ComponentModel.ListSortDirection.Ascending;
                }
            }
            else
            // files added by c_Thresold automatically sort by  created by --> LastWriteTime
            {
                sortDirection = System.ComponentModel.ListSortDirection.Descending;
            }

            SortDescription sd = new SortDescription(byWhat, sortDirection);
            view.SortDescriptions.Add(sd);
            view.Refresh();

            // Aqua marks the active sort button, and the other two turn white.
            if (byWhat == "fileName")
            {
                sortAs = SortStyle.Name;
                btnSortName.Background = new SolidColorBrush(Colors.Aqua);
                btnSortSize.Background = new SolidColorBrush(Colors.White);
                btnSortDate.Background = new SolidColorBrush(Colors.White);
            }
            if (byWhat == "fileSize")
            {
                sortAs = SortStyle.Size;
                btnSortSize.Background = new SolidColorBrush(Colors.Aqua);
                btnSortName.Background = new SolidColorBrush(Colors.White);
                btnSortDate.Background = new SolidColorBrush(Colors.White);
            }
            if (byWhat == "fileDate")
            {
                sortAs = SortStyle.Date;
                btnSortDate.Background = new SolidColorBrush(Colors.Aqua);
                btnSortSize.Background = new SolidColorBrush(Colors.White);
                btnSortName.Background = new SolidColorBrush(Colors.White);
            }
        }
        #endregion

        #region Item selection enable uninable menus
        /// <summary>
        /// With any selection, finds the entry in fileItemObserv whose path ends in the selected
        /// file name, stores that path in fullPath and shows it in the title. The Paint menu is
        /// then enabled only for a picture extension.
        /// </summary>
        private void listBoxFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (listBoxFiles.SelectedItems.Count >= 1)
                {
                    fileItem item = (fileItem)listBoxFiles.SelectedValue;
                    foreach (var unit in fileItemObserv)
                    {
                        if (Path.GetFileName(unit.filePath) == item.fileName)
                        {
                            fullPath = unit.filePath;
                            FileInfo fiSelectedFile = new FileInfo(fullPath);
                            Title = "File: " + fullPath;
                        }
                    }
                }
                if (isPicFormat(fullPath))
                {
                    menuMSpaint.IsEnabled = true;
                }
                else
                {
                    menuMSpaint.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error g77");
            }
        }
        #endregion

        #region Search box auto-completion
        /// <summary>
        /// Filters the full file list by a case-insensitive substring of the search text and binds
        /// the result, so both narrowing and widening start from every file. Empty text matches
        /// every name, since any string contains the empty string. Before any folder has been
        /// loaded, it returns without filtering.
        /// </summary>
        private void textBoxFilterNameOnly_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (fileItemObserv == null) { return; }
            try
            {
                fileItemObservSearch = new ObservableCollection<fileItem>();

                foreach (var unit in fileItemObserv)
                {
                    if (unit.fileName.ToLower().Contains(textBoxFilterNameOnly.Text.ToLower()))
                    {
                        fileItemObservSearch.Add(unit);
                    }
                }

                listBoxFiles.ItemsSource = fileItemObservSearch;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error vb7");
            }
        }
        #endregion

        /// <summary>
        /// Picture check by extension, ignoring case: photo.JPG matches, while photo.webp and a
        /// name with no extension do not.
        /// </summary>
        public static bool isPicFormat(string path)
        {
            string ext = Path.GetExtension(path).ToLower();

            if (ext == ".jpg" || ext == ".png" || ext == ".jpeg" || ext == ".tiff" || ext == ".bmp" || ext == ".gif")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Latest filtered subset of fileItemObserv, rebuilt on each keystroke in the search box.
        /// </summary>
        ObservableCollection<fileItem> fileItemObservSearch;

        /// <summary>
        /// Parent folder of the last opened file or of the folder being renamed.
        /// </summary>
        string dirPath;

        /// <summary>
        /// Opens a file by its type. A picture goes to Paint when _fileType is mspaint and to a new
        /// SeeImage window otherwise, and any other file is started through its shell association.
        /// Failures, such as a missing file, are shown as a crash report.
        /// </summary>
        private void loadFile(string path, fileType _fileType)
        {

            try
            {
                dirPath = Path.GetDirectoryName(path);
                if (isPicFormat(path))
                {
                    if (_fileType == fileType.mspaint)
                    {
                        // The path is quoted so a name with spaces reaches Paint as one argument.
                        Process.Start("mspaint", $"\"{path}\"");
                    }
                    else
                    {
                        SeeImage seeImage = new Tools.Media.imageViewer.SeeImage(path);
                        seeImage.openPic(path);
                        seeImage.Show();
                        seeImage.Activate();
                    }
                }
                else
                {
                    Process.Start(path);
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error a87");
            }
        }

        /// <summary>
        /// Opens whichever file the last selection stored in fullPath.
        /// </summary>
        private void listBoxFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                loadFile(fullPath, fileType.none);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error 987");
            }
        }

        private void openDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(SelectedDirPath);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fg7");
            }
        }

        /// <summary>
        /// Paste state shared with the worker: file_list holds the copied paths, countFiles the
        /// index being copied, and Source and Dest that file's paths.
        /// </summary>
        List<string> file_list;
        string Dest;
        string Source;
        int countFiles;


        /// <summary>
        /// Collects the full paths of the selected files into file_list, which paste reads. It also
        /// places them on the clipboard as a file-drop list, the format paste checks for before
        /// copying.
        /// </summary>
        private void copyCutFiles()
        {
            try
            {
                file_list = new List<string>();
                foreach (fileItem item in listBoxFiles.SelectedItems)
                {
                    file_list.Add(item.filePath);
                }

                Clipboard.Clear();
                Clipboard.SetData(DataFormats.FileDrop, file_list.ToArray());
                Title = file_list.Count().ToString() + " files copied from " + Source; 
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fx7");
            }
        }

        /// <summary>
        /// isFolder decides whether paste copies the folder recorded by CopyDirTree_Click or the
        /// files in file_list. isCut makes copyFile delete each source after copying it.
        /// </summary>
        bool isFolder;
        bool isCut;
        string dirName;

        private void menuCopy_Click(object sender, RoutedEventArgs e)
        {
            isFolder = false;
            isCut = false;
            copyCutFiles();
        }

        /// <summary>
        /// Two-second pause awaited by btnCut_Click.
        /// </summary>
        private async Task PutTaskDelay()
        {
            await Task.Delay(2000);
        }
        /// <summary>
        /// Marks the selection as cut, then shows StackPanelToolTip for two seconds. The await
        /// resumes on the UI thread, where the panel can be hidden again.
        /// </summary>
        private async void btnCut_Click(object sender, RoutedEventArgs e)
        {
            isFolder = false;
            isCut = true;
            copyCutFiles();

            if (StackPanelToolTip.Visibility == Visibility.Collapsed)
            {
                StackPanelToolTip.Visibility = Visibility.Visible;
            }

            await PutTaskDelay();
            StackPanelToolTip.Visibility = Visibility.Collapsed;
        }

        // Overwrite Question
        private bool overwriteQuestion(string source, string destination)
        {
            // Asks whether an existing Dest should be overwritten by Source and returns true only
            // when OK is clicked. It works on the Source and Dest fields. The same full path,
            // ignoring case, is refused outright. Otherwise it shows the name, size in bytes and
            // last-write time of both files.
            try
            {
                if (string.Equals(Path.GetFullPath(Source), Path.GetFullPath(Dest), StringComparison.OrdinalIgnoreCase))
                {
                    // Same file same directory: nothing is deleted or copied.
                    WpfWindow.ShowCrashReport("You cannot paste a file with the same name to the same directory!", "Error");
                    return false;
                }

                FileInfo fi = new FileInfo(Source);
                FileInfo di = new FileInfo(Dest);

                // Create the name (created) setting timestamps
                string sourceDescription = Path.GetFileName(Source) + "  " + fi.Length + " bytes " +
                    File.GetLastWriteTime(Source).ToString();

                string destinationDescription = Path.GetFileName(Dest) + "  " + di.Length + " bytes " +
                    File.GetLastWriteTime(Dest).ToString();

                // The last five characters of each description are dropped before comparing, so
                // files that match in name, size and all but that tail of the time text count as
                // having the same properties.
                string s = sourceDescription.Remove(sourceDescription.Length - 5, 5);
                string question;
                string d = destinationDescription.Remove(destinationDescription.Length - 5, 5);
                if (s == d)
                {
                    question = " --& HAVE SAME PROPERTIES-- do you still want to overwrite it?";
                }
                else
                {
                    question = " --BUT DIFFERENT-- overwrite it?";
                }

                Tools.Core.WpfMessage.TopMostMessageBox(
                    "Source:\n" + sourceDescription + "\n\n" + "Destination:\n" + destinationDescription + "\n" +
                    "already exists " + question, true, false);

                // TopMostMessageBox leaves the answer in the static isOkClicked, which is read
                // right after it.
                if (Tools.Core.WpfMessage.isOkClicked)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fz7");
                return false;
            }

        }

        /// <summary>
        /// Starts a paste into SelectedDirPath. A copied folder is copied whole, under its own
        /// name, on the UI thread. Otherwise, if the clipboard holds a file drop, the first entry
        /// of file_list is copied on the worker, and Worker_completed carries on with the rest. The
        /// paths come from file_list, set by the last copy or cut in this window, not from the
        /// clipboard contents.
        /// </summary>
        private void menuPaste_Click(object sender, RoutedEventArgs e)
        {
            // Copy folders  
            try
            {
                progressCopy.Value = 0;
                progressCopy.Visibility = Visibility.Visible;
                if (isFolder == true)
                {
                    // Copying C:\A\Photos into D:\Backup creates D:\Backup\Photos.
                    dirName = new DirectoryInfo(SelectedFromDirPath).Name;

                    CopyFilesRecursively(SelectedFromDirPath, SelectedDirPath + "\\" + dirName);
                }
                else if (Clipboard.ContainsFileDropList())
                {
                    // Copy files
                    countFiles = 0;
                    Source = file_list[countFiles];
                    Dest = SelectedDirPath + "\\" + Path.GetFileName(Source);

                    if (File.Exists(Dest))
                    {
                        if (overwriteQuestion(Source, Dest))
                        {
                            // The existing file is removed before this first copy. Later files in
                            // Worker_completed rely on FileMode.Create to truncate instead.
                            File.Delete(Dest);   // Replace all

                            // Path to paste
                            isDoNothing = false;
                            worker.RunWorkerAsync();
                        }
                        else
                        {
                            // Function name Worker_Completed allows passing in silence.
                            isDoNothing = true;
                            worker.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        isDoNothing = false;
                        worker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // A sharing violation is reported as an attempt to paste a file onto itself.
                if (ex.ToString().Contains("because it is being used by another process."))
                {
                    // Same file same directory.
                    WpfWindow.ShowCrashReport("You cannot paste a file with the same name to the same directory!", "Error");
                }
                else
                {
                    WpfWindow.ShowCrashReport(ex.ToString(), "Error f37");
                }

            }
        }

        /// <summary>
        /// Renames the selected file within SelectedDirPath through the frmRename dialog, then
        /// reloads the list. File.Move throws if the new name already exists, and that is reported
        /// below.
        /// </summary>
        private void menuRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                fileItem item = (fileItem)listBoxFiles.SelectedValue;

                frmRename form = new frmRename();
                form.textBoxNewName.Text = item.fileName;
                form.ShowDialog();

                if (form.isSave)
                {
                    string destNewName = SelectedDirPath + "\\" + form.textBoxNewName.Text;
                    File.Move(item.filePath, destNewName);
                    refreshListFiles(SelectedDirPath, "File " + item.fileName + " changed name to: " + form.textBoxNewName.Text);
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fa7");
            }
        }

        private void Downloads_Click(object sender, RoutedEventArgs e)
        {
            // shell:Downloads is a shell folder name, which the shell resolves to the user's
            // Downloads folder.
            Process.Start("shell:Downloads");
            return;
        }


        // Setting attributes normal
        private void setAttributesNormal(string SourceDirectory)
        {
            // Shows one message box for each file under SourceDirectory, subfolders included.
            try
            {
                foreach (var file in Directory.GetFiles(SourceDirectory, "*.*", System.IO.SearchOption.AllDirectories))
                {
                    System.Windows.Forms.MessageBox.Show(file + "\n\n");
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error b54");
            }
        }

        private void deleteDir()
        {
            // Asks for confirmation, then deletes SelectedDirPath with everything inside it; a
            // refusal returns without deleting.
            try
            {
                Tools.Core.WpfMessage.TopMostMessageBox("Delete this directory?\n" + SelectedDirPath, true, false);
                if (Tools.Core.WpfMessage.isOkClicked == false)
                {
                    return;
                }

                // true makes the delete recursive; without it, a folder that has content throws.
                Directory.Delete(SelectedDirPath, true);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fa4");
            }
        }

        private void listBoxFiles_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click in the file list hands the Delete key over to file deletion.
            isDirSelected = false;
        }

        /// <summary>
        /// Reloads the list for path and applies the newest-first date sort. SelectionChanged is
        /// detached while the list is rebuilt, so replacing the items does not run the selection
        /// handler. titleMessage replaces the title only when it is longer than one character, so
        /// callers pass an empty string to keep the title that listFilesFromDirectory sets.
        /// </summary>
        private void refreshListFiles(string path, string titleMessage)
        {
            listBoxFiles.SelectionChanged -= listBoxFiles_SelectionChanged;
            listFilesFromDirectory(path);
            listBoxFiles.SelectionChanged += listBoxFiles_SelectionChanged;

            if (titleMessage.Length > 1)
            {
                Title = titleMessage;
            }

            sortIT("fileDate", false);
        }

        // Key events
        private void AddKeyEvents()
        {
            // Window-level key handler. Return opens the selected file. Delete removes the
            // selected folder when the tree was used last; otherwise it removes the selected files
            // after a confirmation that lists their paths.
            this.KeyDown += new KeyEventHandler((sender, args) =>
            {
                switch (args.Key)
                {
                    case Key.Return:
                        // Load file
                        if (listBoxFiles.SelectedValue != null)
                        {
                            loadFile(fullPath, fileType.none);
                        }
                        break;

                    case Key.Delete:
                        // Delete directory
                        try
                        {
                            if (isDirSelected)
                            {
                                deleteDir();
                                Window_Loaded(null, null);
                            }
                            else
                            {
                                if (listBoxFiles.SelectedValue == null) { return; }
                                string files2Delete = "";

                                foreach (fileItem item in listBoxFiles.SelectedItems)
                                {
                                    files2Delete = files2Delete + item.filePath + "\n";
                                }
                                Tools.Core.WpfMessage.TopMostMessageBox("Delete these files?" + "\n" + "---------------------" +
                                    "\n" + files2Delete, true, false);

                                if (Tools.Core.WpfMessage.isOkClicked == false)
                                {
                                    return;
                                }

                                if (listBoxFiles.SelectedItems.Count == 0) { return; }

                                int n = 0;
                                foreach (fileItem item in listBoxFiles.SelectedItems)
                                {
                                    File.Delete(item.filePath);
                                    n = n + 1;
                                }
                                // The list is reloaded from the folder of the last selected file,
                                // and the title reports how many files were removed.
                                refreshListFiles(Path.GetDirectoryName(fullPath), n.ToString() + " files were deleted");
                            }
                        }
                        catch (Exception ex)
                        {
                            WpfWindow.ShowCrashReport("this location has no such directory " + ex.ToString(), "Error kc7");
                        }
                        break;
                }
            });
        }

        // Copy folders to new location
        private void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            // Create all of the directories
            System.IO.Directory.CreateDirectory(targetPath);


            // Recreates each subfolder under targetPath by swapping the sourcePath prefix: with
            // source C:\A and target D:\B\A, C:\A\x\y becomes D:\B\A\x\y.
            foreach (string dirPath in System.IO.Directory.GetDirectories(sourcePath, "*",
                SearchOption.AllDirectories))
                System.IO.Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));


            // Copy all the files & Replaces any files with the same name
            foreach (string newPath in System.IO.Directory.GetFiles(sourcePath, "*.*",
                SearchOption.AllDirectories))
            {
                // Files are mapped the same way, and the true argument overwrites any existing
                // file of that name.
                System.IO.File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
            }

            // This copy runs on the UI thread, so the bar is hidden directly once all files are
            // copied.
            progressCopy.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Records the selected folder as the source for the next paste and switches paste to
        /// folder mode; nothing is copied yet.
        /// </summary>
        private void CopyDirTree_Click(object sender, RoutedEventArgs e)
        {
            isFolder = true;
            Title = "folder path copied: " + SelectedDirPath;
            SelectedFromDirPath = SelectedDirPath;
            Title = "folder path copied: " + SelectedDirPath;
        }

        /// <summary>
        /// Sums the folder's file sizes through DirSize and shows the total in the title in bytes,
        /// KB, MB and GB.
        /// </summary>
        private void SizeDirTree_Click(object sender, RoutedEventArgs e)
        {
            long dirSizeBytes;
            float dirSizeKB;
            float dirSizeMB;
            float dirSizeGB;

            try
            {
                dirSizeBytes = DirSize(new DirectoryInfo(SelectedDirPath));
                // The first step is long division, so KB is a whole number: 3,221,225,472 bytes
                // give 3,145,728 KB, 3,072 MB and 3 GB, and 1,536 bytes give 1 KB.
                dirSizeKB = (float)(dirSizeBytes / 1024);
                dirSizeMB = (float)(dirSizeKB / 1024);
                dirSizeGB = (float)(dirSizeMB / 1024);

                Title = SelectedDirPath + " is: " + dirSizeBytes + " Bytes (" + dirSizeKB + "KB, " + dirSizeMB + "MB, " + dirSizeGB + "GB)";
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fs5");
            }
        }

        /// <summary>
        /// Total is the sum of all file lengths below d, counted recursively. Any unreadable folder
        /// makes the whole call throw, which SizeDirTree_Click reports.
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

        private void menuCreateDir_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the rename dialog, relabelled, to ask for a folder name and creates that
            // folder under SelectedDirPath. CreateDirectory leaves an existing folder of that name
            // as it is.
            try
            {
                frmRename form = new frmRename();
                form.lblFileName.Content = "Directory Name";
                form.Title = "Create New Directory";
                form.ShowDialog();
                if (form.isSave)
                {
                    string directoryName = SelectedDirPath + "\\" + form.textBoxNewName.Text;
                    Directory.CreateDirectory(directoryName);
                    refreshListFiles(SelectedDirPath, directoryName + " Directory Created");
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fw8");
            }
        }

        private void menuMSpaint_Click(object sender, RoutedEventArgs e)
        {
            // Opens the last selected file in Paint; the menu item is enabled only when that file
            // has a picture extension.
            loadFile(fullPath, fileType.mspaint);
        }

        private void menuRenameDir_Click(object sender, RoutedEventArgs e)
        {
            // Renames the selected folder in place. The trimmed new name is joined to the folder's
            // parent, so C:\Users\Docs renamed to Notes becomes C:\Users\Notes. The tree is then
            // rebuilt because the existing nodes still hold the old path.
            try
            {
                frmRename form = new frmRename();
                form.Title = "New Directory Name:";
                string dirName = new DirectoryInfo(SelectedDirPath).Name;
                dirPath = Path.GetDirectoryName(SelectedDirPath);
                form.textBoxNewName.Text = dirName;
                form.ShowDialog();
                if (!form.isSave)
                    return;

                Directory.Move(SelectedDirPath, dirPath + "\\" + form.textBoxNewName.Text.Trim());
                Window_Loaded(null, null);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fw4");
            }

        }

        private void menuEncryptFile_Click(object sender, RoutedEventArgs e)
        {
            // Opens a CopyBackup window for the last selected file and starts encryption at once
            // by calling its button handler. Completion comes back through processCompletedBackup,
            // and any failure here shows only a fixed message.
            try
            {
                CopyBackup formCopyBackup = new CopyBackup();
                formCopyBackup.Show();
                formCopyBackup.Activate();
                formCopyBackup.encryptedPath = fullPath;
                formCopyBackup.zippedFilePath = "";
                formCopyBackup.btnEncriptFile_Click(null, null);
            }
            catch
            {
                WpfWindow.ShowCrashReport("Error tr5", "Error");
            }
        }

        private void listBoxFiles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                foreach (fileItem item in listBoxFiles.SelectedItems)
                {
                }
            }
        }
    }
}
