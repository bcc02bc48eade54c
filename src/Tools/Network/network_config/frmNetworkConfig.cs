/*
 * Drives a WPF window that shows local network facts, looks up the external IP and its
 * geolocation, pings hosts, applies static or DHCP settings, resyncs the clock, measures download
 * speed, and runs a daily job that sends currency rates and a weather forecast to a phone list.
 * Most output goes to the shared text box tbGeoLocationCurrenciesWeather. The daily job runs from
 * checkBoxRunTimer_Checked to setup_Timer, which arms timerCurrencyWhatsup. timer_Elapsed then
 * awaits testWeather and starts the currency worker, whose completion handler calls sendToNumbers.
 * displayCurrencyWithWeather is the text buffer shared along that path, phoneNumbers must be
 * filled by checkBoxRunTimer_Checked before the first send, and checkbox states are saved through
 * FileSearcher.UserConfig.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using HttpClientProgress;
using Tools.Core;
using Tools.HW.crypto;
using Tools.Network.CurrencyConverter;
using Tools.Network.ipScanner;
using Tools.Network.network_info;
using UserRegistration;
using frmLogin = beltaRio.frmLogin;

namespace Tools.Network.network_config
{
    public partial class frmNetworkConfig : Window
    {
        /// <summary>
        /// One-second UI clock shown while the daily job is armed; checkBoxRunTimer_Checked starts
        /// it, and it stops when the job is turned off or the window unloads.
        /// </summary>
        private DispatcherTimer tmrClock = new DispatcherTimer();
        private string externalIP = null;
        /// <summary>
        /// Geolocation text written by getGeoLocation through its out parameter;
        /// btnGeoLocation_Click splits it to get latitude and longitude.
        /// </summary>
        private object result = "No data for geo location";
        private string latMaps;
        private string longMaps;
        /// <summary>
        /// Times the speed-test download from btnStart_Click until Progress_ProgressChanged1 sees
        /// 100 percent.
        /// </summary>
        private Stopwatch timer = new Stopwatch();
        /// <summary>
        /// Path of the file being downloaded, set by DownloadFile and read by
        /// Progress_ProgressChanged1 to measure its size.
        /// </summary>
        string filePath = "";
        /// <summary>
        /// Speed-test downloads go to a downloads folder beside the executable; DownloadFile and
        /// btnOpenDir_Click create it when it is missing.
        /// </summary>
        string downloadSpeedPath = AppDomain.CurrentDomain.BaseDirectory + "downloads";
        /// <summary>
        /// True while a currency run started from the button is in flight, so its completion
        /// handler shows the rates but sends nothing.
        /// </summary>
        private bool isButtonPressedCurrency = false;
        private bool isButtonPressedWeather = false;
        /// <summary>
        /// Message buffer for the daily job: testWeather replaces it with the forecast, the
        /// currency worker appends the rates, and sendToNumbers sends its decoded text.
        /// </summary>
        private string displayCurrencyWithWeather;
        /// <summary>
        /// Static, so one daily timer is shared by every instance of this window.
        /// </summary>
        private static System.Timers.Timer timerCurrencyWhatsup;
        private int hour2run;
        private int min2run;
        private bool isSetup_Timer = false;
        /// <summary>
        /// Next run time, computed by setup_Timer from TBhour and TBMin.
        /// </summary>
        DateTime specificTime;
        /// <summary>
        /// Filled from TBlistNumners, split on ';', each time the run-timer checkbox is checked;
        /// sendToNumbers iterates it.
        /// </summary>
        String[] phoneNumbers;
        /// <summary>
        /// Attempt counter for the current number in sendToNumbers, reset for each number.
        /// </summary>
        private int trySends;
        private bool isUsedGOTO;
        /// <summary>
        /// Read from the user config on every access, so a key changed in config is used by the
        /// next request.
        /// </summary>
        private static string apiKey => FileSearcher.UserConfig.Data.openWeatherMapKey;
        private static readonly string baseUrlDayly = "http://api.openweathermap.org/data/2.5/weather";
        private static readonly string baseUrlForecast = "http://api.openweathermap.org/data/2.5/forecast";
        public frmNetworkConfig()
        {
            this.InitializeComponent();
            // Any Checked and Unchecked handlers on this checkbox are removed here and attached
            // again at the end of Window_Loaded. loadSettings sets IsChecked from the saved
            // config, and this keeps that from running checkRunTimer and saving the config back.
            checkBoxPhoneListSendCurrency.Checked -= checkBoxPhoneListSendCurrency_Checked;
            checkBoxPhoneListSendCurrency.Unchecked -= checkBoxPhoneListSendCurrency_Checked;
            borderAdminLogin.Visibility = Visibility.Hidden;
            // Non-admins cannot start the daily service or see the phone list; the login panel is
            // shown instead until frmLogin raises IsAdminEvent.
            if (controls.alvirex.constants.isToolsGlobalAdmin == false)
            {
                wrapRunService.IsEnabled = false;
                TBlistNumners.Visibility = Visibility.Hidden;
                borderAdminLogin.Visibility = Visibility.Visible;
            }
            // The available currency tags are listed in the output box as one comma-separated
            // line.
            string[] tags = CurrencyConverter.CurrencyConverter.GetCurrencyTags();
            tbGeoLocationCurrenciesWeather.Text = "Available Currencies:\n" + string.Join(",", tags);

            Application.Current.Dispatcher.Invoke((Action)delegate
            {

                // The hour and minute boxes must hold integers in Int16 range here, otherwise
                // Convert throws from the constructor.
                hour2run = Convert.ToInt16(TBhour.Text);
                min2run = Convert.ToInt16(TBMin.Text);

            });
            borderLblTime.Visibility = Visibility.Hidden;

            //login chek run event
            frmLogin.IsAdminEvent += runEvent;
            // The static login events switch the admin controls on and off for as long as this
            // window stays subscribed.
            frmLogin.notAdminEvent += runEventDisable;
        }
        /// <summary>
        /// Runs when login reports an administrator: it unlocks the service panel and phone list
        /// and hides the login border.
        /// </summary>
        private void runEvent(object sender, EventArgs e)
        {
            wrapRunService.IsEnabled = true;
            TBlistNumners.Visibility = Visibility.Visible;
            borderAdminLogin.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Reverse of runEvent, raised when login reports a non-admin.
        /// </summary>
        private void runEventDisable(object sender, EventArgs e)
        {
            wrapRunService.IsEnabled = false;
            TBlistNumners.Visibility = Visibility.Hidden;
            borderAdminLogin.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Refreshes the network display first. The assign and time-sync buttons are enabled only
        /// when the process is elevated; otherwise they are left as they are and lblAdminPrivileges
        /// stays visible.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            loadSettings();
            if (Tools.Core.TaskBar.loadAppletSingleTone.IsElevated)
            {
                btnAssign.IsEnabled = true;
                btnAssign.Foreground = new SolidColorBrush(Colors.Black);
                btnAssign.Background = new SolidColorBrush(Colors.Yellow);

                btnSyncTime.IsEnabled = true;
                btnSyncTime.Background = new SolidColorBrush(Colors.Yellow);
                btnSyncTime.Foreground = new SolidColorBrush(Colors.Black);

                lblAdminPrivileges.Visibility = Visibility.Hidden;
            }

            // Attached only after loadSettings has run, pairing with the removal in the
            // constructor.
            checkBoxPhoneListSendCurrency.Checked += checkBoxPhoneListSendCurrency_Checked;
            checkBoxPhoneListSendCurrency.Unchecked += checkBoxPhoneListSendCurrency_Checked;
        }
        /// <summary>
        /// Stops the static daily timer and the clock, so a closed window does not keep firing the
        /// daily job.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (timerCurrencyWhatsup != null) { timerCurrencyWhatsup.Stop(); }
            tmrClock.Stop();
        }
        /// <summary>
        /// Pings a dotted address with a 100 ms timeout. On success it returns the reply details
        /// joined into one string; on any other status it returns the status name, such as
        /// TimedOut. A parse or ping failure shows a message box and returns an empty string, and
        /// the finally block disposes the Ping on every path.
        /// </summary>
        public static string CheckAlive(string IpAdd)
        {
            Ping ping = new Ping();
            IPAddress ipaddress;
            PingReply reply;
            String answer = "";
            try
            {

                ipaddress = IPAddress.Parse(IpAdd);
                reply = ping.Send(ipaddress, 100);

                if (reply.Status == IPStatus.Success)
                {
                    answer = "Address: {0}" + reply.Address.ToString() +
                        "RoundTrip time: " + reply.RoundtripTime +
                        "Time to live: " + reply.Options.Ttl +
                        "Don't fragment: " + reply.Options.DontFragment +
                        "Buffer size:" + reply.Buffer.Length;
                    return answer;
                }
                else
                {
                    answer = answer + reply.Status.ToString();
                    return answer;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return answer;
            }
            finally
            {
                if (ping != null) { ping.Dispose(); }
                ping = null;
                ipaddress = null;
                reply = null;
            }
        }
        static uint IPAddressToLongBackwards(string IPAddr)
        {

            byte[] byteIP = IPAddress.Parse(IPAddr).GetAddressBytes();

            uint ip = (uint)byteIP[0] << 24;

            ip += (uint)byteIP[1] << 16;

            ip += (uint)byteIP[2] << 8;

            ip += (uint)byteIP[3];

            return ip;
        }
        /// <summary>
        /// Resolves the host name and keeps only IPv4 entries, one per line, each followed by a
        /// newline. With no IPv4 entry it returns an empty string.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            string ip = "";

            foreach (var kv in host.AddressList)
            {
                if (kv.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    ip += kv.ToString().Trim() + "\n";
                }
            }
            return ip;
        }
        /// <summary>
        /// Returns every interface name, including loopback and down adapters, in the order the OS
        /// reports them.
        /// </summary>
        public List<string> net_adapters()
        {
            //Get a list of all network interfaces (usually 1 for each network card or wifi receiver)
            List<string> AdapterList = new List<string>();
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface card in networkInterfaces)
            {
                AdapterList.Add(card.Name);
            }
            return AdapterList;
        }
        /// <summary>
        /// Runs synchronously on the UI thread, so the window waits for the request. The response
        /// is cut at the first '&lt;' and trimmed, so a body with plain text followed by markup
        /// yields only the text. Any failure turns the box Tomato and shows a message instead of
        /// throwing.
        /// </summary>
        protected void GetExternalIPAddress()
        {
            try
            {
                WebClient client = new WebClient();
                string downloadString = client.DownloadString("https://alvirex.net/ip.aspx");
                externalIP = Regex.Split(downloadString, "<")[0];
                externalIP = externalIP.Trim();

                TBGeoLocation.Text = externalIP;
                lblExIP.Content = " At: " + DateTime.Now.ToLongTimeString();
                TBGeoLocation.Background = new SolidColorBrush(Colors.LightGray);
            }
            catch
            {
                TBGeoLocation.Text = "Ext IP: Check internet connection at: " + DateTime.Now.ToLongTimeString();
                TBGeoLocation.Background = new SolidColorBrush(Colors.Tomato);
            }
        }
        /// <summary>
        /// With DHCP checked, only the interface name is passed. Otherwise the IP, mask, gateway
        /// and first DNS boxes are passed as typed, with no validation here.
        /// </summary>
        private void btnAssign_Click(object sender, RoutedEventArgs e)
        {
            NetworkConfigurator k = new NetworkConfigurator();
            if (checkBoxDHCP.IsChecked.Value)
            {
                k.setNetSH_DHCP(textBoxInterface.Text);
            }
            else
            {
                k.setNetSH(textBoxInterface.Text, textBoxIP.Text, textBoxMask.Text,
                  textBoxGW.Text, textBoxDNS1.Text);
            }
        }
        /// <summary>
        /// DHCP disables the address, mask and gateway boxes; the DNS box stays editable in both
        /// modes.
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            textBoxIP.IsEnabled = !(checkBoxDHCP.IsChecked.Value);
            textBoxMask.IsEnabled = !(checkBoxDHCP.IsChecked.Value);
            textBoxGW.IsEnabled = !(checkBoxDHCP.IsChecked.Value);
        }
        /// <summary>
        /// Takes the first non-null gateway address from interfaces that are up and not loopback,
        /// in OS order. It returns null when none has a gateway, which loadSettings handles with ?.
        /// </summary>
        public static IPAddress GetDefaultGateway()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties()?.GatewayAddresses)
                .Select(g => g?.Address)
                .Where(a => a != null)
                .FirstOrDefault();
        }
        /// <summary>
        /// Builds one text block listing, for each non-loopback interface, its description followed
        /// by each unicast address and its IPv4 mask, separated by " &lt;&gt; ". The MAC of the
        /// first interface that is up is appended at the end.
        /// </summary>
        public string getSubnetMask()
        {

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            string addresses = "";
            foreach (NetworkInterface ni in nics)
            {
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    addresses += ni.Description;
                    foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                    {

                        addresses = addresses + ip.Address?.ToString() + " <> " +
                                       ip.IPv4Mask?.ToString()
                               + "\n--------------------\n";

                    }
                }
            }

            // This query does not exclude loopback, so the MAC comes from whichever up interface
            // the OS lists first; it is null when none is up.
            var macAddress =
               NetworkInterface.GetAllNetworkInterfaces()
               .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
           .Select(nic => nic.GetPhysicalAddress().ToString())
           .FirstOrDefault();

            //Get active network cards MAC address
            return "Subnet: " + addresses + "MAC Address: " + macAddress;

        }
        private void btnLoadSettings_Click(object sender, RoutedEventArgs e)
        {
            loadSettings();
        }
        /// <summary>
        /// Refreshes the address labels, reloads the user config and restores the three feature
        /// checkboxes. Only true values are applied, so this never clears a checkbox that is
        /// already checked. Any exception is shown as a crash report rather than thrown to the
        /// caller.
        /// </summary>
        private void loadSettings()
        {
            try
            {
                lblLocalIP.Content = getSubnetMask();
                lblAddress.Content = "Local IP: " + GetLocalIPAddress()
                         + "Default Gateway: " + GetDefaultGateway()?.ToString()
                         + "\nat: " + DateTime.Now.ToLongTimeString();

                FileSearcher.UserConfig.Load();
                if (FileSearcher.UserConfig.Data.loadCurrencyConverterServ) { checkBoxPhoneListSendCurrency.IsChecked = true; }
                if (FileSearcher.UserConfig.Data.loadWeatheForecast) { checkBoxGetWeather.IsChecked = true; }
                if (FileSearcher.UserConfig.Data.loadCurrencyWeatherTimer) { checkBoxRunTimer.IsChecked = true; }

                lblLocalInterfaces.Content = "Local Ethernet Interfaces:\n=======================\n";
                // net_adapters is queried again on each load, so adapters added since the last
                // load appear.
                foreach (var v in net_adapters())
                {
                    lblLocalInterfaces.Content += v + "\n";
                }

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error u7o");
            }
        }

        private void btnExtIP_Click(object sender, RoutedEventArgs e)
        {
            GetExternalIPAddress();
        }

        /// <summary>
        /// The scanner receives the local IPv4 list as text, one address per line.
        /// </summary>
        private void btnIPscanner_Click(object sender, RoutedEventArgs e)
        {
            frmIPscanner scan = new frmIPscanner();
            scan.SetAddressRange(GetLocalIPAddress());
            scan.Show();
        }

        /// <summary>
        /// Needs an IP in TBGeoLocation, which the external IP button can fill. The returned text
        /// is shown first, then replaced by the out result once latitude and longitude are parsed.
        /// </summary>
        private void btnGeoLocation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(TBGeoLocation.Text))
                {
                    tbGeoLocationCurrenciesWeather.Text = "Please Fill the Desired IP First";
                    return;
                }
                NetworkConfigurator networkConfigurator = new NetworkConfigurator();
                tbGeoLocationCurrenciesWeather.Text = networkConfigurator.getGeoLocation(TBGeoLocation.Text, out result).ToString();
                // The result is split on commas, and fields 8 and 9 (indexes 7 and 8) are read as
                // name:value pairs, so a field like name:32.08 yields 32.08. Fewer than nine
                // fields, or a field without a colon, throws and is reported in the catch.
                string[] split = result.ToString().Split(',');
                textBoxLat.Text = split[7].Split(':')[1];
                textBoxLong.Text = split[8].Split(':')[1];
                tbGeoLocationCurrenciesWeather.Text = result.ToString();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error m7o");
            }
        }
        /// <summary>
        /// Both coordinates are required. They are joined into a maps query, and Process.Start
        /// opens it with the shell's default handler.
        /// </summary>
        private void btnopenGoogleMaps_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(textBoxLat.Text) || string.IsNullOrWhiteSpace(textBoxLong.Text))
                {
                    updateUI("Please Fill Lattitude and Longtitude First");
                    return;
                }
                Process.Start("https://maps.google.com/?q=" + textBoxLat.Text + "," + textBoxLong.Text);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error u1o");
            }


        }
        private void btnCurrencyConverter_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher?.BeginInvoke(new Action(() => { updateUI("Please wait...."); }));
            // A null sender means the daily timer made the call, not the button. Only a button
            // press sets the flag and clears the buffered text. A timer run keeps the forecast
            // that the same run's testWeather stored (timer_Elapsed clears the text before each
            // run), so the currency lines are appended after it.
            if (sender != null) { isButtonPressedCurrency = true; displayCurrencyWithWeather = ""; }

            // Each call uses a new BackgroundWorker so the rate requests run off the UI thread;
            // the completion handler runs back on the thread that started it.
            var bgw = new BackgroundWorker();
            bgw.DoWork += BgwCurrencyConverter_DoWork;
            bgw.RunWorkerCompleted += BgwCurrencyConverter_RunWorkerCompleted;
            bgw.RunWorkerAsync();
        }
        /// <summary>
        /// Fetches the USD to ILS rate and the euro rate for ILS, cuts each to two decimals by
        /// truncation, and appends a dated two-line summary to the shared buffer on the UI thread.
        /// </summary>
        private void BgwCurrencyConverter_DoWork(object sender, DoWorkEventArgs e)
        {
            string CurrencyWithWeather;
            try
            {

                string fromCurrency = "USD";
                string toCurrency = "ILS";
                string dollarMark = "";
                string euroMark = "";
                int amount = 1;
                double rateInEuro = CurrencyConverter.CurrencyConverter.GetCurrencyRateInEuro(toCurrency);
                double result = CurrencyConverter.CurrencyConverter.GetExchangeRate(fromCurrency, toCurrency, amount);

                // Truncation, not rounding: a rate of 3.7896 becomes 378.96 cents, then 378 after
                // truncation, then 3.78, which is below 3.8, so the euro mark is added.
                double euroCents = rateInEuro * 100;
                double dollarCents = result * 100;

                double truncatedEuroCents = Math.Truncate(euroCents);
                double truncatedDollarCents = Math.Truncate(dollarCents);

                double euroRate = truncatedEuroCents / 100;
                double dollarRate = truncatedDollarCents / 100;

                // A symbol is added to a rate only when the euro is below 3.8 or the dollar is
                // below 3.3. The symbols are kept URL-encoded; sendToNumbers decodes the text before
                // sendWhatsUp.
                if (euroRate < 3.8) { euroMark = " <<  %F0%9F%92%AB"; }
                if (dollarRate < 3.3) { dollarMark = " <<  %F0%9F%92%A5"; }


                CurrencyWithWeather = DateTime.Now.ToLongDateString().ToString() + Environment.NewLine
                      + "Euro is: " + euroRate.ToString() + " nish" + euroMark + Environment.NewLine
                      + "Dollar is: " + dollarRate.ToString() + " nish" + dollarMark
                      + Environment.NewLine;

                // The buffer is appended on the dispatcher, because the button and timer paths
                // also read and write it on the UI thread.
                this.Dispatcher?.BeginInvoke(new Action(() =>
                 {
                     displayCurrencyWithWeather += CurrencyWithWeather;
                     updateUI(displayCurrencyWithWeather);
                 }));

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error hvo");
                // No rates: the completion handler sends nothing.
                e.Cancel = true;
            }
        }
        /// <summary>
        /// A button run clears its flag and stops here, so it only displays the rates; a timer run
        /// that got rates calls sendToNumbers. The flag is reset before the cancel check, so a
        /// failed button run does not leave it set for the next timer run.
        /// </summary>
        public void BgwCurrencyConverter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (isButtonPressedCurrency) { isButtonPressedCurrency = false; return; }
                if (e.Cancelled) { return; }

                sendToNumbers();

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error uwo");
            }
        }
        /// <summary>
        /// Shows a status text with a Tomato background and white foreground; it must be called on
        /// the UI thread.
        /// </summary>
        private async void updateUI(string s)

        {
            tbGeoLocationCurrenciesWeather.Text = s;
            tbGeoLocationCurrenciesWeather.Background = new SolidColorBrush(Colors.Tomato);
            tbGeoLocationCurrenciesWeather.Foreground = new SolidColorBrush(Colors.White);
            await Task.Delay(100);
        }
        private void btnPing_Click(object sender, RoutedEventArgs e)
        {
            pingTest(textBoxIPtoPing.Text.Trim());
        }
        /// <summary>
        /// Sends four pings with a one-second timeout each and appends one line per reply. The
        /// finally block waits one second after every try, failed or not, and each await returns to
        /// the UI thread so the box updates between pings. The background reflects the last reply:
        /// LightGreen for Success, Tomato otherwise. A send that throws, such as for an unknown
        /// host name, adds a fixed line instead.
        /// </summary>
        private async void pingTest(string ip)
        {
            tbGeoLocationCurrenciesWeather.Text = "";
            for (int i = 0; i < 4; i++)
            {
                try
                {
                    tbGeoLocationCurrenciesWeather.Background = new SolidColorBrush(Colors.White);
                    Ping ping = new Ping();
                    PingReply reply = ping.Send(ip, 1000);
                    if (reply != null)
                    {
                        tbGeoLocationCurrenciesWeather.Text += reply.Status.ToString()
                         + " Roundtrip : " + reply.RoundtripTime.ToString()
                         + " Address : " + reply.Address?.ToString()
                         + " at: " + DateTime.Now.ToString("H:mm:ss") + Environment.NewLine;
                        tbGeoLocationCurrenciesWeather.Background = new SolidColorBrush(reply.Status == IPStatus.Success ? Colors.LightGreen : Colors.Tomato);
                        tbGeoLocationCurrenciesWeather.Foreground = new SolidColorBrush(Colors.Black);
                    }
                }
                catch
                {
                    tbGeoLocationCurrenciesWeather.Text += "No Such Host Is Known: " + DateTime.Now.ToString("H:mm:ss") + Environment.NewLine;
                    tbGeoLocationCurrenciesWeather.Background = new SolidColorBrush(Colors.Tomato);
                    tbGeoLocationCurrenciesWeather.Foreground = new SolidColorBrush(Colors.White);
                }
                finally { await Task.Delay(1000); }
            }
        }

        /// <summary>
        /// Shows hours, minutes and seconds without zero padding, so 9:05:07 appears as 9:5:7.
        /// </summary>
        private void tmrClock_Tick(object sender, EventArgs e)
        {
            var currentTimeHour = DateTime.Now.Hour;
            var currentTimeMin = DateTime.Now.Minute;
            var currentTimeSec = DateTime.Now.Second;

            string currentTime = currentTimeHour + ":" + currentTimeMin + ":" + currentTimeSec;
            lblTime.Content = currentTime;
            borderLblTime.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Marshals to the UI thread because timer_Elapsed also calls it from a pool thread. It
        /// builds today's date at TBhour:TBMin and moves it to tomorrow once that time has passed.
        /// For example, at 14:30 with 9 and 0 the run is tomorrow at 09:00, and the interval is
        /// 18.5 hours, or 66,600,000 ms. An hour above 23 or a minute above 59 throws in the
        /// DateTime constructor and is reported in the catch, and no new timer is armed.
        /// </summary>
        private void setup_Timer()
        {
            try
            {
                Application.Current.Dispatcher.Invoke((Action)delegate
              {

                  hour2run = Convert.ToInt16(TBhour.Text);
                  min2run = Convert.ToInt16(TBMin.Text);
                  DateTime now = DateTime.Now;
                  specificTime = new DateTime(now.Year, now.Month, now.Day, hour2run, min2run, 0, 0);
                  if (now > specificTime)
                  {
                      specificTime = specificTime.AddDays(1);
                  }

                  // Each call creates a new Timer and stores it in the static field; timer_Elapsed
                  // stops the expired one before re-arming.
                  timerCurrencyWhatsup = new System.Timers.Timer((specificTime - now).TotalMilliseconds);
                  timerCurrencyWhatsup.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                  timerCurrencyWhatsup.Start();
                  tbGeoLocationCurrenciesWeather.Text = "Timer Will Be running at " + specificTime.ToString();

              });

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error cvo");
            }
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                timerCurrencyWhatsup.Stop();
                // Elapsed runs on a thread-pool thread, so the checkbox reads and the button
                // handlers are marshalled to the dispatcher. The forecast is awaited before the
                // currency request starts, so it is in the sent text, ahead of the rates.
                this.Dispatcher?.BeginInvoke((Action)(async () =>
                 {
                     displayCurrencyWithWeather = "";
                     if (checkBoxGetWeather.IsChecked ?? false) { await testWeather(); }
                     if (checkBoxPhoneListSendCurrency.IsChecked ?? false) { btnCurrencyConverter_Click(null, null); }
                 }));

                // Re-arms from the current text boxes, so a changed hour or minute applies from
                // the next run, normally the same time on the following day.
                setup_Timer();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport("An error occurred: " + ex.ToString(), "Error k9o");
            }

        }
        /// <summary>
        /// Sends the buffer to each number in phoneNumbers using the account token from config.
        /// Each number gets up to six attempts, 14 seconds apart, with 7 seconds before the next
        /// number. Empty entries, such as the one after a trailing ';', are skipped but still wait
        /// 7 seconds. The method is async void, so its caller does not wait for it, and errors
        /// appear only as crash reports.
        /// </summary>
        public async void sendToNumbers()
        {
            try
            {
                isUsedGOTO = false;
                FileSearcher.UserConfig.Load();
                string passTextMeBot = FileSearcher.UserConfig.Data.accountToken;
                foreach (string phoneNumber in phoneNumbers)
                {
                    trySends = 0;

                    Retry:
                    trySends++;
                    if (String.IsNullOrEmpty(phoneNumber)) { goto nextPhoneNumber; }
                    // UnescapeDataString turns the percent-encoded UTF-8 symbol bytes in the
                    // buffer back into characters before sending; the log keeps the encoded form.
                    string status = MVVM_RadioButton.ViewModel.WhatsUpClass.sendWhatsUp(passTextMeBot,
                                Uri.UnescapeDataString(displayCurrencyWithWeather),
                                phoneNumber
                                );
                    // Every attempt is logged. Hyphens are removed, which drops the separator
                    // lines, and line breaks become '/'.
                    HardwareInfo.writeLog(displayCurrencyWithWeather.Replace("-", "").Replace(Environment.NewLine, "/"),
                                                  "log.txt", true);
                    if (status.Contains("Success!"))
                    {
                        tbGeoLocationCurrenciesWeather.Text += ">>>>>>>>> " + phoneNumber + ": message sent OK" + Environment.NewLine + "-----------";
                        tbGeoLocationCurrenciesWeather.Background = new SolidColorBrush(Colors.LightGreen);
                        trySends = 0;
                        goto nextPhoneNumber;
                    }
                    else
                    {
                        isUsedGOTO = true;
                        tbGeoLocationCurrenciesWeather.Text += status + "-----------" + Environment.NewLine;
                        tbGeoLocationCurrenciesWeather.Background = new SolidColorBrush(Colors.Tomato);
                        // trySends is 1 on the first attempt, so the shown (n/5) counts retries.
                        // After the sixth failed attempt, which is the fifth retry, the number is
                        // given up.
                        if (trySends >= 6) { goto sendFailed; }
                        tbGeoLocationCurrenciesWeather.Text += "Trying again: (" + trySends.ToString() + "/5)" + Environment.NewLine + "-----------";
                        await Task.Delay(14000); goto Retry;
                    }

                    // A number that used up its retries sets the error banner, then falls through
                    // to the delay and the next number; later successes do not clear the banner.
                    sendFailed:
                    lblLocalIP.Content = "              ***    Finished sending to all numbers WITH errors !    ***  At: " + DateTime.Now.ToLongDateString();
                    nextPhoneNumber:;
                    await Task.Delay(7000);
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error cko");
            }
        }
        /// <summary>
        /// Awaits the forecast so it fills the display; testWeather also replaces the daily buffer
        /// with the forecast.
        /// </summary>
        private async void btnGetWeather_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await testWeather();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport("An error occurred: " + ex.Message, "Error k2o");
            }
        }
        /// <summary>
        /// Requests the Tel Aviv forecast as XML in metric units and keeps one line per day, taken
        /// from the entries whose from time contains 12:00:00.
        /// </summary>
        private async Task testWeather()
        {
            string cityName = "Tel Aviv";
            string url = $"http://api.openweathermap.org/data/2.5/forecast?q={cityName}&mode=xml&units=metric&appid={apiKey}";
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    string response = await client.GetStringAsync(url);

                    // Parse the XML response
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(response);

                    string forecast = "Weather forecast for Tel Aviv:" + Environment.NewLine;

                    // Extract the weather forecast data for X days
                    foreach (XmlNode node in xmlDoc.SelectNodes("//time"))
                    {
                        string fromValue = node.Attributes["from"]?.Value;
                        // The from value is split at 'T' and then at '-', so the date part gives
                        // the month and day, written as day/month.
                        string date = fromValue.Split('T')[0];
                        string month = date.Split('-')[1];
                        string day = date.Split('-')[2];
                        // Only the integer part of the temperature is kept, so 23.7 becomes 23 and
                        // -0.4 becomes -0.
                        string temperature = node.SelectSingleNode("temperature")?.Attributes["value"]?.Value.Split('.')[0];
                        string weatherCondition = node.SelectSingleNode("symbol")?.Attributes["name"]?.Value;
                        // A node without a from attribute or a symbol name makes this parsing
                        // throw; the catch reports it and leaves the display and buffer unchanged.
                        if (weatherCondition.ToLower() == "clear sky") { weatherCondition += " %F0%9F%8C%9E"; }
                        string precipitationProbability = node.SelectSingleNode("precipitation")?.Attributes["probability"]?.Value;
                        string umbrellaNeeded = "";
                        // Any probability other than the string "0", including a missing one, adds
                        // the rain mark.
                        if (precipitationProbability != "0") { umbrellaNeeded = " %F0%9F%92%A6"; }
                        string humidity = node.SelectSingleNode("humidity")?.Attributes["value"]?.Value;

                        if (fromValue.Contains("12:00:00"))
                        {
                            forecast += day + "/" + month + ": " + temperature + "°C, " + weatherCondition + ", " + precipitationProbability + "% rain " + umbrellaNeeded + ", humidity: " + humidity + "%" + Environment.NewLine;
                        }
                    }

                    tbGeoLocationCurrenciesWeather.Text = forecast;
                    // Replaces the buffer rather than appending to it, so on a timer run the
                    // forecast leads the message and the currency worker appends after it.
                    displayCurrencyWithWeather = forecast + "-----------------" + Environment.NewLine;
                }
                catch (Exception ex)
                {
                    WpfWindow.ShowCrashReport(ex.ToString(), "Error dd4:");
                }
            }
        }

        /// <summary>
        /// Shows the current weather page in the browser control and starts testWeather without
        /// awaiting it. testWeather catches its own errors, so this handler returns before the
        /// forecast arrives.
        /// </summary>
        private void btnTestWeather_Click(object sender, RoutedEventArgs e)
        {
            string appkey = apiKey;
            string reqStrDaily = "http://api.openweathermap.org/data/2.5/weather?q=@LOC@&mode=html&units=metric&APPID=" + appkey;

            wb0.Visibility = Visibility.Visible;
            try
            {
                string strReq = reqStrDaily.Replace("@LOC@", "Tel Aviv");
                wb0.Navigate(strReq);
                testWeather();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error hx7");
            }

        }

        /// <summary>
        /// Downloads XML and returns it re-serialized with indentation; on any failure it shows a
        /// crash report and returns null.
        /// </summary>
        private string GetFormattedXml(string url)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    string xml = client.DownloadString(url);

                    // Create an XmlDocument object to load the XML string
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xml);

                    // Create an XmlTextWriter object to write the formatted XML
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
                        xmlWriter.Formatting = Formatting.Indented;
                        doc.WriteTo(xmlWriter);
                        return stringWriter.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error px7");
                return null;
            }

        }
        /// <summary>
        /// Opens the whole output text in the crash-report window so long histories can be read.
        /// </summary>
        private void tbGeoLocationCurrenciesWeather_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            WpfWindow.ShowCrashReport(tbGeoLocationCurrenciesWeather.Text ?? "", "History Check");
        }

        private void btnGeoLocationCurrenciesWeather_Click(object sender, RoutedEventArgs e)
        {
            tbGeoLocationCurrenciesWeather.Text = "";
        }

        /// <summary>
        /// Shared by Checked and Unchecked, so checkRunTimer runs on each change once Window_Loaded
        /// has attached it.
        /// </summary>
        private void checkBoxPhoneListSendCurrency_Checked(object sender, RoutedEventArgs e)
        {
            checkRunTimer();
        }
        private void checkBoxGetWeather_Checked(object sender, RoutedEventArgs e)
        {
            checkRunTimer();

        }
        /// <summary>
        /// Keeps the run-timer checkbox enabled only while weather or currency is selected; with
        /// both cleared it is unchecked and disabled. Both selections are saved to the user config
        /// on every change.
        /// </summary>
        private void checkRunTimer()
        {
            if (checkBoxGetWeather.IsChecked == true || checkBoxPhoneListSendCurrency.IsChecked == true) { checkBoxRunTimer.IsEnabled = true; }
            if (checkBoxGetWeather.IsChecked == false && checkBoxPhoneListSendCurrency.IsChecked == false)
            {
                checkBoxRunTimer.IsChecked = checkBoxRunTimer.IsEnabled = false;
            }
            FileSearcher.UserConfig.Data.loadWeatheForecast = (bool)checkBoxGetWeather.IsChecked;
            FileSearcher.UserConfig.Data.loadCurrencyConverterServ = (bool)checkBoxPhoneListSendCurrency.IsChecked;
            FileSearcher.UserConfig.Save();
        }

        /// <summary>
        /// Opens log.txt from the current working directory in the CryptoPad editor, marked as
        /// unchanged; any read failure is reported as a missing file.
        /// </summary>
        private void btnOpenLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string currentDirectory = Directory.GetCurrentDirectory();
                string fullPath = currentDirectory + "\\log.txt";
                frmCrypto frm = new frmCrypto();
                frm.inputTxt = System.IO.File.ReadAllText(fullPath, System.Text.Encoding.UTF8);
                frm.fullPath = fullPath;
                frm.Title = "CryptoPad " + fullPath;
                frm.txtBoxDetails.IsChanged = false; frm.lblIsChanged.Visibility = Visibility.Hidden;
                frm.Show();
            }
            catch
            {
                tbGeoLocationCurrenciesWeather.Text = "Error yd4: No Such File Exists";
            }
        }

        /// <summary>
        /// Runs w32tm /resync /force without a window and waits for it, so the UI thread blocks
        /// until the command finishes. Reading the output to the end before WaitForExit keeps a
        /// full output pipe from stalling the child. Window_Loaded enables this button only in an
        /// elevated process.
        /// </summary>
        private void btnSyncTime_Click(object sender, RoutedEventArgs e)
        {
            string result = "";
            try
            {
                Process process = new Process();
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.FileName = "w32tm";
                process.StartInfo.Arguments = "/resync /force";
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                result = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                tbGeoLocationCurrenciesWeather.Text = result;
            }
            catch
            {
                tbGeoLocationCurrenciesWeather.Text = "Error yn4: " + result;
            }
        }
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // The stopwatch restarts before the download is queued, so the measured time is this
            // download's alone and includes connection setup.
            timer.Restart();
            Dispatcher.BeginInvoke(new Action(async () => await DownloadFile()));

        }
        /// <summary>
        /// Saves the URL's target in the downloads folder, named after the last path segment and
        /// overwriting any existing file. btnStart_Click runs this through the dispatcher, so the
        /// Progress instance is created on the UI thread and its reports run there. A URL whose
        /// path ends in '/' gives an empty name, so opening the stream fails and the error goes to
        /// the message box.
        /// </summary>
        private async Task DownloadFile()
        {
            try
            {
                Uri uri = new Uri(textBoxURL.Text);
                string fileName = Path.GetFileName(uri.LocalPath);

                HttpClient client = new HttpClient();

                Directory.CreateDirectory(downloadSpeedPath);
                filePath = Path.Combine(downloadSpeedPath, fileName);
                var progress = new Progress<float>();
                progress.ProgressChanged += Progress_ProgressChanged1;

                using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    await client.DownloadDataAsync(textBoxURL.Text, file, progress);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error de4:" + ex.ToString());
            }
        }

        /// <summary>
        /// Shows the percentage on each report and computes the result only when the report equals
        /// exactly 100.
        /// </summary>
        private void Progress_ProgressChanged1(object sender, float progress)
        {
            lblResultSpeedTest.Content = progress.ToString("F1") + "%";
            if (progress == 100)
            {
                timer.Stop();
                FileInfo f = new FileInfo(filePath);
                long kb = f.Length;
                // kb holds the length in bytes, so speed is in kilobytes per second: 10,485,760
                // bytes in 4 s give 10485760 / 4 / 1024 = 2560, and mb is 2560 / 1024 = 2.5.
                double speed = Math.Round(kb / timer.Elapsed.TotalSeconds / 1024, 2);
                double mb = speed / 1024;
                double duration = timer.Elapsed.TotalSeconds;
                lblResultSpeedTest.Content = "Download duration: " + duration.ToString("F1") + " seconds, " +
                    string.Format("Speed: {0}(kBbps), {1}(Mbps) calculation: {2} / {3} / 1024 = {4} kBbps", speed.ToString("F0"), mb.ToString("F1"), kb, duration, speed);
            }


        }

        /// <summary>
        /// CreateDirectory returns the existing folder or creates it, so the folder opened in the
        /// shell exists.
        /// </summary>
        private void btnOpenDir_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Directory.CreateDirectory(downloadSpeedPath).FullName);
        }

        /// <summary>
        /// With weather or currency selected, it requires a TextMeBot token in config, then starts
        /// the one-second clock, arms the daily timer and reads the phone list. With neither
        /// selected, it stops both timers and clears the display.
        /// </summary>
        private void checkBoxRunTimer_Checked(object sender, RoutedEventArgs e)
        {
            if (checkBoxPhoneListSendCurrency.IsChecked == true || checkBoxGetWeather.IsChecked == true)
            {
                checkBoxRunTimer.IsEnabled = true;
                FileSearcher.UserConfig.Load();
                // A token containing "no data" counts as unset. Both feature checkboxes are
                // cleared, and the method returns before the timer flag is saved.
                if (FileSearcher.UserConfig.Data.accountToken.Contains("no data"))
                {
                    tbGeoLocationCurrenciesWeather.Text = "Please Fill Token To TextMeBot";
                    checkBoxGetWeather.IsChecked = checkBoxPhoneListSendCurrency.IsChecked = false;
                    WpfWindow.ShowCrashReport("Please Fill Token To TextMeBot", "errro 87");
                    return;
                }
                tmrClock.Tick += new EventHandler(tmrClock_Tick);
                tmrClock.Interval = new TimeSpan(0, 0, 1);
                tmrClock.Start();
                setup_Timer();
                stackPanelDaily.Background = new SolidColorBrush(Colors.Red);
                borderLblTime.Visibility = Visibility.Visible;

                // The list is read only when the checkbox is checked, so later edits to
                // TBlistNumners take effect after it is checked again.
                phoneNumbers = TBlistNumners.Text.Split(';');
            }
            else
            {
                tbGeoLocationCurrenciesWeather.Text = "";
                tbGeoLocationCurrenciesWeather.Background = new SolidColorBrush(Colors.Transparent);
                if (timerCurrencyWhatsup != null) { timerCurrencyWhatsup.Stop(); }
                tmrClock.Stop();
            }
            // Saved as true on both branches; only the missing-token return skips this.
            FileSearcher.UserConfig.Data.loadCurrencyWeatherTimer = true;
            FileSearcher.UserConfig.Save();
        }

        /// <summary>
        /// Turning the job off stops both timers, clears the output, saves the flag as false and
        /// restores the panel colour.
        /// </summary>
        private void checkBoxRunTimer_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (timerCurrencyWhatsup != null) { timerCurrencyWhatsup.Stop(); }
                tmrClock.Stop();
                tbGeoLocationCurrenciesWeather.Text = "";
                FileSearcher.UserConfig.Data.loadCurrencyWeatherTimer = false;
                FileSearcher.UserConfig.Save();
                stackPanelDaily.Background = new SolidColorBrush(Colors.Bisque);
                borderLblTime.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport("An error occurred: " + ex.Message, "Error ko4");
            }

        }
    }
}
