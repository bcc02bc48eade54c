namespace Tools.Network.translator
{
    using RavSoft.GoogleTranslator;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.IO;
    using System.Management;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Threading;
    using Tools.Core;
    using Tools.Core.TaskBar;
    using WpfTray.Tools.QueryMSSql;
    using controls.alvirex;

    public partial class FrmTranslator : Window
    {
        /// <summary>
        /// Acts as a one-shot timer: runErrorStatusBar starts it and its own Tick handler stops it.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private string _phrase;
        private bool isPaste;
        /// <summary>
        /// Assigned only after a translation that reports no error.
        /// </summary>
        private string _translationSpeakUrl; 
        /// <summary>
        /// Kept as a field so the catch in btnOpenTranslationFile_Click can still show the path it
        /// tried.
        /// </summary>
        private string filePath; 
        private bool isActivatedOnce=false; 
        /// <summary>
        /// The phrase goes into the source box raw; Window_Loaded unescapes it later, after the
        /// controls are loaded.
        /// </summary>
        public FrmTranslator(string phrase)
       
        {
            InitializeComponent();
            

            fromLanguage.SelectedIndex = 0;
            toLanguage.SelectedIndex = 0;
            _phrase = phrase;
 
                textBoxSource.Text = phrase;
           
            // Hooks paste commands on the source box so OnPaste can rewrite escaped text. Setting
            // Text directly bypasses this hook.
            DataObject.AddPastingHandler(textBoxSource, OnPaste);
             
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // A colored status message stays visible for four seconds before the tick resets it.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 4);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            try { 
            String text = e.DataObject.GetData(typeof(String)) as String;
            if (text != null && text.Contains("\\u"))
            {
                var newText = Regex.Unescape(text);
                if (newText != text)
                {
                    e.CancelCommand();
                    Clipboard.SetText(newText);
                    ApplicationCommands.Paste.Execute(null, (TextBox)sender);
                          
                    // Restore Clipboard
                    Clipboard.SetText(text);
                }
            }
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error 98u");
            }
        }

    

        /// <summary>
        /// Restores the label's normal look and stops the timer, so each status color lasts one
        /// interval.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            lblUpdate.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            lblUpdate.Foreground = Brushes.Black;
            dispatcherTimer.Stop();
        }


        private void btnTranslate_Click(object sender, RoutedEventArgs e)
        {
            // Created outside the try so the finally block can read TranslationTime even when
            // translation fails or is skipped.
            Translator tr = new Translator();

            try
            {
                // Whitespace-only text counts as empty.
                if (textBoxSource.Text.Trim() == "")
                {
                    Core.WpfWindow.ShowCrashReport("Empty Source to translate..", "");
                }
                else if (textBoxSource.Text.Contains("\\u"))
                {
                    Core.WpfWindow.ShowCrashReport("First you need to convert it from UNICODE", "");
                }
                else
                {
                    // The combo boxes' display texts are passed as the language names, and the
                    // source text is trimmed.
                    textBoxTarget.Text = tr.Translate(textBoxSource.Text.Trim(), fromLanguage.Text, toLanguage.Text);
                    // Failures the translator reports through Error are shown here; thrown
                    // exceptions go to the catch.
                    if (tr.Error == null)
                    {
                        _translationSpeakUrl = tr.TranslationSpeechUrl;
                    }
                    else
                    {
                        Core.WpfWindow.ShowCrashReport(tr.Error.Message, "Error gt4");
                    }

                }
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.Message, "Error gww");
            }
            finally
            {
                // Runs on every path, including the empty-source message, and truncates the time
                // to whole milliseconds, so 123.9 ms shows as 123.
                lblUpdate.Content = string.Format(" Translated in {0} mSec", (int)tr.TranslationTime.TotalMilliseconds);
            }
        }
    /// <summary>
    /// Checks index 1, then 2, then 3, matching either combo box, and the first match wins. For
    /// example, from 2 and to 1 gives "Spanish.txt". When neither side is 1 to 3 the result is an
    /// empty string, so the later file read fails into its catch.
    /// </summary>
    private string chooseLogFile()
        {
            if ((fromLanguage.SelectedIndex == 1) || (toLanguage.SelectedIndex == 1))
            {
                return "Spanish.txt";
            }
            if ((fromLanguage.SelectedIndex == 2) || (toLanguage.SelectedIndex == 2))
            {
                return "Hebrew.txt";
            }
            if ((fromLanguage.SelectedIndex == 3) || (toLanguage.SelectedIndex == 3))
            {
                return "Portuguese.txt";
            }
            return "";
        }

        private void fromLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            changeBGcolorBtLanguage(fromLanguage.SelectedIndex, toLanguage.SelectedIndex);
            string logFilePath = chooseLogFile();
        }

        /// <summary>
        /// Prevents equal languages only for indexes 0 and 1: both 0 moves from to 1, and both 1
        /// moves from to 0. Equal higher indexes are left as they are.
        /// </summary>
        private void toLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((toLanguage.SelectedIndex == 0) && (fromLanguage.SelectedIndex == 0))
            {
                fromLanguage.SelectedIndex = 1;
            }
            if ((toLanguage.SelectedIndex == 1) && (fromLanguage.SelectedIndex == 1))
            {
                fromLanguage.SelectedIndex = 0;
            }
            
            changeBGcolorBtLanguage(fromLanguage.SelectedIndex, toLanguage.SelectedIndex);
        }

        /// <summary>
        /// Maps indexes 0 to 5 to colors. Any other index, including -1 for no selection, leaves
        /// the background unchanged.
        /// </summary>
        private void changeBGcolorBtLanguage(int selectedFrom, int selectedTo)

        {
            switch (selectedFrom)
            {
                case 0:
                    textBoxSource.Background = new SolidColorBrush(System.Windows.Media.Colors.Snow);
                    break;
                case 1:
                    textBoxSource.Background = new SolidColorBrush(System.Windows.Media.Colors.LimeGreen);
                    break;
                case 2:
                    textBoxSource.Background = new SolidColorBrush(System.Windows.Media.Colors.LightSkyBlue);
                    break;
                case 3:
                    textBoxSource.Background = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
                    break;
                case 4:
                    textBoxSource.Background = new SolidColorBrush(System.Windows.Media.Colors.LightSlateGray);
                    break;
                case 5:
                    textBoxSource.Background = new SolidColorBrush(System.Windows.Media.Colors.LemonChiffon);
                    break;
            }

            switch (selectedTo)
            {
                case 0:
                    textBoxTarget.Background = new SolidColorBrush(System.Windows.Media.Colors.Snow);
                    break;
                case 1:
                    textBoxTarget.Background = new SolidColorBrush(System.Windows.Media.Colors.LimeGreen);
                    break;
                case 2:
                    textBoxTarget.Background = new SolidColorBrush(System.Windows.Media.Colors.LightSkyBlue);
                    break;
                case 3:
                    textBoxTarget.Background = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
                    break;
                case 4:
                    textBoxTarget.Background = new SolidColorBrush(System.Windows.Media.Colors.LightSlateGray);
                    break;
                case 5:
                    textBoxTarget.Background = new SolidColorBrush(System.Windows.Media.Colors.LemonChiffon);
                    break;
            }
        }

        private void btnSwitchlang_Click(object sender, RoutedEventArgs e)
        {
            // Both indexes are read before either is assigned, because the first assignment would
            // otherwise overwrite the value the swap needs.
            int fromIndex = fromLanguage.SelectedIndex;
            int toIndex = toLanguage.SelectedIndex;
            fromLanguage.SelectedIndex = toIndex;
            toLanguage.SelectedIndex = fromIndex;
            changeBGcolorBtLanguage(fromLanguage.SelectedIndex, toLanguage.SelectedIndex);
        }
               
        private void lblUpdate_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Clipboard.SetText(textBoxTarget.Text);
            lblUpdate.Content = "Translation Copied";
            

        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // The chained assignment clears both boxes.
            textBoxSource.Text = textBoxTarget.Text = "";
        }


        

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(textBoxTarget.Text);
            lblUpdate.Content = "Translation Copied";
            
        }

        private void checkBoxSpellCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Reads IsChecked.Value, which assumes a two-state checkbox whose IsChecked is never
            // null.
            textBoxSource.SpellCheck.IsEnabled = checkBoxSpellCheck.IsChecked.Value;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxSource.Focus();

          
            // Unescapes the phrase passed to the constructor once the window loads.
            if (  !String.IsNullOrEmpty(textBoxSource.Text))
            {
                // A phrase that is not valid escaped text, such as a file path, stays as given.
                try { textBoxSource.Text = Regex.Unescape(textBoxSource.Text); }
                catch (ArgumentException) { }
            }
        }

        /// <summary>
        /// Invalid escape sequences leave the text unchanged and show the error message.
        /// </summary>
        private void btnConvertUNICODE_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                textBoxSource.Text = Regex.Unescape(textBoxSource.Text);
            }
            catch (ArgumentException ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.Message, "Error 98v");
            }
        }

        private void btnShowGet_Click(object sender, RoutedEventArgs e)
        {
            // Writes a fixed example query address that does not depend on the current text or
            // languages.
            textBoxTarget.Text = "https://translate.google.com/?sl=es&tl=en&text=sin%20tapujos&op=translate";
        }

        private void btnSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both boxes must contain non-blank text before anything is stored.
                if (  String.IsNullOrWhiteSpace(textBoxSource.Text) || String.IsNullOrWhiteSpace(textBoxTarget.Text))
                {
                    Core.WpfWindow.ShowCrashReport("Please Translate the sentence first", "Message");
                    return;
                }

                // The source language is stored by its display text, and the connection string
                // comes from QueryMSSql.prepareConnString. Any return of zero or more counts as
                // success, so a return of 0 still shows the green message.
                int inserted = loadAppletSingleTone.InsertTranslation(textBoxSource.Text, textBoxTarget.Text, fromLanguage.Text, QueryMSSql.prepareConnString());
                if (inserted >=0)
                {
                    string toWrite = textBoxSource.Text + " = " + textBoxTarget.Text + " was appended at the SQL database in language: " + fromLanguage.Text;
                
                    runErrorStatusBar(toWrite, new SolidColorBrush(Colors.Green));
                }
                else
                {
                    runErrorStatusBar("Error y22: cannot insert field to SQL", new SolidColorBrush(Colors.Red));
                }
            }
            catch (Exception ex)
            {
                runErrorStatusBar("Error y22: " + ex.Message, new SolidColorBrush(Colors.Red));
            }


        }

        private void runErrorStatusBar(string err, Brush bgcolor)
        {
            // Invoke blocks until the label update runs at Background priority; the timer then
            // resets the label four seconds later.
            Application.Current.Dispatcher.Invoke(() =>
            {
                lblUpdate.Content = err;
                lblUpdate.Background = bgcolor;
                lblUpdate.Foreground = new SolidColorBrush(Colors.White);

            }, DispatcherPriority.Background);

            dispatcherTimer.Start();


        }

        private void btnOpenTranslationFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HW.crypto.frmCrypto frm = new HW.crypto.frmCrypto();
                // The file is looked up next to the running assembly, for example the assembly
                // folder followed by "\Hebrew.txt" when index 2 is selected.
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                filePath = strPath + "\\" + chooseLogFile();
                
                frm.inputTxt = File.ReadAllText(filePath, Encoding.UTF8);
                frm.fullPath = filePath;
                frm.Title = "CryptoPad " + filePath;
                // Clearing the change flag and hiding the marker keeps freshly loaded text from
                // showing as modified.
                frm.txtBoxDetails.IsChanged = false;
                frm.lblIsChanged.Visibility = Visibility.Collapsed;
                frm.Show();
            }
            catch
            {
                // Any failure, including a missing file or an empty file name, is reported as a
                // missing file along with the path that was tried.
                Core.WpfWindow.ShowCrashReport("No Such File Exists" + filePath, "Error y32"); 
            }

               

        }

        private void lblUpdate_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Shows the full status text, which may be longer than the label can display.
            Core.WpfWindow.ShowCrashReport(lblUpdate.Content.ToString(), "Message");
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            isActivatedOnce = false;
        }

        private void btnPasteSource_Click(object sender, RoutedEventArgs e)
        {
            // Assigns Text directly, so OnPaste does not run and escapes are not unescaped here.
            textBoxSource.Text  = Clipboard.GetText();
        }
    }
}
