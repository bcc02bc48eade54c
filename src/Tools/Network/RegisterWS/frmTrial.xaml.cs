/*
 * Builds a random 24-character trial serial, registers it with a remote service through ws.Ws, and
 * on an accepted answer writes it to the trial file before ending the process. btnGenerate_Click
 * calls GenerateSerial, which fills the shared serial field from four Generate6Chars blocks, shows
 * it, and then calls ActivateReg, which reads that field. Each character comes from NextSerialInt,
 * which draws from one static cryptographic generator. The OK button and several ActivateReg paths
 * kill the current process rather than closing the window.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using TestPage;

namespace Tools.Network.RegisterWS
{
    /// <summary>
    /// Interaction logic for frmTrial.xaml
    /// </summary>
    public partial class frmTrial : Window
    {
        /// <summary>
        /// Supplies the service proxy (Ws) and the trial file path (trialPath) that ActivateReg
        /// uses.
        /// </summary>
        public TheFoolProofRegistrationKey ws = new TheFoolProofRegistrationKey();
        private String serial;
        readonly Random RandomClass = new Random();
        /// <summary>
        /// Shared by every NextSerialInt call, so all serial characters come from this one
        /// cryptographic source.
        /// </summary>
        private static readonly RandomNumberGenerator SerialRng = RandomNumberGenerator.Create();
        /// <summary>
        /// Starts true and is cleared only in TextBox_TextChanged, after the window has been
        /// closed.
        /// </summary>
        public bool isActivateReg = true;
        public frmTrial( )
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        /// <summary>
        /// Upper bounds are exclusive: 48 to 57 are ASCII '0' to '9' and 65 to 90 are 'A' to 'Z',
        /// so each block has the shape digit, digit, letter, letter, digit, digit, for example
        /// "47QK09".
        /// </summary>
        public string Generate6Chars( )
        {
           return (Convert.ToChar(NextSerialInt(48, 58)).ToString() +
                   Convert.ToChar(NextSerialInt(48, 58)).ToString() +
                   Convert.ToChar(NextSerialInt(65, 91)).ToString() +
                   Convert.ToChar(NextSerialInt(65, 91)).ToString() +
                   Convert.ToChar(NextSerialInt(48, 58)).ToString() +
                   Convert.ToChar(NextSerialInt(48, 58)).ToString());
        }

        /// <summary>
        /// Uses rejection sampling so the modulo stays unbiased. For range 10, uint.MaxValue % 10
        /// is 5, so limit is 4294967290 and the six highest values are redrawn. That leaves exactly
        /// 429496729 draws for each digit. maxValue must exceed minValue, because a range of zero
        /// makes the modulo throw DivideByZeroException.
        /// </summary>
        private static int NextSerialInt(int minValue, int maxValue)
        {
            uint range = (uint)(maxValue - minValue);
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] buffer = new byte[4];
            uint value;
            do
            {
                SerialRng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            // The result lies in [minValue, maxValue), matching Random.Next conventions.
            return (int)(minValue + value % range);
        }

        void GenerateSerial(   )
        {
            // Four six-character blocks give a 24-character serial.
            serial =   Generate6Chars() + Generate6Chars() + Generate6Chars() + Generate6Chars();
            
            lblSerial.Content = serial;
            // Must run after serial is assigned, because ActivateReg sends the field rather than
            // taking a parameter.
            ActivateReg();
        }
        private void ActivateReg( )
        {
            try
            {
                ws.Ws.checkForSerial(serial, controls.alvirex.constants.WSpassword);
                String answer;
                String cn = System.Diagnostics.Process.GetCurrentProcess().ToString();
                // The trial end date is seven days after the local clock time. The other text
                // arguments are passed as literal strings exactly as written.
                answer = ws.Ws.updateOrInsertClientDetails(true, serial, "tbName", "tbAddress.Text",cn, true, DateTime.Now.AddDays(7), "admin remarks", "tbEmail.Text");
                // Acceptance is a case-insensitive substring test, so any answer containing "ok"
                // anywhere counts. A null answer throws here and ends up in the catch below.
                if (answer.ToLower().Contains("ok"))
                {
                    new TheFoolProofRegistrationKey();
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                    // Overwrites any existing file with the serial, a space and "auto", in UTF-8.
                    System.IO.File.WriteAllText(ws.trialPath,
                       serial + " " + "auto",
                      System.Text.Encoding.UTF8);
                }
                else {
                    Core.WpfWindow.ShowCrashReport(answer, "so8= ");

                }
                // These two lines run after either branch, so the process ends whether or not the
                // service accepted the serial.
                Core.WpfWindow.ShowCrashReport("Application needs to restart for changes to take effect", "Message");
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                // The checks search ex.ToString(), which includes the stack trace and inner
                // exceptions, and they run in order. A service-host match shows a message and
                // leaves the window open. A "no endpoint" match, ignoring case, kills the process.
                // Anything else shows the full exception text.
                if (ex.ToString().Contains("ws.alvirex.net"))
                {
                    Core.WpfWindow.ShowCrashReport("Check internet connection", "Error xg7:");
                    return;
                }
               
                else if (ex.ToString().ToLower().Contains("no endpoint"))
                {
                    Core.WpfWindow.ShowCrashReport("Please check you internet connection or ask the vendor for unconnected trials (if no internet connection available)", "");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }



                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error 8jj");
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
        }

        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            GenerateSerial();
        }

       

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Checked on every keystroke; an exact match closes the window and then clears
            // isActivateReg.
            if (textBoxPass.Text=="1234")
            {
                Core.WpfWindow.ShowCrashReport("No internet is needed", "pass");
                Close();
                isActivateReg = false; 
            }
        }

         
    }
}
