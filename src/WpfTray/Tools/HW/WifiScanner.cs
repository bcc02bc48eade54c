/*
 * A WPF window that reports and controls the Wi-Fi radio. It runs netsh and parses its text
 * output, and it enables or disables the adapter through WMI. scanConnected reads "netsh wlan show
 * interfaces" to set the window Title and ConnectedSSID, and other methods compare Title with
 * wifiOffTitle to decide whether Scan may run. Scan parses "netsh wlan show networks mode=bssid"
 * into WifiNetwork rows bound to dgResults, and the grid's LoadingRow handler colours open and
 * connected networks by reading each item's ToString. A right-click stores the selected SSID for
 * the connect menu, and the search box filters the bound list by SSID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Data;
using System.Text.RegularExpressions;
using Tools.Core;
using Tools.Core.TaskBar;

namespace WpfTray.Tools.HW
{
    /// <summary>
    /// Holds one grid row, one per BSSID found by Scan. Every value is the text netsh printed,
    /// except Signal, which is rebuilt from the parsed percentage, and SSID, which becomes "Hidden
    /// Network" when empty.
    /// </summary>
    public class WifiNetwork
    {
        public Uri ImageFilePath { get; set; }
        public string MACAddress { get; set; }
        public string SSID { get; set; }
        public string Channel { get; set; }
        public string Signal { get; set; }
        public string Authentication { get; set; }
        public string Encryption { get; set; }
        public string RadioType { get; set; }
        public string NetworkType { get; set; }
        public string Speed { get; set; }
        /// <summary>
        /// Joins SSID and Authentication with "!!!". dgResults_LoadingRow splits each row's
        /// DataContext on that marker to recover both values, so row colouring depends on this
        /// exact format.
        /// </summary>
        public override string ToString()
        {
            return SSID + "!!!" + Authentication;
        }
    }
    /// <summary>
    /// Interaction logic for WifiScanner.xaml
    /// </summary>
    public partial class WifiScanner : Window
    {
        /// <summary>
        /// Set by the grid's right-click handler and read by menuConnect_Click; it stays empty
        /// until a row has been right-clicked.
        /// </summary>
        private string selectedSSID = "";
        /// <summary>
        /// scanConnected sets Title to this text when the radio is software off; the constructor
        /// and dgResults_LoadingRow's sibling dispatcherTimer_Tick skip scanning when Title equals
        /// it.
        /// </summary>
        private string wifiOffTitle = "Wifi network is turned off";
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// The SSID parsed by scanConnected, or empty when there is no connection;
        /// dgResults_LoadingRow paints the row with this SSID yellow.
        /// </summary>
        string ConnectedSSID;
        /// <summary>
        /// checkWiFiconnection runs scanConnected, which sets Title, so the Title test below sees
        /// the current radio state before the first Scan. Any exception during setup goes to a
        /// crash report instead of propagating.
        /// </summary>
        public WifiScanner()
        {
            try
            {
                InitializeComponent();
                checkWiFiconnection();
                if (!loadAppletSingleTone.IsElevated)
                {
                    // When loadAppletSingleTone.IsElevated is false, the toggle button is disabled
                    // and tinted Tomato, overriding the colour checkWiFiconnection chose.
                    btnKill.IsEnabled = false;
                    btnKill.Background = new SolidColorBrush(Colors.Tomato);
                }
                if (Title != wifiOffTitle)
                {
                    Scan();
                }
                // Set after the content is built, so the window height follows the grid while the
                // width stays as it is.
                SizeToContent = SizeToContent.Height;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error bgf");
            }
        }
        /// <summary>
        /// Starts netsh to set an interface's admin state. For interfaceName "Wi-Fi" and command
        /// "ENABLED", the arguments are: interface set interface name="Wi-Fi" admin=ENABLED. It
        /// returns without waiting for netsh to finish.
        /// </summary>
        static void DisableEnableAdapter(string interfaceName, string command)
        {
            var startInfo = new ProcessStartInfo("netsh",
                                    "interface set interface name=\"" + interfaceName + "\" admin=" + command);
            Process process = new Process { StartInfo = startInfo };
            process.Start();
        }

        /// <summary>
        /// Replaced by each Scan and bound as dgResults.ItemsSource.
        /// </summary>
        List<WifiNetwork> items;
        /// <summary>
        /// Labels the toggle button from scanConnected's result. False (no interface, or software
        /// off) offers to turn Wi-Fi on and disables search and scan. True, which includes the "Not
        /// Connected" case, offers to turn it off.
        /// </summary>
        private void checkWiFiconnection()
        {
            if (!scanConnected())
            {
                btnKill.Background = new SolidColorBrush(Colors.Tomato);
                btnKill.Content = "Turn WiFi ON(needs Admin privileges)";
                txtSearchNet.IsEnabled = btnScan.IsEnabled = false;
            }
            else
            {
                btnKill.Background = new SolidColorBrush(Colors.LawnGreen);
                btnKill.Content = "Turn WiFi OFF(needs Admin privileges)";
                txtSearchNet.IsEnabled = btnScan.IsEnabled = true;
            }
        }
        /// <summary>
        /// Toggles the adapter through WMI. Each adapter whose NetConnectionId is exactly "Wi-Fi"
        /// gets Enable when scanConnected returns false, and Disable otherwise; adapters with other
        /// names are left alone.
        /// </summary>
        private void btnKill_Click(object sender, RoutedEventArgs e)
        {
            // The query only returns adapters that have a connection id, so the name comparison
            // below never sees a null id.
            var F = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionId != NULL"));

            if (!scanConnected())
            {
                foreach (ManagementObject obj in F.Get())
                {
                    if ((string)obj["NetConnectionId"] == "Wi-Fi")
                    {
                        obj.InvokeMethod("Enable", null);
                    }
                }
            }
            else
            {
                foreach (ManagementObject obj in F.Get())
                {
                    if ((string)obj["NetConnectionId"] == "Wi-Fi")
                    {
                        obj.InvokeMethod("Disable", null);
                    }
                }
            }
            // The five-second pause lets the adapter change state before checkWiFiconnection and
            // Scan read it again. The calling thread is blocked during the pause.
            Thread.Sleep(5000);
            checkWiFiconnection();
            Scan();
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Reuses the timer path; the null sender and args are never read by the tick handler.
        /// </summary>
        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            dispatcherTimer_Tick(null, null);
        }
        /// <summary>
        /// Refreshes Title through scanConnected and ignores its return value. It scans unless the
        /// radio is software off, in which case the grid is emptied. The no-interface title differs
        /// from wifiOffTitle, so Scan still runs in that case.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            scanConnected();
            if (Title != wifiOffTitle)
            {
                Scan();
            }
            else
            {
                dgResults.ItemsSource = null;
            }
        }



        /// <summary>
        /// Runs "netsh wlan show interfaces" and reads the whole output before waiting for exit. It
        /// returns false when there is no wireless interface or the radio is software off, true
        /// when disconnected or connected, and false after showing a crash report on any exception.
        /// </summary>
        bool scanConnected()
        {

            try
            {
                var process = new Process
                {
                    StartInfo =
                    {
                        CreateNoWindow = true,
                        FileName = "netsh",
                        Arguments = "wlan show interfaces",
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                    }
                };
                process.Start();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The grid is shown and the message hidden first, so only the no-interface branch
                // below brings the clickable message back.
                lblMessage.Visibility = Visibility.Hidden;
                dgResults.Visibility = Visibility.Visible;
                var radioOff = "There is no wireless interface on the system";
                // Each branch sets Title, and callers compare Title with wifiOffTitle to decide
                // whether to scan, so the title doubles as the radio state.
                if (output.Contains(radioOff))
                {
                    lblMessage.Visibility = Visibility.Visible;
                    dgResults.Visibility = Visibility.Hidden;
                    lblMessage.Content = "There is no wireless interface on the system, Please click here as Administrator\n"
                         + "(to run this command: \"netsh interface set interface name=\"Wi-Fi\" admin=ENABLED)";
                    Title = radioOff;
                    ConnectedSSID = "";
                    return false;
                }
                else if (output.ToLower().Contains("software off"))
                {
                    Title = wifiOffTitle;
                    ConnectedSSID = "";
                    return false;
                }
                else if (output.ToLower().Contains("disconnected"))
                {
                    Title = "Not Connected";
                    ConnectedSSID = "";
                    return true;
                }

                if (cbDebugWifi.IsChecked.GetValueOrDefault())
                {
                    WpfWindow.ShowCrashReport(output, "Wifi: all ouput..");
                }
                // Takes the text after the first "State", then the part after the next "SSID" and
                // before the following one, then the part after the next colon. For "State :
                // connected\r\n    SSID : Home\r\n    BSSID : ...", this gives " Home\r\n    B".
                // Remove drops the last three characters (two spaces and the B), and Trim leaves
                // "Home".
                var ssidText  = Regex.Split(Regex.Split(Regex.Split(output, "State")[1], "SSID")[1], ":")[1];
                var connectedSSID = ssidText.Remove(ssidText.Length - 3).Trim();
                if (cbDebugWifi.IsChecked.GetValueOrDefault())
                {
                    WpfWindow.ShowCrashReport("ssidT: >" + ssidText + "<\n----------final:-->" + connectedSSID + "<", "check");
                }
                Title = "You are connected to: \"" + connectedSSID + "\"";
                ConnectedSSID = connectedSSID;
                return true;

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error 976");
                return false;
            }
        }
        /// <summary>
        /// Parses netsh output line by line into a 200-row, 9-column string table, then turns the
        /// rows into WifiNetwork items. The columns are: 0 BSSID, 1 SSID, 2 channel, 3 signal, 4
        /// authentication, 5 encryption, 6 radio type, 7 network type, 8 rate. intNetworks indexes
        /// the current row and starts at -1, so the first SSID line makes it 0.
        /// </summary>
        private void Scan()
        {
            try
            {
                string strOutput = "";
                string strLine = null;
                Int32 intCount = 0;
                Int32 intPosition;
                int intNetworks = -1;
                string[,] strArray = new string[200, 9];
                var process = new Process
                {
                    StartInfo =
                {
                    CreateNoWindow = true,
                    FileName = "netsh",
                    Arguments = "wlan show networks mode=bssid",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                }
                };
                process.Start();
                strOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                StringReader sr = new StringReader(strOutput);
                while ((strLine = sr.ReadLine()) != null)
                {
                    // Only a line that begins with "SSID" starts a new network. The field tests
                    // below require their keyword at a position above 0, i.e. after indentation,
                    // so BSSID lines never match here.
                    if (strLine.StartsWith("SSID"))
                    {
                        intNetworks++;
                        // Signal defaults to "0%", so a network without a Signal line still parses
                        // to 0 below and gets the grey icon.
                        strArray[intNetworks, 3] = "0%";
                        intCount = 0;
                        intPosition = strLine.IndexOf(":");
                        strArray[intNetworks, 1] = strLine.Substring(intPosition + 1).Trim();
                    }
                    else
                    {
                        if (strLine.IndexOf("Network type") > 0)
                        {
                            // Infrastructure mode is stored as "AP", and continue skips the
                            // remaining tests for this line. Other types keep the raw text after
                            // the colon.
                            if (strLine.EndsWith("Infrastructure"))
                            {
                                strArray[intNetworks, 7] = "AP";
                                continue;
                            }
                            else
                            {
                                strArray[intNetworks, 7] = strLine.Substring(strLine.IndexOf(":") + 1);
                            }
                        }
                        // These tests form an else-if chain in which a line matches only the first
                        // keyword it contains. For example, "BSSID" is tested before "Signal".
                        if (strLine.IndexOf("Authentication") > 0)
                        {
                            strArray[intNetworks, 4] = strLine.Substring(strLine.IndexOf(":") + 1).TrimStart(' ').TrimEnd(' ');
                        }
                        else if (strLine.IndexOf("Encryption") > 0)
                        {
                            strArray[intNetworks, 5] = strLine.Substring(strLine.IndexOf(":") + 1).TrimStart(' ').TrimEnd(' ');
                        }
                        else if (strLine.IndexOf("BSSID") > 0)
                        {
                            // intCount counts the BSSIDs of the current SSID: each one after the
                            // first starts a row of its own.
                            if (intCount++ > 0)
                            {
                                // Each later BSSID opens a new row. SSID, network type,
                                // authentication and encryption were read before the first BSSID
                                // line, so they are copied from the row above.
                                intNetworks++;
                                strArray[intNetworks, 1] = strArray[intNetworks - 1, 1];
                                strArray[intNetworks, 7] = strArray[intNetworks - 1, 7];
                                strArray[intNetworks, 4] = strArray[intNetworks - 1, 4];
                                strArray[intNetworks, 5] = strArray[intNetworks - 1, 5];
                            }
                            // Keeps the space after the colon. Rows whose column 0 is exactly one
                            // space are dropped when items are built.
                            strArray[intNetworks, 0] = strLine.Substring(strLine.IndexOf(":") + 1);
                        }
                        else if (strLine.IndexOf("Signal") > 0)
                        {
                            // Stored raw, for example " 84%"; the "%" is stripped when the row is
                            // converted.
                            strArray[intNetworks, 3] = strLine.Substring(strLine.IndexOf(":") + 1);
                        }
                        else if (strLine.IndexOf("Radio Type", StringComparison.OrdinalIgnoreCase) > 0)
                        {
                            strArray[intNetworks, 6] = strLine.Substring(strLine.IndexOf(":") + 1);
                        }
                        else if (strLine.IndexOf("Channel") > 0)
                        {
                            strArray[intNetworks, 2] = strLine.Substring(strLine.IndexOf(":") + 1);
                        }
                        else
                        {
                            // Keeps only the last space-separated value. For ": 1 2 5.5 11", the
                            // trims give "1 2 5.5 11", the loop finds the space before "11", and
                            // Substring(i + 1, Length - 1 - i) takes everything after it. A line
                            // with nothing after the colon gives "not shown".
                            if (strLine.IndexOf("Basic Rates", StringComparison.OrdinalIgnoreCase) > 0)
                            {
                                strArray[intNetworks, 8] = strLine.Substring(strLine.IndexOf(":"));
                                if (strArray[intNetworks, 8] == ":")
                                {
                                    strArray[intNetworks, 8] = "not shown";
                                }
                                else
                                {
                                    strArray[intNetworks, 8] = strArray[intNetworks, 8].TrimStart(':').TrimStart(' ').TrimEnd(' ');
                                    for (int i = strArray[intNetworks, 8].Length - 1; i > 0; i--)
                                    {
                                        if (strArray[intNetworks, 8].Substring(i, 1) == " ")
                                        {
                                            strArray[intNetworks, 8] = strArray[intNetworks, 8].Substring(i + 1, (strArray[intNetworks, 8].Length - 1) - i);
                                            break;
                                        }
                                    }
                                }
                            }
                            // This is not an else of the Basic Rates test, so an Other Rates line
                            // overwrites column 8. For example, "Other Rates : 6 9 12 18 24 36 48
                            // 54" leaves "54".
                            if (strLine.IndexOf("Other Rates", StringComparison.OrdinalIgnoreCase) > 0)
                            {
                                strArray[intNetworks, 8] = strLine.Substring(strLine.IndexOf(":"));
                                if (strArray[intNetworks, 8] == ":")
                                {
                                    strArray[intNetworks, 8] = "not shown";
                                }
                                else
                                {
                                    strArray[intNetworks, 8] = strArray[intNetworks, 8].TrimStart(':').TrimStart(' ').TrimEnd(' ');
                                    for (int i = strArray[intNetworks, 8].Length - 1; i >= 0; i--)
                                    {

                                        if (strArray[intNetworks, 8].Substring(i, 1) == " ")
                                        {
                                            strArray[intNetworks, 8] = strArray[intNetworks, 8].Substring(i + 1, (strArray[intNetworks, 8].Length - 1) - i);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                items = new List<WifiNetwork>();

                // Covers rows 0 through intNetworks. If no SSID line was found, intNetworks stays
                // -1 and the list is empty.
                for (int i = 0; i < intNetworks + 1; i++)
                {
                    bool isNotFalseNetwork = strArray[i, 0] != " ";
                    if (isNotFalseNetwork)
                    {
                        string picFile = "";
                        // " 84%" becomes " 84" and then 84, since Convert.ToInt16 accepts
                        // surrounding whitespace. The icon bands are: above 50 green, 41–50
                        // yellow, 31–40 orange, 20–30 red, 5–19 dark red, below 5 grey.
                        int signalLevel = Convert.ToInt16(strArray[i, 3].Replace("%", ""));
                        if (signalLevel > 50)
                        {
                            picFile = "green16.bmp";
                        }
                        else if (signalLevel > 40)
                        {
                            picFile = "yellow16.bmp";
                        }
                        else if (signalLevel > 30)
                        {
                            picFile = "orange16.bmp";
                        }
                        else if (signalLevel >= 20)
                        {
                            picFile = "red16.bmp";
                        }
                        else if (signalLevel >= 5)
                        {
                            picFile = "darkred16.bmp";
                        }
                        else if (signalLevel < 5)
                        {
                            picFile = "grey16.bmp";
                        }

                        var ssid = strArray[i, 1].Trim();
                        if (ssid == "")
                        {
                            ssid = "Hidden Network";
                        }
                        // The pack URI loads the icon from the application's resources under
                        // HW/WifiScanner.
                        items.Add(new WifiNetwork
                        {
                            ImageFilePath = new Uri("pack://application:,,,/HW/WifiScanner/" + picFile),
                            MACAddress = strArray[i, 0],
                            SSID = ssid,
                            Channel = strArray[i, 2],
                            Signal = signalLevel.ToString() + "%",
                            Authentication = strArray[i, 4],
                            Encryption = strArray[i, 5],
                            RadioType = strArray[i, 6],
                            NetworkType = strArray[i, 7],
                            Speed = strArray[i, 8]
                        });
                    }
                }
                dgResults.ItemsSource = items;
                dgResults.Items.Refresh();

            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error gy7");
            }
        }
        /// <summary>
        /// Rows whose Authentication text is exactly "Open" turn light green. The row whose SSID
        /// equals ConnectedSSID turns yellow; that check runs last, so yellow wins when both apply.
        /// </summary>
        private void dgResults_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                if (dgResults == null || e.Row == null)
                {
                    return;
                }
                // Relies on WifiNetwork.ToString putting SSID before "!!!" and Authentication
                // after it.
                var item = e.Row.DataContext.ToString();
                var ssid = Regex.Split(item, "!!!")[0];
                if (Regex.Split(item, "!!!")[1] == "Open")
                {
                    e.Row.Background = new SolidColorBrush(Colors.LightGreen);
                }
                if (String.IsNullOrEmpty(ConnectedSSID))
                {
                    return;
                }
                if(ssid== ConnectedSSID)
                {
                    e.Row.Background = new SolidColorBrush(Colors.Yellow);
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error p44");
            }
        }

        /// <summary>
        /// Stores the SSID of whichever row is currently selected. For a hidden network this is the
        /// display text "Hidden Network".
        /// </summary>
        private void dgResults_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                if (dgResults.SelectedItem == null) { return; }
                WifiNetwork selectedNetwork = (WifiNetwork)dgResults.SelectedItem;
                selectedSSID = selectedNetwork.SSID;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error pj4");
            }
        }

        /// <summary>
        /// Runs netsh elevated through the shell to enable the interface named "Wi-Fi", waits for
        /// it, and shows its exit code. If the elevation prompt is declined, Process.Start throws
        /// and the crash report is shown instead.
        /// </summary>
        private void lblMessage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var process = new Process
                {
                    StartInfo =
                {
                    CreateNoWindow = true,
                    FileName = "netsh",
                    Arguments = "interface set interface name=\"Wi-Fi\" admin=ENABLED",
                    // Only the shell asks for elevation (the runas verb), and its output cannot be
                    // redirected, so netsh's exit code is shown.
                    Verb = "runas",
                    UseShellExecute = true,
                }
                };
                process.Start();
                process.WaitForExit();

                MessageBox.Show("netsh exit code: " + process.ExitCode);

            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error ph4");
            }
        }

        /// <summary>
        /// Filters the default view of the current ItemsSource with a case-insensitive substring
        /// match on SSID; empty text matches every row. The view itself then becomes the
        /// ItemsSource. A later Scan binds a fresh list whose view has no filter until the text
        /// changes again.
        /// </summary>
        private void txtSearchNet_TextChanged(object sender, TextChangedEventArgs e)
        {
            ICollectionView cv = CollectionViewSource.GetDefaultView(dgResults.ItemsSource);
            if (cv == null)
            {
                return;
            }
            Predicate<object> onlineFilter = delegate (object item) {
                return ((WifiNetwork)item).SSID.ToLower().Contains(txtSearchNet.Text.ToLower());
            };
            cv.Filter = onlineFilter;
            dgResults.ItemsSource = cv;
            dgResults.Items.Refresh();
        }

        private void cbDebugWifi_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shared by the connect and disconnect menu items, told apart by comparing sender with
        /// menuDisconnect. Quotes are removed from the SSID so it cannot end the quoted name early;
        /// for example, Cafe "5G" becomes name="Cafe 5G".
        /// </summary>
        private void menuConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var innerCommand = "wlan connect name=\"" + selectedSSID.Replace("\"", "") + "\"";
                if (sender.Equals(menuDisconnect))
                {
                    innerCommand = "wlan disconnect";
                    ConnectedSSID = "";
                }
                var process = new Process
                {
                    StartInfo =
                    {
                        CreateNoWindow = true,
                        FileName = "netsh",
                        Arguments = innerCommand,
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                    }
                };
                process.Start();
                string strOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                string adding = "";
                // Appends a hint when netsh reports that no profile exists for the SSID.
                if(strOutput.Contains("There is no profile"))
                {
                    adding = "\nFirst you should connect through the OS to create a profile";
                }

                MessageBox.Show(strOutput+ adding, "WiFi answers:");
                // After a one-second pause, scanConnected refreshes Title and ConnectedSSID. The
                // grid is not rescanned here.
                Thread.Sleep(1000);
                scanConnected();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error ph4");
            }
        }
    }
}
