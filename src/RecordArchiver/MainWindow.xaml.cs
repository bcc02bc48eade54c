/*
 * Records audio through winmm's MCI string commands, saves each take as a .wav in the records
 * folder, and stores the file's bytes with the typed details in a SQLite table; it then lists,
 * searches, plays, edits and deletes those rows. A recording runs from btnRecord_Click to
 * btnStopRecording_Click, which saves the file and starts bgwSaveStream2Db: its DoWork reads the
 * file into recordBytes and its completion handler inserts the row. Playback relies on the id and
 * recordFullPath fields, which a grid click or the Play Last query sets; when the .wav is missing,
 * its blob is first written back to disk in the background. A single one-second DispatcherTimer
 * counts seconds while IsRecording is set and shows the play position otherwise. At load, the
 * config file's first line must name the records database, and a login or first-user dialog runs
 * before the grid fills.
 */
using BeltaRio;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace RecordArchiver
{
public partial class MainWindow : Window
    {
        /// <summary>
        /// Ticks once a second; while IsRecording is set it counts recorded seconds in
        /// iTimeCounter, otherwise it refreshes the playback position label.
        /// </summary>
        DispatcherTimer timerPlayRecord;
        /// <summary>
        /// Toggles imgWorking every 200 ms while recording, which gives a blinking indicator.
        /// </summary>
        DispatcherTimer timerBlink;

        /// <summary>
        /// Runs ConvertFileToBytes off the UI thread after a take is saved; its completion handler
        /// runs back on the UI thread and inserts the row.
        /// </summary>
        BackgroundWorker bgwSaveStream2Db;
        /// <summary>
        /// Writes a record's stored blob back to recordFullPath when the .wav is not on disk, and
        /// its completion handler then plays it.
        /// </summary>
        BackgroundWorker backgroundWorkerExtractRecord;

        /// <summary>
        /// Passed, together with each database path, to every DalSQLite and to the login and
        /// credentials dialogs.
        /// </summary>
        internal const string pass = "abanicoV";

        /// <summary>
        /// Binds to winmm's ANSI MCI string entry point; every call here passes an empty return
        /// string, a length of 0 and window 0, so only the command text matters.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int mciSendString(
                        string lpstrCommand,
                        string lpstrReturnString,
                        int uReturnLength,
                        int hwndCallback);

        /// <summary>
        /// Both paths sit beside the executable: config.txt's first line names the records
        /// database, while RecordArchiver.db holds the T_admin table used for login.
        /// </summary>
        string configPath = AppDomain.CurrentDomain.BaseDirectory + "config.txt";
        string DBadminPath = AppDomain.CurrentDomain.BaseDirectory + "RecordArchiver.db";

        /// <summary>
        /// Built from the process working directory, which can differ from the executable folder
        /// used for the two paths above.
        /// </summary>
        string recordsDirPath = Environment.CurrentDirectory + "\\records";

        bool IsRecording;

        MediaPlayer mediaPlayer = new MediaPlayer();

        /// <summary>
        /// Set by btnStopRecording_Click and read by both bgwSaveStream2Db handlers, carrying the
        /// saved file from the save to the insert.
        /// </summary>
        string randomFileNamePath, wavCommand;

        string DBpath;

        /// <summary>
        /// Filled by ConvertFileToBytes on the worker thread, then read by the completion handler
        /// as the blob to insert.
        /// </summary>
        byte[] recordBytes;

        /// <summary>
        /// Seconds counted by timerPlayRecord_Tick during a recording; it is reset to 0 after the
        /// insert.
        /// </summary>
        int iTimeCounter = 0;
        /// <summary>
        /// Set only in mediaOpened, and it stays TimeSpan.Zero until a file has opened, a value
        /// that play() treats as an unknown duration.
        /// </summary>
        TimeSpan mediaNaturalDuration;

        /// <summary>
        /// Where the selected record's .wav is expected in the records folder; the grid click or
        /// btnPlay_Click sets it, and the extract worker and play use it.
        /// </summary>
        string recordFullPath;

        /// <summary>
        /// Copies of the selected grid row's columns, filled by dgRecords_MouseLeftButtonUp and
        /// passed to the delete prompt and the details editor.
        /// </summary>
        string QueryFromLastLoad, callWith, reference, details, phoneNumber;
        /// <summary>
        /// Key of the selected or last-played record, shared by the grid handlers, btnPlay_Click
        /// and the extract worker.
        /// </summary>
        string id;

        public MainWindow()
        {
            InitializeComponent();      
            
            // MCI splits its command string on spaces, so a records path containing a space would
            // break the later save command; the process is killed before any timers or workers are
            // set up.
            if (recordsDirPath.Contains(" ")) 
            {
                MessageBox.Show("The directory contains spaces, please choose dfferent directory", "Error");
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            timerPlayRecord = new DispatcherTimer();
            timerPlayRecord.Interval = TimeSpan.FromSeconds(1);
            timerPlayRecord.Tick += timerPlayRecord_Tick;

             timerBlink = new DispatcherTimer();
            timerBlink.Interval = TimeSpan.FromMilliseconds(200);
            timerBlink.Tick += timerBlink_Tick;        
            
            bgwSaveStream2Db = new BackgroundWorker();
            bgwSaveStream2Db.DoWork += new DoWorkEventHandler(bgwSaveStream2Db_DoWork);
            bgwSaveStream2Db.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwSaveStream2Db_RunWorkerCompleted);

            backgroundWorkerExtractRecord = new BackgroundWorker();
            backgroundWorkerExtractRecord.DoWork += new DoWorkEventHandler(backgroundWorkerExtractRecord_DoWork);
            backgroundWorkerExtractRecord.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerExtractRecord_RunWorkerCompleted);
            // MediaOpened fires some time after Open returns, so the natural duration can only be
            // captured in this handler.
            mediaPlayer.MediaOpened += new System.EventHandler(mediaOpened);
        }

        private void mediaOpened(object sender, EventArgs e)  
        { 
            try
            {
                // A .wav of 100 bytes or less holds little beyond its header, so it is reported as
                // a failed capture and no duration is read from it.
                if (new FileInfo(recordFullPath).Length > 100)
                {
                    mediaNaturalDuration = mediaPlayer.NaturalDuration.TimeSpan;
                }
                else
                {
                    Tools.Core.WpfWindow.ShowCrashReport("Please Check Your Microphone", "Error bq9");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error md6");
            }
        }

        private void loadComboBoxes()
        {
            // Example: i = 0..9 adds "00".."09" to all three boxes, and i = 10..59 adds 10..59 to
            // minutes and seconds only, so hours offers ten entries while minutes and seconds
            // offer sixty each.
            for (int i = 0; i < 60; i++)
            {
                if (i < 10)
                {
                    comboHours.Items.Add("0" + i);
                    comboMinutes.Items.Add("0" + i);
                    comboSeconds.Items.Add("0" + i);
                }
                else
                {
                    comboMinutes.Items.Add(i);
                    comboSeconds.Items.Add(i);
                }
            }
            comboToZero();
        }

        private void comboToZero()
        {
            comboSeconds.SelectedIndex = 0;
            comboMinutes.SelectedIndex = 0;
            comboHours.SelectedIndex = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Directory.Exists(recordsDirPath))
                    Directory.CreateDirectory(recordsDirPath);

                // On first run the config file is created with placeholder text and frmConfigDB is
                // shown modally; the first line is read again after the dialogs, so DBpath takes
                // whatever the file holds once they close.
                if( !File.Exists(configPath))
                {
                    File.WriteAllText(configPath, "Choose Config File", Encoding.UTF8);
                    frmConfigDB f = new frmConfigDB();
                        f.ShowDialog();
                }

                string[] lines = File.ReadAllLines(configPath);

                // An empty config file makes lines[0] throw, and the catch below reports it.
                DBpath = lines[0];


                // A first line that names no existing file opens the same dialog again.
                if (!File.Exists(DBpath))
                {
                    frmConfigDB f = new frmConfigDB();
                    f.ShowDialog();
                }

                lines = File.ReadAllLines(configPath);

                DBpath = lines[0];

                // The start-time combos are filled before anything can play, and the login dialog
                // is shown before the grid is loaded from DBpath.
                loadComboBoxes();
                LoginForm();
                search("");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error jd6");
            }
        }

        private void changeCredentials(bool IsInsertNewUser, string userName)
        {
            beltaRio.frmChangeCredentials changeCred = new beltaRio.frmChangeCredentials(IsInsertNewUser);
            // A non-empty name means an existing account, so its user name is shown but locked and
            // only the other credentials can change.
            if(userName.Length > 0)
            {
                changeCred.txtUserName.IsEnabled = false; 
                changeCred.txtUserName.Text = userName;
                changeCred.userName = userName;
            }
            changeCred.pass = pass;
            changeCred.dbPath = DBadminPath;
            changeCred.ShowDialog();
        }

        private void LoginForm()
        {  
            try
            {
                DalSQLite DalSql = new DalSQLite(DBadminPath, pass);
                string sqlText = "select count(*) from T_admin";

                // No rows in T_admin means no account exists yet, so the credentials dialog opens
                // in new-user mode instead of the login.
                if (Convert.ToInt16(DalSql.fnExecuteScalarSqLite(sqlText)) == 0)
                {
            
                    changeCredentials(true, "");
                }
                else
                {
                    beltaRio.frmLogin login = new beltaRio.frmLogin
                    {
                        pass = pass,
                        dbPath = DBadminPath
                    };
                    login.ShowDialog();

                    // Cancelling the login closes the main window.
                    if (login.IsCancelClosing)
                        Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "dj4");
            }

        }

        private void search(string s)
        {
            // Dispatcher.Invoke runs the grid update on the UI thread, passing empty search text
            // and an empty query to refreshListRecords.
            this.Dispatcher.Invoke(() =>
            {
                DalSQLite d = new DalSQLite(DBpath, pass);            
                dgRecords.ItemsSource = d.refreshListRecords("", "").DefaultView;
                dgRecords.RowHeight = 22;
                dgRecords.MaxColumnWidth = 100;
            });
            
        }
        
        private void btnRecord_Click(object sender, RoutedEventArgs e)
        {
            // Existing details are offered for clearing only when the With box has text; otherwise
            // they are kept for the new take.
            if (!String.IsNullOrWhiteSpace(txtWith.Text))
            {
                if (MessageBox.Show("Do you want to clean text boxes?", "Question",
                                   MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    txtWith.Text = txtDetails.Text = txtReference.Text = txtPhone.Text = "";
                }             
            }
            // Any playback is stopped first, so the player and the shared timer are free for the
            // recording counter.
            btnStopPlaying_Click(null, null);

            IsRecording = true;
            btnStopRecording.IsEnabled = IsRecording;
            timerBlink.Start();
            timerPlayRecord.Start();
            groupPlay.IsEnabled = false;
            btnRecord.IsEnabled = false;
            // MCI opens a new waveaudio device under the alias recsound and starts capturing into
            // it; the stop handler saves and closes that same alias.
            mciSendString("open new Type waveaudio Alias recsound", "", 0, 0);
            mciSendString(@"record recsound", "", 0, 0);

        }

        private void btnStopRecording_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first 6 hex digits of a GUID in N format name the file, giving for example
                // a1b2c3.wav under the records folder.
                string id = Guid.NewGuid().ToString("N").Substring(0, 6);

                randomFileNamePath = recordsDirPath +  "\\" + id +".wav";

                wavCommand = (@"save recsound" + " "  + randomFileNamePath);
                IsRecording = false;
                timerBlink.Stop();
                timerPlayRecord.Stop();

                groupPlay.IsEnabled = !IsRecording;
                btnRecord.IsEnabled = !IsRecording;
                btnStopRecording.IsEnabled = IsRecording;

                // save must come before close, because closing the recsound device discards any
                // audio that has not been saved.
                mciSendString(wavCommand, "", 0, 0);
                mciSendString("close recsound ", "", 0, 0);

                // The file is read on the worker thread and inserted in the completion handler, so
                // the text boxes are read when the save finishes, not when stop is clicked.
                bgwSaveStream2Db.RunWorkerAsync();
                // Example: after 5 ticks iTimeCounter is 5, so the label shows 00:00:05, and the
                // post-increment leaves 6, which the insert turns back into 5 with iTimeCounter -
                // 1.
                lblStatus.Content = "Recorded " + convertPlayTime(iTimeCounter++) +  " seconds at: " + DateTime.Now.ToLongTimeString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "dd7");
            }
        }

        /// <summary>
        /// Reads the whole file into the recordBytes field, which the completed handler then stores as
        /// the blob. Files over int.MaxValue bytes cannot be cast to a length.
        /// </summary>
        public byte[] ConvertFileToBytes(string filePath)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open))
            {
                BinaryReader br = new BinaryReader(fs);
                this.recordBytes = br.ReadBytes((int)fs.Length);
                fs.Close();
            }
            return this.recordBytes;
        }

        /// <summary>
        /// Runs on a pool thread; an exception leaves recordBytes unchanged, and the completion
        /// handler still runs.
        /// </summary>
        private void bgwSaveStream2Db_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ConvertFileToBytes(randomFileNamePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "dd4");
            }
        }

        public string convertPlayTime(double playTime)
        {
            // The cast drops fractions, then TimeSpan's default format gives hh:mm:ss; for
            // example, 75.9 becomes 00:01:15.
            TimeSpan t = TimeSpan.FromSeconds((int)playTime);
            return t.ToString();
        }     
        private void bgwSaveStream2Db_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Regex.Split on "records" keeps the text after it: for C:\app\records\a1b2c3.wav,
                // item 1 is \a1b2c3.wav, and removing the backslashes leaves a1b2c3.wav as the
                // stored randomFileName.
                string randomFileName = Regex.Split(randomFileNamePath, "records")[1].Replace("\\","");
                DalSQLite DalSql = new DalSQLite(DBpath, pass);
                // The stored length is iTimeCounter - 1, which undoes the extra increment made
                // when the stop label was written.
                DalSql.InsertRecordBlob(txtWith.Text, txtDetails.Text, txtReference.Text, txtPhone.Text, recordBytes, iTimeCounter - 1, "True", 0, 0, 0, randomFileName);
                this.iTimeCounter = 0;       
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "dv7");
            }
        }

        private void backgroundWorkerExtractRecord_DoWork(object sender, DoWorkEventArgs e)
        {
            DalSQLite d = new DalSQLite(DBpath, pass);
            // Uses the id and recordFullPath fields that btnPlay_Click set just before starting
            // the worker.
            d.getBlobRecordAndSaveIt(id, recordFullPath);
        }

        private void backgroundWorkerExtractRecord_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the blob has been written, so the file is on disk when
            // play opens it.
            btnStopPlaying_Click(null,null);
            play(recordFullPath);
        }

        private void timerBlink_Tick(object sender, EventArgs e)
        {
            if(imgWorking.IsVisible)
            {
                imgWorking.Visibility = Visibility.Hidden;
            }
            else
            {
                imgWorking.Visibility = Visibility.Visible;
            }
        }

        private void timerPlayRecord_Tick(object sender, EventArgs e)
        { 
            try
            {
                if (IsRecording)
                {
                   
                    lblStatus.Content = "Recording " + convertPlayTime(iTimeCounter++) + " seconds ";
                }
                else
                {
                    if (mediaPlayer.Source != null)
                    {
                        // When the position reaches the end, both timers stop and the transport
                        // buttons are disabled; the label still shows the final position.
                        if (mediaPlayer.Position == mediaPlayer.NaturalDuration)
                        {
                            timerBlink.Stop();
                            timerPlayRecord.Stop();
                            btnPause.IsEnabled = false;
                            btnStopPlaying.IsEnabled = false;
                        }
                        lblStatus.Content = String.Format("{0} / {1}",
                        mediaPlayer.Position.ToString(@"hh\:mm\:ss"), mediaNaturalDuration.ToString(@"hh\:mm\:ss"));
                    }
                    else
                    {
                        lblStatus.Content = "No file selected...";
                    }                    
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error bv7");
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DalSQLite d = new DalSQLite(DBpath, pass);

                // Button.ToString includes the button's Content, so the Play Last button is
                // recognised by its text; any other caller plays the id already chosen in the
                // grid.
                if (sender.ToString().Contains("Play Last"))
                {
                    // Ordering by daterecorded descending puts the latest recording first.
                    id = d.fnExecuteScalarSqLite("SELECT id from records ORDER BY daterecorded DESC limit 2");
                }

                if (String.IsNullOrWhiteSpace(id))
                {             
                    MessageBox.Show(id + "\nPlease Choose a song first");
                    return;
                }
                // Doubling single quotes keeps the id inside the SQL string literal; for example,
                // O'B becomes 'O''B'.
                string randomfilename = d.fnExecuteScalarSqLite("select randomFileName from records where id ='" + (id ?? "").Replace("'", "''") + "'");

                recordFullPath = recordsDirPath + "\\" + randomfilename;

                // When the .wav is not in the records folder, its blob is written there in the
                // background and played on completion; otherwise it plays at once.
                if (!File.Exists(recordFullPath))
                {
                    backgroundWorkerExtractRecord.RunWorkerAsync();
                }
                else
                {
                    btnStopPlaying_Click(null, null);
                    play(recordFullPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error bx7");
            }
        }

        private void play(string fullPath)
        {
            try
            {
                // Starting the timer here makes the position label update every second during
                // playback.
                timerPlayRecord.Start();
                btnPause.IsEnabled = true;
                btnStopPlaying.IsEnabled = true;
                mediaPlayer.Close();
                // Open returns before the media is ready, and mediaNaturalDuration is refreshed
                // later by mediaOpened.
                mediaPlayer.Open(new Uri(fullPath));

                // The start offset is the sum of the three combos; for example, 00, 01 and 30 give
                // 90 seconds.
                TimeSpan h = TimeSpan.FromHours(Int32.Parse(comboHours.Text));
                TimeSpan m = TimeSpan.FromMinutes(Int32.Parse(comboMinutes.Text));
                TimeSpan s = TimeSpan.FromSeconds(Int32.Parse(comboSeconds.Text));

                TimeSpan t = h + m + s;
                // A zero duration means no file has opened yet, so the offset is applied without a
                // check; a known duration no longer than the offset ends with a message instead.
                if (mediaNaturalDuration <= t)
                {
                    if(mediaNaturalDuration == TimeSpan.Zero)
                    {
                        Task.Delay(1000);
                    }
                    else
                    {
                        MessageBox.Show("The Start time you entered is greater then the actual record time, please change that", "Error");
                        return;
                    }
                }
                    
                mediaPlayer.Position = t;
                mediaPlayer.Play();                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error b57");
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {      
            // ShowDialog blocks until frmSearch closes, and then its text and querySearch drive
            // the grid reload.
            frmSearch search = new frmSearch();
            search.ShowDialog();

            DalSQLite d = new DalSQLite(DBpath, pass);            
            dgRecords.ItemsSource = d.refreshListRecords("", "").DefaultView;
            dgRecords.RowHeight = 22;
            dgRecords.MaxColumnWidth = 100;

            dgRecords.ItemsSource = d.refreshListRecords(search.txtPutSearch.Text.Trim(), search.querySearch).DefaultView;
                   
            QueryFromLastLoad = search.querySearch;
        }

        private void btnFastSearch_Click(object sender, RoutedEventArgs e)
        {
            // Called with null arguments after deletes, edits and tab switches to reload the grid
            // with the current fast-search text.
            DalSQLite d = new DalSQLite(DBpath, pass);
            dgRecords.ItemsSource = d.refreshListRecords(txtFastSearch.Text.Trim(), "").DefaultView;
        }

        private void txtFastSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return starts a search; other keys just edit the text.
            if(e.Key == Key.Return)
            {
                btnFastSearch_Click(null, null);
            }
        }

        private void dgRecords_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The right click may leave nothing selected, so an empty selection is refused
                // before any field is read.
                if (dgRecords.SelectedItems.Count == 0)
                {
                    MessageBox.Show("Please select a record first");
                    return;
                }
                // callWith, reference and id are read again from the selected row, however it was
                // selected (keyboard, or the right click itself).
                dgRecords_MouseLeftButtonUp(null, null);
                if (MessageBox.Show("Do you want to delete this record: " + callWith + " " + reference + " ?", "Question",
                                   MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return;
                }

                // Deletes by the id read from the selected row, then reloads the grid with the
                // fast-search text.
                string qry = "delete from records where id ='" + (id ?? "").Replace("'", "''") + "'";
                DalSQLite d = new DalSQLite(DBpath, pass);
                d.fnExecuteNonQuerySqLite(qry);
                btnFastSearch_Click(null, null);

            }catch(Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error vgf:");
            }
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {            
            // Stopping the timer freezes the position label until play() starts it again.
            timerPlayRecord.Stop();            
            mediaPlayer.Pause();           
        }

        private void tcSample_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from the DataGrid and combo boxes inside the tabs, so
            // only events raised by the TabControl itself reload the list.
            if (e.Source is TabControl)
            {
                if (tabRecordsList.IsSelected)
                {
                    btnFastSearch_Click(null, null);
                }
            }
        }
        
        private void btnChangePass_Click(object sender, RoutedEventArgs e)
        {
            DalSQLite d = new DalSQLite(DBadminPath, pass);
            // false opens the dialog for the existing account, and the non-empty name locks its
            // user name box.
            changeCredentials(false, d.getUserName().TrimEnd());
        }

        private void btnStopPlaying_Click(object sender, RoutedEventArgs e)
        {
            // Also called with null arguments before recording and before each play, to reset the
            // player and the buttons.
            btnStopPlaying.IsEnabled = false;
            btnPause.IsEnabled = false;
            timerPlayRecord.Stop();
            mediaPlayer.Stop();
        }

        private void dgRecords_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (dgRecords.SelectedItems.Count == 0)
                    return;

                // Columns are read by position: 0 is the id, 1 call with, 2 details, 3 reference
                // and 5 phone number.
                DataRowView s = (DataRowView)dgRecords.SelectedItems[0];

                id = Convert.ToString(s.Row.ItemArray[0]);
                callWith = Convert.ToString(s.Row.ItemArray[1]);
                details = Convert.ToString(s.Row.ItemArray[2]);
                reference = Convert.ToString(s.Row.ItemArray[3]);         
                phoneNumber = Convert.ToString(s.Row.ItemArray[5]);

                DalSQLite d = new DalSQLite(DBpath, pass);
                // The stored file name is looked up so that recordFullPath points where the .wav
                // is expected, whether or not the file exists yet.
                string randomfilename = d.fnExecuteScalarSqLite("select randomFileName from records where id ='" + (id ?? "").Replace("'", "''") + "'");

                recordFullPath = recordsDirPath + "\\" + randomfilename;
            }catch(Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error b87");
            }
        }

        private void dgRecords_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (dgRecords.SelectedItems.Count == 0)
                {
                    MessageBox.Show("Please select a record first");
                    return;
                }
                // The dialog is filled from the fields set by the last left-button selection, and
                // the grid is reloaded after it closes so edits show.
                frmUpdateDetails f = new frmUpdateDetails
                {
                    pass = pass,
                    DBpath = this.DBpath,

                    lblID = { Content = id },
                    txtCallWith = { Text = callWith },
                    txtConversationDetails = { Text = details },
                    txtPhoneNumber = { Text = phoneNumber },
                    txtReference = { Text = reference },

                };
                f.ShowDialog();
                btnFastSearch_Click(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "74x");
            }
        }
    }
}
