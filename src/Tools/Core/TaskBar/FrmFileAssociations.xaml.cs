/*
 * A window that, when constructed, queries WMI for each processor and writes its details into
 * lblUptime, together with total memory, the OS name and the working directory. On load it sets
 * the FTP service button from process elevation, the OS name and the service status. It also keeps
 * the admin login button in step with a global admin flag, which is refreshed as well through the
 * login form's notAdminEvent. The service button's label holds its state: a click starts the
 * service when the label contains "Start" and stops it otherwise, and each successful start or
 * stop rewrites the label. The uptime text combines a PowerShell query, a performance counter and
 * the latest power-troubleshooter event.
 */
namespace Tools.Core.TaskBar
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Runtime.CompilerServices;
    using System.ServiceProcess;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using UserRegistration;

    public partial class FrmFileAssociations : Window
    {
        /// <summary>
        /// Passed to every ServiceController here; checkService also searches exception text for it
        /// to tell that the service is missing.
        /// </summary>
        private string serviceName = "Microsoft FTP Service";

        public FrmFileAssociations()
        {
            InitializeComponent();
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
            string text = "";
            // The memory, OS and directory lines sit inside the loop, so they are appended once
            // for each processor object returned.
            foreach (ManagementObject managementObject in managementObjectSearcher.Get())
            {
                text = text + $"Processor Name: {managementObject["Name"]}" + Environment.NewLine;
                text = text + $"Number of Cores: {managementObject["NumberOfCores"]}" + Environment.NewLine;
                text = text + $"Number of Logical Processors: {managementObject["NumberOfLogicalProcessors"]}" + Environment.NewLine;
                text = text + $"Current Clock Speed: {managementObject["CurrentClockSpeed"]} MHz" + Environment.NewLine;
                text = text + "CPU Manufacturer: " + managementObject["Manufacturer"]?.ToString() + Environment.NewLine;
                text = text + "Total Memory: " + TruncateDecimal(GetRamInformation(), 2).ToString() + " GB" + Environment.NewLine;
                text = text + "OS:  " + HardwareInfo.os + Environment.NewLine;
                text = text + "Working Dir:  " + Directory.GetCurrentDirectory();
            }
            lblUptime.Content = text;
            // Routes to runEventDisableEnable, which refreshes the admin button from the global
            // flag.
            beltaRio.frmLogin.notAdminEvent += runEventDisableEnable;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string oSFullName = new Microsoft.VisualBasic.Devices.ComputerInfo().OSFullName.ToString();
            // Without elevation the button is disabled. With elevation it is enabled only on an OS
            // whose name contains "server", and otherwise it keeps its current state. checkService
            // below can still disable it when the service is missing.
            if (!loadAppletSingleTone.IsElevated)
            {
                btnStartWinFTPServer.Background = new SolidColorBrush(Colors.YellowGreen);
                btnStartWinFTPServer.IsEnabled = false;
            }
            else if (oSFullName.ToLower().Contains("server"))
            {
                btnStartWinFTPServer.IsEnabled = true;
            }

            base.Title = "File Associations for " + oSFullName;
            checkService();
            checkAdmin(null);
        }

        private void runEventDisableEnable(object sender, EventArgs e)
        {
            checkAdmin(e);
        }

        public static decimal TruncateDecimal(decimal value, int decimalPlaces)
        {
            // Truncates toward zero instead of rounding: 15.987 with 2 places becomes 1598.7, then
            // 1598, then 15.98; -1.239 gives -1.23.
            decimal scale = (decimal)Math.Pow(10.0, decimalPlaces);
            return Math.Truncate(value * scale) / scale;
        }

        public static double ConvertBytesToGigabytes(ulong bytes)
        {
            // Divides by 2^30, so 17179869184 bytes gives 16.0.
            return bytes / 1073741824.0;
        }

        private decimal GetRamInformation()
        {
            PerformanceCounter performanceCounter = new PerformanceCounter("Memory", "Available MBytes");
            performanceCounter.NextValue();
            Microsoft.VisualBasic.Devices.ComputerInfo computerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
            // Total physical memory in binary gigabytes; the constructor then cuts it to two
            // places with TruncateDecimal.
            return (decimal)ConvertBytesToGigabytes(computerInfo.TotalPhysicalMemory);
        }

        private void btnStartWinFTPServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The label text decides the action, so anything that rewrites Content changes
                // what the next click does. checkService disables the button when it sets the "No
                // FTP" label.
                if (btnStartWinFTPServer.Content.ToString().Contains("Start"))
                {
                    startservice();
                }
                else
                {
                    stopService();
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport($"{ex}", "Errorr j97");
            }
        }

        public string ExecuteCommand(string command)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "C:\\Windows\\System32\\WindowsPowerShell\\v1.0\\powershell.exe",
                    Arguments = "-Command \"" + command + "\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (Process process = new Process { StartInfo = startInfo })
                {
                    process.Start();
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    // Both streams are returned in one string separated by a newline, so callers
                    // also search the text PowerShell writes as errors.
                    return output + "\n" + error;
                }
            }
            catch (Exception ex)
            {
                HardwareInfo.writeLog(ex.ToString(), "log.txt", true);
                WpfWindow.ShowCrashReport(ex.ToString(), "Errorr j97");
                // When PowerShell cannot be started, the exception is logged and shown, and the
                // returned text begins with "Error f67:" instead of command output.
                return "Error f67:" + ex;
            }
        }

        public TimeSpan UpTime
        {
            get
            {
                using (PerformanceCounter performanceCounter = new PerformanceCounter("System", "System Up Time"))
                {
                    // This counter returns 0 on its first sample, so the first read only primes it
                    // and the second gives the seconds since boot.
                    performanceCounter.NextValue();
                    return TimeSpan.FromSeconds(performanceCounter.NextValue());
                }
            }
        }

        private void btnGetUptime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string bootTime = ExecuteCommand("(Get-ComputerInfo).OsLastBootUpTime");
                string hibernationQuery = "Get-WinEvent -MaxEvents 1 -FilterHashTable @{ProviderName='Microsoft-Windows-Power-Troubleshooter';LogName='System';ID='1'}";
                string hibernationEvent = ExecuteCommand(hibernationQuery);
                string hibernationTime = "";
                // The combined output is lowercased before the search, so "no events" matches in
                // any casing.
                if (hibernationEvent.ToLower().Contains("no events"))
                {
                    hibernationTime = "No Hibernation on this system";
                }
                else
                {
                    // Otherwise the event time is taken as the first field of the fifth output
                    // line, split on a run of exactly seven spaces, which follows the layout of
                    // PowerShell's default table output.
                    string[] lines = hibernationEvent.Trim().Split('\n');
                    string[] columns = Regex.Split(lines[4], "       ");
                    hibernationTime = columns[0];
                }

                // TrimEnd drops the trailing newline and the empty error text that ExecuteCommand
                // appends. Each UpTime read creates and samples a new counter.
                lblUptime.Content = "System Uptime from Reboot:" + bootTime.TrimEnd() + "  Or:  " + UpTime.Days.ToString() + " days, " + UpTime.Hours.ToString() + " hours, " + UpTime.Minutes.ToString() + " minutes\nSystem Uptime after Hibernation: " + hibernationTime;
            }
            catch (InvalidOperationException ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Errorr a97");
            }
        }

        private void checkService()
        {
            try
            {
                // Reading Status for a service that is not installed throws
                // InvalidOperationException, which is handled below; when the service is stopped,
                // the button is left as it is.
                if (new ServiceController(serviceName).Status == ServiceControllerStatus.Running)
                {
                    btnStartWinFTPServer.Background = new SolidColorBrush(Colors.Tomato);
                    btnStartWinFTPServer.Foreground = new SolidColorBrush(Colors.White);
                    btnStartWinFTPServer.Content = "Stop FTP server";
                }
            }
            catch (InvalidOperationException ex)
            {
                if (ex.ToString().Contains(serviceName))
                {
                    btnStartWinFTPServer.Content = "No FTP";
                    btnStartWinFTPServer.ToolTip = serviceName + " not found";
                    btnStartWinFTPServer.IsEnabled = false;
                }
                else
                {
                    WpfWindow.ShowCrashReport($"{ex}", "Errorr j9a");
                }
            }
        }

        private void startservice()
        {
            TimeSpan timeout = TimeSpan.FromMilliseconds(10000.0);
            try
            {
                ServiceController serviceController = new ServiceController(serviceName);
                serviceController.Start();
                // WaitForStatus gives up after 10 seconds by throwing
                // System.ServiceProcess.TimeoutException. That exception is not caught here, so it
                // reaches the catch-all in btnStartWinFTPServer_Click and the label stays
                // unchanged; stopService handles a timeout the same way.
                serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);
                btnStartWinFTPServer.Background = new SolidColorBrush(Colors.Red);
                btnStartWinFTPServer.Foreground = new SolidColorBrush(Colors.White);
                btnStartWinFTPServer.Content = "Stop FTP server";
            }
            catch (InvalidOperationException ex)
            {
                WpfWindow.ShowCrashReport($"{ex}", "Errorr jy7");
            }
        }

        private void stopService()
        {
            TimeSpan timeout = TimeSpan.FromMilliseconds(10000.0);
            ServiceController serviceController = new ServiceController(serviceName);
            try
            {
                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                btnStartWinFTPServer.Background = new SolidColorBrush(Colors.White);
                btnStartWinFTPServer.Foreground = new SolidColorBrush(Colors.Black);
                btnStartWinFTPServer.Content = "Start FTP server";
            }
            catch (InvalidOperationException ex)
            {
                WpfWindow.ShowCrashReport($"{ex}", "Errorr jy9");
            }
        }

        private void checkAdmin(EventArgs e)
        {
            // Only the global flag is read; the EventArgs argument plays no part.
            if (controls.alvirex.constants.isToolsGlobalAdmin)
            {
                btnAdminLogin.Content = "Logout Admin";
                btnAdminLogin.Background = new SolidColorBrush(Colors.Red);
                btnAdminLogin.Foreground = new SolidColorBrush(Colors.White);
            }
            else
            {
                btnAdminLogin.Content = "Admin Login";
                btnAdminLogin.Background = new SolidColorBrush(Colors.White);
                btnAdminLogin.Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        private void btnAdminLogin_Click(object sender, RoutedEventArgs e)
        {
            // checkAdmin runs after runToolsAdminLogin returns, so the button shows the flag as
            // that call left it.
            loadAppletSingleTone.runToolsAdminLogin();
            checkAdmin(null);
        }

        private void btnLogRDP_Click(object sender, RoutedEventArgs e)
        {
            RDPConnectionMonitor.StartMonitoring();
        }

        private void btnCurrentDir_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Directory.GetCurrentDirectory());
        }
    }
}
