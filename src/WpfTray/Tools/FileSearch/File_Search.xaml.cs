/*
 * Runs a file search from this window, gathers each hit into an observable collection and lets the
 * user browse, open, check and delete the hits. btnStart_Click calls refreshGrids, which builds
 * the search parameters and calls Searcher.Start. Searcher_FoundInfo then adds each hit on the UI
 * thread, and finished binds the collection to the list view once the result label stops changing.
 * In duplicates mode, refreshGrids hands off to searchDuplicates, which starts one search per
 * earlier result name. removeSingleFiles builds a second collection of repeated names, and the
 * GreenYellow background of btnCleanSingleFiles then tells checking, deleting and filtering to use
 * that collection instead of the full one. Settings are loaded in Window_Loaded and saved in
 * Window_Closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Tools.Core;
using Tools.Core.FileSearch;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridRow = System.Windows.Controls.DataGridRow;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using Label = System.Windows.Controls.Label;
using ListView = System.Windows.Controls.ListView;
using Path = System.IO.Path;
using SelectedCellsChangedEventArgs = System.Windows.Controls.SelectedCellsChangedEventArgs;
using Window = System.Windows.Window;

namespace WpfTray.Tools.FileSearch
{
    public partial class File_Search : Window
    {
        #region private vars

        /// <summary>
        /// All hits of the current search: refreshGrids replaces it before a normal search, and
        /// searchDuplicates empties the same instance and refills it.
        /// </summary>
        private ObservableCollection<SearchResults> SearchResultObservCollection;
        /// <summary>
        /// Only the hits whose prepared name occurs more than once; removeSingleFiles rebuilds it
        /// on every call.
        /// </summary>
        private ObservableCollection<SearchResults> SearchResultObservCollectionNoSingles;
        /// <summary>
        /// Holds the same dictionary instance as Searcher.distinctListOfFilePath (assigned in the
        /// constructor), so clearing it in searchDuplicates empties the searcher's dictionary too.
        /// </summary>
        public static Dictionary<string, string> distinctListOfFilePath;
        /// <summary>
        /// Number of results per prepared name; removeSingleFiles fills it and reads it back.
        /// </summary>
        public static Dictionary<string, int> listOfFileNameCounter;
        /// <summary>
        /// Name of the color given to the next duplicate row; changeRowColor cycles it, and it is
        /// not reset between runs.
        /// </summary>
        private string bgColor = "LightBlue";
        /// <summary>
        /// Prepared key of the group that last advanced bgColor, so every row of one group gets the
        /// same color.
        /// </summary>
        private string oldFinishedSearch = "";

        /// <summary>
        /// Set by the Content hook on lblResultCount; finished keeps waiting while it is true.
        /// </summary>
        bool lblIsChanging;

        /// <summary>
        /// Number of name groups that have more than one file, shown in the removeSingleFiles
        /// summary.
        /// </summary>
        private int multiplicationFiles;
        /// <summary>
        /// Path of the single selected grid row, used by the grid double-click and
        /// menuOpenDir_Click.
        /// </summary>
        private string selectedPathGridView;

        /// <summary>
        /// Path of the single selected list row, used by the list double-click and
        /// contextOpenDirectory_Click.
        /// </summary>
        private string selectedPathListView;
        /// <summary>
        /// Value that Check All writes into every row; refreshGrids resets it to false.
        /// </summary>
        private bool isChecked;

        #endregion

        public File_Search()
        {
            InitializeComponent();

            // These handlers are removed again in Window_Closing.
            Searcher.FoundInfo += (Searcher_FoundInfo);
            Searcher.FinishedSearch += finished;
            // refreshGrids reads SelectedDate.Value from both pickers, so they start at today's
            // date and never start null.
            datePickerNEwerThen.SelectedDate = DateTime.Now.Date;
            datePickerOlderThen.SelectedDate = DateTime.Now.Date;
            distinctListOfFilePath = Searcher.distinctListOfFilePath;
            listOfFileNameCounter = new Dictionary<string, int>();
            // Checked and Unchecked share one handler, which reads IsChecked to choose the Start
            // button color.
            cbIncludeSubdirectories.Checked += cbIncludeSubdirectories_Checked;
            cbIncludeSubdirectories.Unchecked += cbIncludeSubdirectories_Checked;

            // Every change to lblResultCount.Content sets lblIsChanging; this is how finished can
            // tell that hits are still arriving.
            var dpd = DependencyPropertyDescriptor.FromProperty(ContentProperty, typeof(Label));
            if (dpd != null) dpd.AddValueChanged(lblResultCount, delegate { lblIsChanging = true; });
        }

        #region Actions

        #region UserConfig

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Load must run before Data is read, or the controls get default values.
            FileSearcher.UserConfig.Load();
            tbDir.Text = FileSearcher.UserConfig.Data.SearchDir;
            cbIncludeSubdirectories.IsChecked = FileSearcher.UserConfig.Data.IncludeSubDirsChecked;
            tbFileName.Text = FileSearcher.UserConfig.Data.FileName;
            // Gives the name box the tint that matches the loaded text.
            ColorCheckBoxSearch();
        }

        private void ColorCheckBoxSearch()
        {
            // A non-empty name gives a light blue box, an empty one a clear box; mouse leave and
            // text change reuse this rule to undo the hover color.
            if (tbFileName.Text.Length >= 1)
                tbFileName.Background = new SolidColorBrush(Colors.LightBlue);
            else
                tbFileName.Background = new SolidColorBrush(Colors.Transparent);
        }

        #endregion

        #region search & stop

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            Searcher.Stop();
        }

        private void tbFileName_MouseEnter(object sender, MouseEventArgs e)
        {
            tbFileName.Background = new SolidColorBrush(Colors.LightBlue);
        }

        private void tbFileName_MouseLeave(object sender, MouseEventArgs e)
        {
            ColorCheckBoxSearch();
        }

        private void datePickerOlder_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void datePickerNewer_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Title shows the newer-than date, or "No date" when the picker is cleared.
            var dp = sender as DatePicker;
            var selectedDate = dp.SelectedDate;
            if (selectedDate != null)
                Title = "File Search & Delete: " + selectedDate.Value.ToShortDateString();
            else
                Title = "No date";
        }

        private void btnDir_Click(object sender, RoutedEventArgs e)
        {
            var openFolderDlg = new FolderBrowserDialog();
            // Cancel leaves tbDir as it was; any other dialog result copies the chosen folder into
            // it.
            openFolderDlg.RootFolder = Environment.SpecialFolder.MyComputer;
            var result = openFolderDlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel) return;
            tbDir.Text = openFolderDlg.SelectedPath;
        }

        #endregion

        #region Action

        #region CheckBox

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // The older-than picker is disabled while its box is unchecked, but refreshGrids still
            // passes its date along with the flag.
            datePickerOlderThen.IsEnabled = false;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            datePickerOlderThen.IsEnabled = true;
        }

        private void cbNewerThen_Checked(object sender, RoutedEventArgs e)
        {
            datePickerNEwerThen.IsEnabled = true;
        }

        private void cbNewerThen_Unchecked(object sender, RoutedEventArgs e)
        {
            datePickerNEwerThen.IsEnabled = false;
        }

        #endregion

        #endregion

        /// <summary>
        /// Resets the check state and the clean button color, which makes later operations target
        /// the full collection again. It then either runs the duplicates pass or starts a fresh
        /// search.
        /// </summary>
        private void refreshGrids()
        {
            try
            {
                isChecked = false;
                lblResultCount.Visibility = Visibility.Visible;
                btnCheckAll.Content = "Check All";
                btnCleanSingleFiles.Background = new SolidColorBrush(Colors.LightGray);
                // Duplicates mode keeps the current collection as input for searchDuplicates
                // rather than replacing it.
                if (cbFindDuplicates.IsChecked.Value)
                {
                    searchDuplicates();
                    return;
                }

                #region dataGrid

                // ItemsSource has to be cleared first, because WPF throws on Items.Clear while an
                // ItemsSource is set.
                dgResults.ItemsSource = null;
                dgResults.Items.Clear();

                #endregion

                #region ListView

                // The list view keeps showing the old instance until finished binds this new one.
                SearchResultObservCollection = new ObservableCollection<SearchResults>();

                #endregion

                var filename = tbFileName.Text;

                var param = new FileSearcher.SearcherParams(
                    tbDir.Text.Trim(),
                    cbIncludeSubdirectories.IsChecked.Value,
                    filename,
                    cbNewerThen.IsChecked.Value,
                    datePickerNEwerThen.SelectedDate.Value,
                    cbOlderThen.IsChecked.Value,
                    datePickerOlderThen.SelectedDate.Value);

                // The array holds the parameters, the orphan, distinct-name and duplicate flags,
                // and an empty name; here Start is called directly, while searchDuplicates queues
                // each call on the thread pool and passes a file name as the last element.
                Searcher.Start(new object[] {param, cbOrphanFiles.IsChecked.Value, cbDistinctNames.IsChecked.Value, cbFindDuplicates.IsChecked.Value, ""});
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error f09");
            }
        }

        #endregion

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the user answers No, the special modes stay on and refreshGrids may run the
                // duplicates pass instead of a plain search.
                if (cbDistinctNames.IsChecked.Value || cbFindDuplicates.IsChecked.Value || cbOrphanFiles.IsChecked.Value)
                {
                    var result = MessageBox.Show("Should I uncheck \"duplicates\" and \"DistinctNames\" and \"Orphan Files\"?", "Warning", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        cbDistinctNames.IsChecked = false;
                        cbFindDuplicates.IsChecked = false;
                        cbOrphanFiles.IsChecked = false;
                    }
                }

                if (!String.IsNullOrWhiteSpace(tbFileName.Text)) Title = "The search textbox is not empty";

                refreshGrids();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error g09");
            }
        }

        #region DictionaryCounter

        /// <summary>
        /// Adds newValue to an existing count and returns true, or inserts the key with newValue
        /// and returns false; for example, "a" twice with 1 gives a=1 (false), then a=2 (true).
        /// </summary>
        private static bool addOrUpdateDictionaryCounter(Dictionary<string, int> dic, string key, int newValue)
        {
            int counter;
            if (dic.TryGetValue(key, out counter))
            {
                dic[key] = counter + newValue;
                return true;
            }

            dic.Add(key, newValue);
            return false;
        }

        #endregion

        #region remove Files

        private void btnCleanSingleFiles_Click(object sender, RoutedEventArgs e)
        {
            // The GreenYellow background is read elsewhere as the sign that the duplicates-only
            // collection is the one showing.
            removeSingleFiles();
            btnCleanSingleFiles.Background = new SolidColorBrush(Colors.GreenYellow);
        }

        private void removeSingleFiles()
        {
            try
            {
                // Counts are rebuilt from scratch, so a second click doesn't double them.
                listOfFileNameCounter.Clear();
                SearchResultObservCollectionNoSingles = new ObservableCollection<SearchResults>();

                // Names are counted by their prepared form, so different file names that prepare
                // to the same key count as one group.
                foreach (var subItem in SearchResultObservCollection)
                    addOrUpdateDictionaryCounter(listOfFileNameCounter, Searcher.prepareSearch4Duplicates(subItem.FileName), 1);

                multiplicationFiles = 0;

                // For example, if three results prepare to "x" and one to "y", then
                // multiplicationFiles becomes 1 and three rows are copied; "y" is dropped.
                foreach (var item in listOfFileNameCounter)
                    if (item.Value > 1)
                    {
                        multiplicationFiles++;
                        addToDuplicateList(item.Key);
                    }

                listViewResults.ItemsSource = SearchResultObservCollectionNoSingles;
                lblResultCount.Content = "Total Files: " + Searcher.files.Length + "\nTotal Distinct Names: " + listOfFileNameCounter.Count + "\nTotal Duplicate Files: " + SearchResultObservCollectionNoSingles.Count + "\nTotal Multiplication Groups: " + multiplicationFiles + " - Finished.";
            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error t79");
            }
        }

        /// <summary>
        /// Copies every full-collection row whose prepared name equals key, so each group costs one
        /// pass over all results.
        /// </summary>
        private void addToDuplicateList(string key)
        {
            try
            {
                foreach (var finishedList in SearchResultObservCollection)
                    if (Searcher.prepareSearch4Duplicates(finishedList.FileName) == key)
                    {
                        // The color is advanced before the first row of a new group is copied, so
                        // the whole group shares the new color.
                        changeRowColor(key);
                        SearchResultObservCollectionNoSingles.Add(new SearchResults {Path = finishedList.Path, Size = finishedList.Size, LastModified = finishedList.LastModified, FileName = finishedList.FileName, backgroundColor = bgColor});
                    }
            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error t39");
            }
        }

        private void changeRowColor(string key)
        {
            // The color only advances when the key differs from the last one; the keys coming from
            // removeSingleFiles are distinct, so each group gets the next color.
            if (Searcher.prepareSearch4Duplicates(key) != oldFinishedSearch)
            {
                oldFinishedSearch = Searcher.prepareSearch4Duplicates(key);
                // The cycle is LightBlue, Yellow, LightGreen, LightGray and back to LightBlue, and
                // any other value restarts at LightBlue; from the starting LightBlue, the first
                // group gets Yellow.
                switch (bgColor)
                {
                    case "LightBlue":
                        bgColor = "Yellow";
                        break;
                    case "Yellow":
                        bgColor = "LightGreen";
                        break;
                    case "LightGreen":
                        bgColor = "LightGray";
                        break;
                    case "LightGray":
                        bgColor = "LightBlue";
                        break;
                    default:
                        bgColor = "LightBlue";
                        break;
                }
            }
        }

        /// <summary>
        /// The + binds tighter than &gt;&gt;, so the result is (bytes + 1023) / 1024 rounded up: 0
        /// gives 0 KB, 1 and 1024 give 1 KB, and 1025 gives 2 KB.
        /// </summary>
        public static string GetBytesStringKB(long bytesCount)
        {
            try
            {
                var result = GetPointString(bytesCount + 1023 >> 10) + " KB";
                return result;
            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error mb4");
                return null;
            }
        }

        /// <summary>
        /// Puts a dot before every third digit from the right; i grows by 4 because each dot
        /// lengthens the string by one. For example, 1234567 becomes "1234.567" (i=7), then
        /// "1.234.567" (i=11), and the loop stops at length 9.
        /// </summary>
        public static string GetPointString(long value)
        {
            try
            {
                var output = value.ToString();
                var i = 3;
                while (output.Length > i)
                {
                    output = output.Substring(0, output.Length - i) + "." + output.Substring(output.Length - i, i);
                    i += 4;
                }

                return output;
            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error my4");
                return null;
            }
        }

        #endregion

        #region InvokeMembers

        /// <summary>
        /// Waits for the label to go quiet, then shows the count and binds the collection. Each
        /// round waits 2 s, clears the flag and waits 2 ms, and it repeats only if a label change
        /// set the flag again after it was cleared; one more second passes before the UI work.
        /// </summary>
        private async void finished()
        {
            try
            {
                while (lblIsChanging)
                {
                    await Task.Delay(2000);
                    lblIsChanging = false;
                    await Task.Delay(2);
                }

                await Task.Delay(1000);
                // Dispatcher.Invoke runs both updates on the UI thread at ContextIdle priority,
                // whichever thread raised FinishedSearch.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate { lblResultCount.Content = "Total Files in Directory: " + Searcher.files.Length + "\nFound: " + SearchResultObservCollection.Count + " files"; }));

                Application.Current.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate { listViewResults.ItemsSource = SearchResultObservCollection; }));
            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error t09");
            }
        }

        #endregion

        #region FoundInfo

        /// <summary>
        /// Called once per hit. The text fields are built on the calling thread, the label update
        /// is posted without waiting, and the add waits until it has run on the UI thread.
        /// </summary>
        private void Searcher_FoundInfo(FileSearcher.FoundInfoEventArgs e, string distinctName)
        {
            try
            {
                string path;
                string size;
                string lastmodified;
                string fileName;

                // Entries that are not FileInfo get an empty size column.
                if (e.Info is FileInfo)
                    size = GetBytesStringKB(((FileInfo) e.Info).Length);
                else
                    size = "";

                lastmodified = e.Info.LastWriteTime.ToShortDateString() + " " + e.Info.LastWriteTime.ToShortTimeString();

                path = e.Info.FullName;
                fileName = e.Info.Name;

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(delegate { lblResultCount.Content = "Found: " + path; }));

                // The add runs on the UI thread because in duplicates mode this collection is
                // already bound to the list view; the check box is also read there.
                Dispatcher.Invoke(new Action(delegate
                {
                    // In duplicates mode the row gets full details; a non-empty distinctName puts
                    // that name in the row with "not available" size and date; otherwise the
                    // file's own name is used.
                    if (cbFindDuplicates.IsChecked.Value)
                        SearchResultObservCollection.Add(new SearchResults {Path = path, Size = size, LastModified = lastmodified, FileName = fileName, IsSelected = false});
                    else if (distinctName.Length > 0)
                        SearchResultObservCollection.Add(new SearchResults {Path = path, Size = "not available", LastModified = "not available", FileName = distinctName, IsSelected = false});
                    else
                        SearchResultObservCollection.Add(new SearchResults {Path = path, Size = size, LastModified = lastmodified, FileName = fileName, IsSelected = false});
                }));
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error gv9");
            }
        }

        #endregion

        /// <summary>
        /// Uses the rows of the previous search as input. It empties the collection and the path
        /// dictionary, then queues one search for each old file name under tbDir, with
        /// subdirectories and no date limits; the hits come back through Searcher_FoundInfo into
        /// the same collection. If no search has run yet, the collection is null, the list copy
        /// throws and the catch reports it.
        /// </summary>
        private void searchDuplicates()
        {
            try
            {
                dgResults.ItemsSource = null;
                dgResults.Items.Clear();
                distinctListOfFilePath.Clear();

                // The copy is taken before Clear because the loop still needs the old rows.
                var cloneList = new List<SearchResults>(SearchResultObservCollection);
                SearchResultObservCollection.Clear();

                foreach (var selectItem in cloneList)
                {
                    var param = new FileSearcher.SearcherParams
                    (
                        tbDir.Text.Trim(),
                        true,
                        selectItem.FileName,
                        false,
                        DateTime.Now,
                        false,
                        DateTime.Now
                    );

                    // The queued searches run at the same time on pool threads, so the order of
                    // the hits isn't fixed; the two DateTime.Now values don't matter because both
                    // date flags are false.
                    ThreadPool.QueueUserWorkItem(Searcher.Start, new object[] {param, false, false, true, selectItem.FileName});
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error gb9");
            }
        }

        /// <summary>
        /// Unhooks the search events and saves the folder, the subdirectory choice and the file
        /// name for the next Window_Loaded.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Searcher.FoundInfo -= Searcher_FoundInfo;
            Searcher.FinishedSearch -= finished;
            FileSearcher.UserConfig.Data.SearchDir = tbDir.Text;
            FileSearcher.UserConfig.Data.IncludeSubDirsChecked = cbIncludeSubdirectories.IsChecked.Value;
            FileSearcher.UserConfig.Data.FileName = tbFileName.Text;
            FileSearcher.UserConfig.Save();
        }

        private void listViewResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A path is only set after exactly one row has been selected.
                if (String.IsNullOrWhiteSpace(selectedPathListView))
                {
                    MessageBox.Show("Path Is Empty", "Orphan File");
                    return;
                }

                Path.GetDirectoryName(selectedPathListView);
                // Paths without an extension are refused, and any other path goes to
                // Process.Start; errors here appear in a message box, unlike the grid handler,
                // which uses the crash report.
                if (Path.GetExtension(selectedPathListView).ToLower() == "")
                {
                    MessageBox.Show("No program associated to this file", "Orphan File");
                    return;
                }

                Process.Start(selectedPathListView);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error gg9");
            }
        }

        private void dgResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(selectedPathGridView))
                {
                    MessageBox.Show("Path Is Empty", "Orphan File");
                    return;
                }

                Path.GetDirectoryName(selectedPathGridView);
                if (Path.GetExtension(selectedPathGridView).ToLower() == "")
                {
                    MessageBox.Show("No program associated to this file", "Orphan File");
                    return;
                }

                // Same extension rule as the list view handler.
                Process.Start(selectedPathGridView);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error gx9");
            }
        }

        private void menuOpenDir_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(selectedPathGridView))
            {
                MessageBox.Show("Path Is Empty", "Orphan File");
                return;
            }
            // Opens the folder that holds the selected grid file.
            Process.Start(Path.GetDirectoryName(selectedPathGridView));
        }

        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button text decides the direction, so Check All and Uncheck All alternate on
                // each click.
                if (btnCheckAll.Content.ToString() == "Check All")
                {
                    isChecked = true;
                    btnCheckAll.Content = "Uncheck All";
                }
                else
                {
                    isChecked = false;
                    btnCheckAll.Content = "Check All";
                }

                // The collection shown is the one checked: the duplicates-only one while the clean
                // button is GreenYellow, as btnDeleteAllChecked_Click picks it.
                ObservableCollection<SearchResults> shown = (btnCleanSingleFiles.Background as SolidColorBrush)?.Color == Colors.GreenYellow
                    ? SearchResultObservCollectionNoSingles : SearchResultObservCollection;
                // Every item in the chosen collection gets the flag, filtered out or not, and
                // btnDeleteAllChecked_Click later deletes by this flag.
                foreach (var item in shown) item.IsSelected = isChecked;
                // Resetting ItemsSource makes the list view rebuild its rows from the collection.
                listViewResults.ItemsSource = null;
                listViewResults.Items.Clear();
                listViewResults.ItemsSource = shown;

                // ContainerFromIndex returns null for rows that have not been generated, so only
                // realized grid rows are updated; column 3 is cast to a CheckBox.
                for (var i = 0; i < dgResults.Items.Count; i++)
                {
                    var row = (DataGridRow) dgResults.ItemContainerGenerator.ContainerFromIndex(i); //get the row 
                    if (row != null) (dgResults.Columns[3].GetCellContent(row) as CheckBox).IsChecked = isChecked;
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error g49");
            }
        }

        private void btnDeleteAllChecked_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The answer is read afterwards from WpfMessage.isOkClicked.
                WpfMessage.TopMostMessageBox("Do you want to delete all selected files?\n", true, false);
                if (!WpfMessage.isOkClicked) return;

                // The GreenYellow flag decides which collection is deleted from, the same choice
                // that Check All and the filter make.
                if ((btnCleanSingleFiles.Background as SolidColorBrush)?.Color == Colors.GreenYellow)
                {
                    foreach (var item in SearchResultObservCollectionNoSingles)
                        if (item.IsSelected)
                            File.Delete(item.Path);
                }
                else
                {
                    // A failed File.Delete throws, which ends the loop and skips refreshGrids; the
                    // catch reports the error.
                    foreach (var item in SearchResultObservCollection)
                        if (item.IsSelected)
                            File.Delete(item.Path);
                }

                // The search runs again so the lists drop the deleted files, and the clean-button
                // flag is reset.
                refreshGrids();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error g99");
            }
        }

        private void dgResults_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                var selectedItems = dgResults.SelectedItems;
                // The path is only replaced when exactly one row is selected; with several rows
                // selected, the previous path stays.
                foreach (SearchResults item in selectedItems)
                    if (selectedItems.Count == 1)
                        selectedPathGridView = item.Path;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error gb9");
            }
        }

        private void listViewResults_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selectedItems = listViewResults.SelectedItems;
                foreach (SearchResults item in selectedItems)
                    if (selectedItems.Count == 1)
                        selectedPathListView = item.Path;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error gc9");
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnDeleteListView_Click(object sender, RoutedEventArgs e)
        {
            // Both delete buttons act on the checked rows of the collection picked by the
            // GreenYellow flag.
            btnDeleteAllChecked_Click(null, null);
        }

        private void btnDeleteDataGrid_Click(object sender, RoutedEventArgs e)
        {
            btnDeleteAllChecked_Click(null, null);
        }

        private void cbDuplicates_Checked(object sender, RoutedEventArgs e)
        {
            // Any change here resets the clean-button flag, so operations go back to the full
            // collection.
            btnCleanSingleFiles.Background = new SolidColorBrush(Colors.LightGray);
            // Duplicates and the clean button only show while distinct names is checked; turning
            // distinct names on clears orphan files, and turning it off clears duplicates.
            if (cbDistinctNames.IsChecked.Value)
            {
                cbFindDuplicates.Visibility = Visibility.Visible;
                btnCleanSingleFiles.Visibility = Visibility.Visible;
                cbOrphanFiles.IsChecked = false;
            }
            else
            {
                cbFindDuplicates.Visibility = Visibility.Collapsed;
                btnCleanSingleFiles.Visibility = Visibility.Collapsed;
                cbFindDuplicates.IsChecked = false;
            }
        }

        private void cbOrphanFiles_Checked(object sender, RoutedEventArgs e)
        {
            btnCleanSingleFiles.Background = new SolidColorBrush(Colors.LightGray);
            // Orphan mode hides the duplicates box and clears both duplicates and distinct names;
            // unchecking orphan mode changes nothing here.
            if (cbOrphanFiles.IsChecked.Value)
            {
                cbFindDuplicates.Visibility = Visibility.Collapsed;
                cbFindDuplicates.IsChecked = false;
                cbDistinctNames.IsChecked = false;
            }
        }

        private void tbSearchList_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ICollectionView view;
                // The filter goes on the default view of the collection picked by the GreenYellow
                // flag; that view stays filtered when the list is rebound to the same collection.
                if ((btnCleanSingleFiles.Background as SolidColorBrush)?.Color == Colors.GreenYellow)
                    view = CollectionViewSource.GetDefaultView(SearchResultObservCollectionNoSingles);
                else
                    view = CollectionViewSource.GetDefaultView(SearchResultObservCollection);

                // string.Contains is ordinal and case-sensitive, and empty text matches every row.
                Predicate<object> predicate = item => ((SearchResults) item).FileName.Contains(tbSearchList.Text);
                view.Filter = predicate;
                listViewResults.ItemsSource = view;

                dgResults.Items.Refresh();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error gt9");
            }
        }

        private void contextOpenDirectory_Click(object sender, RoutedEventArgs e)
        {
            // Opens the folder that holds the selected list file.
            if (String.IsNullOrWhiteSpace(selectedPathListView))
            {
                MessageBox.Show("Path Is Empty", "Orphan File");
                return;
            }
            Process.Start(Path.GetDirectoryName(selectedPathListView));
        }

        private void cbIncludeSubdirectories_Checked(object sender, RoutedEventArgs e)
        {
            // A yellow Start button means the search will include subdirectories.
            if (cbIncludeSubdirectories.IsChecked.Value)
                btnStart.Background = new SolidColorBrush(Colors.Yellow);
            else
                btnStart.Background = new SolidColorBrush(Colors.Transparent);
        }

        private void tbFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the name box tint in step with its text.
            ColorCheckBoxSearch();
        }
    }
}
