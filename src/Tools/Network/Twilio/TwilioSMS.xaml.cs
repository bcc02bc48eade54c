/*
 * Lets an admin write a message, send it through WhatsUpClass, decode escaped Unicode in it, or
 * save it with recipient details to a SQL database. The access token is kept in UserConfig.
 * fetchPasswords loads it into both token fields, btnSave_Click writes back whichever field is
 * visible, and the show-token checkbox swaps between a masked PasswordBox and a plain TextBox.
 * Results go through runErrorStatusBar, which colours the status bar and restarts a four-second
 * timer; the timer's tick resets the colours and stops itself. The admin grid stays disabled until
 * the login control raises its admin event.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Tools.Core;
using FileSearcher;
using beltaRio;
using Tools.Core.TaskBar;
using WpfTray.Tools.QueryMSSql;
using MVVM_RadioButton.ViewModel;

namespace Tools.Network.Twilio
{
    public partial class TwilioSMS : Window
    {

        /// <summary>
        /// The timer runs once per Start because its tick stops it, so a status highlight lasts
        /// about four seconds after the latest message.
        /// </summary>
        readonly DispatcherTimer dispatcherTimer = new DispatcherTimer();        
        /// <summary>
        /// Both are filled from UserConfig by fetchPasswords: passCallMeBot from accountSID and
        /// passTextMeBot from accountToken. Only passTextMeBot is written back, in btnSave_Click.
        /// </summary>
        private string passCallMeBot;
        private string passTextMeBot;
        
        public TwilioSMS()
        {
            try
            {
                InitializeComponent();

                // Non-admins start with the admin grid disabled and the login border shown;
                // runEvent and runEventDisable later flip these same two properties.
                if (!controls.alvirex.constants.isToolsGlobalAdmin)
                {
                    GridAdmin.IsEnabled = false;
                    borderAdminLogin.Visibility = Visibility.Visible;
                }
                
                // Set status bar update timer --------------------
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 4);
                dispatcherTimer.Start();
                // The window is its own binding source, so XAML bindings resolve against its
                // public members.
                this.DataContext = this;

                // Checked and Unchecked share one handler per control, and the handler reads
                // IsChecked to tell which state it is in.
                checkBoxShowSID.Checked += new RoutedEventHandler(checkBoxShowSID_Checked);
                checkBoxShowSID.Unchecked += new RoutedEventHandler(checkBoxShowSID_Checked);
                radioTextMeBot.Checked += new RoutedEventHandler(radioTextMeBot_Checked);
                radioTextMeBot.Unchecked += new RoutedEventHandler(radioTextMeBot_Checked);
                frmLogin.IsAdminEvent += runEvent;
                frmLogin.notAdminEvent += runEventDisable;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.Message, "Error g9w");
            }
        }

        /// <summary>
        /// Raised by the login control on admin login. It re-enables the admin controls and hides
        /// the login border.
        /// </summary>
        void runEvent(Object sender, EventArgs e)
        {
            GridAdmin.IsEnabled = true;
            borderAdminLogin.Visibility = Visibility.Collapsed;
        }
        void runEventDisable(Object sender, EventArgs e)
        {
            GridAdmin.IsEnabled = false;
            borderAdminLogin.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Passing false loads the accountToken value into the token fields before the user starts
        /// typing.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fetchPasswords(false);            
            txtWhatsUp.Focus();            
        }

        /// <summary>
        /// Restores the idle status bar look. Stopping here makes each runErrorStatusBar call
        /// produce a single reset.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            statusBarTextBlock.Background = new SolidColorBrush(Colors.Transparent);
            statusBarTextBlock.Foreground = Brushes.Black;
            dispatcherTimer.Stop();
        }

        private void btnTextMeBot_Click()
        {
            // A literal backslash-u-zero sequence suggests escapes that were never decoded. The
            // user must confirm before sending, and cancelling returns before anything is sent or
            // shown.
            if (txtWhatsUp.Text.Contains(@"\u0"))
            {
                WpfMessage.TopMostMessageBox("Message seams to have code to convert, are you sure you want to send it over the wire?\n", true, false);
                if (!WpfMessage.isOkClicked) return;
            }
            // Reloading from UserConfig picks up a token saved just before sending.
            fetchPasswords(false);
            Title = "WhatsUp message with TextMeBot.com";
            // Double quotes are removed from the message and the number is trimmed. Success is
            // judged only by the returned text containing the marker string.
            string whatsUpResult = WhatsUpClass.sendWhatsUp(passTextMeBot, txtWhatsUp.Text.Replace("\"",""), tbNumber.Text.Trim());
            if (whatsUpResult.Contains("Success!"))
            {
                runErrorStatusBar("Message Sent OK", Brushes.YellowGreen);
            }
            else
            {
                runErrorStatusBar("Error nv8: " + whatsUpResult, Brushes.Red);
            }
            // Unchecking hides the plain-text token again after every send attempt, through
            // checkBoxShowSID_Checked.
            checkBoxShowSID.IsChecked = false;
        }

        /// <summary>
        /// The UI update runs through the application dispatcher, so callers on any thread can use
        /// this. Restarting the timer clears the highlight about four seconds later.
        /// </summary>
        void runErrorStatusBar(string err, Brush bgcolor)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                statusBarTextBlock.Text = err;
                statusBarTextBlock.Background = bgcolor;
                statusBarTextBlock.Foreground = Brushes.White;
            }));
            dispatcherTimer.Start();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same button either sends, when the radio is checked, or decodes escape
                // sequences in the message box in place.
                if (radioTextMeBot.IsChecked == true) btnTextMeBot_Click();
                else translateUNICODE(txtWhatsUp.Text);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error va1");                
            }
        }

        private void translateUNICODE(string escaped)
        {
            string unescaped = Regex.Unescape(escaped);
            txtWhatsUp.Text = unescaped;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(radioTextMeBot.IsChecked + "<<", "");
        }

        private void RadioButton_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            WpfWindow.ShowCrashReport(">>--" + radioTextMeBot.IsChecked + "--<<", "");
        }

        private void checkBoxSpellCheck_Checked(object sender, RoutedEventArgs e)
        {
            // The cast to bool requires IsChecked to be non-null, which holds for a two-state
            // checkbox.
            txtWhatsUp.SpellCheck.IsEnabled = (bool)checkBoxSpellCheck.IsChecked;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Whichever field is visible is saved, so edits made in the hidden one are ignored.
            if (checkBoxShowSID.IsChecked == true) passTextMeBot = tbPassToken.Text; else passTextMeBot = passwordBoxToken.Password;
            
            UserConfig.Data.accountToken = passTextMeBot;
            UserConfig.Save();
        }

        /// <summary>
        /// Callers pass true to load the accountSID value into the token fields instead of the
        /// token.
        /// </summary>
        public void fetchPasswords(bool isCallMeBot)
        {
            try
            {
                // this set passCallMeBot, passTextMeBot
                UserConfig.Load(); passCallMeBot = UserConfig.Data.accountSID; passTextMeBot = UserConfig.Data.accountToken;
                // A stored value containing "no data" counts as unset. The status bar asks for a
                // token and the fields keep their previous contents.
                if (passTextMeBot.Contains("no data"))
                {
                    statusBarTextBlock.Text = "Please Fill Token To TextMeBot";
                    return;

                }
                // Both the plain and masked fields get the same value, so toggling visibility
                // shows the same token.
                if (isCallMeBot) tbPassToken.Text = passwordBoxToken.Password = passCallMeBot; else tbPassToken.Text = passwordBoxToken.Password = passTextMeBot;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error vx1");
            }
        }

        private void checkBoxShowSID_Checked(object sender, RoutedEventArgs e)
        {
            if (checkBoxShowSID.IsChecked == true)
            {
                passwordBoxToken.Visibility = Visibility.Collapsed;
                // The plain box is refreshed from the loaded token, not from whatever was typed
                // into the PasswordBox.
                tbPassToken.Text = passTextMeBot;
                tbPassToken.Visibility = Visibility.Visible;
            }
            else
            {
                passwordBoxToken.Visibility = Visibility.Visible;
                tbPassToken.Visibility = Visibility.Collapsed;
            }            
        }

        private void radioTextMeBot_Checked(object sender, RoutedEventArgs e)
        {
            if (radioTextMeBot.IsChecked == true)
            {
                // This only runs when the radio is checked, so the argument is always false and
                // the accountToken value is loaded.
                fetchPasswords(!(bool)radioTextMeBot.IsChecked);
            }
        }

        /// <summary>
        /// Shows the full status text in a dialog, which helps when a long error is cut off in the
        /// bar.
        /// </summary>
        private void StatusBar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            WpfWindow.ShowCrashReport(statusBarTextBlock.Text, "Please Read:");
        }

        private void menuChooseNumber_Click(object sender, RoutedEventArgs e)
        {
            // Each menu handler here fills tbNumber with a fixed preset; all the handlers except
            // this one also set tbRecipientName.
            tbNumber.Text = "123123";
        }

        private void menuChooseRon_Click(object sender, RoutedEventArgs e)
        {
            tbNumber.Text = "972500000001";
            tbRecipientName.Text = "Alex Sample/Training";
        }

        private void menuChooseMyself_Click(object sender, RoutedEventArgs e)
        {
            tbNumber.Text = "972500000002";
            tbRecipientName.Text = "Myself";
        }

        private void menuChooseYolanda_Click(object sender, RoutedEventArgs e)
        {
            tbNumber.Text = "351900000001";
            tbRecipientName.Text = "Jamie Sample";
        }

        private void menuChooseStas_Click(object sender, RoutedEventArgs e)
        {
            tbNumber.Text = "972500000003";
            tbRecipientName.Text = "Casey Sample";
        }

        private void menuChooseAna_Click(object sender, RoutedEventArgs e)
        {
            tbNumber.Text = "351900000002";
            tbRecipientName.Text = "Morgan SAMPLE";
        }

        private void menuChooseDuarte_Click(object sender, RoutedEventArgs e)
        {
            tbNumber.Text = "351900000003";
            tbRecipientName.Text = "Sample Realty";
        }

        private void menuChooseVania_Click(object sender, RoutedEventArgs e)
        {
            tbNumber.Text = "351900000004";
            tbRecipientName.Text = "Taylor Lawyer";
        }

        private void btnINsert2SQL_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three fields are required, and the recipient name must no longer contain the
                // "Fill Name" placeholder text.
                if (String.IsNullOrWhiteSpace(tbNumber.Text) || tbRecipientName.Text.Contains("Fill Name") || String.IsNullOrWhiteSpace(txtWhatsUp.Text))
                {
                    runErrorStatusBar("Please Add message, recipient name and cellular phone number", Brushes.Red);
                    return;
                }
                // Only the name is trimmed; the number and message are passed as typed. The
                // connection string comes from QueryMSSql, and the returned bool decides which
                // status message is shown.
                if (loadAppletSingleTone.InsertWhatsapp(tbNumber.Text, tbRecipientName.Text.Trim(), txtWhatsUp.Text, WpfTray.Tools.QueryMSSql.QueryMSSql.prepareConnString()))
                {
                    runErrorStatusBar("Message Saved to DB", Brushes.YellowGreen);
                }
                else
                {
                    runErrorStatusBar("Error nv5: message did not saved to DB ", Brushes.Red);
                }

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error vd1");
            }
        }

        /// <summary>
        /// Matches any run of characters other than digits, dot and hyphen; a single match rejects
        /// the whole input.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.-]+");

        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text. For example, "5" or "-" passes,
            // while "a" or "+" is blocked.
            e.Handled = !IsTextAllowed(e.Text);
        }

        
        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }
        
        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pastes that are not text are cancelled. Text is checked after trimming, so " 0501 "
            // passes and is pasted with its spaces.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsTextAllowed(text.Trim()))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

    }
}
