/*
 * Scans the local /24 networks by pinging hosts .1 to .254 of each network taken from this
 * machine's addresses, all at once, and lists the hosts that answer with their round-trip time.
 * SetAddressRange must be called before the window loads, because Window_Loaded builds the targets
 * from it. Hosts that fail are added to the shared errors.errorIPs list, which the constructor
 * resets. errors.ipScanner points at this window until it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using MinimalisticTelnet;
using Tools.Core;

namespace Tools.Network.ipScanner
{
    /// <summary>
    /// Pings every address of the /24 networks of this machine's addresses and lists the hosts
    /// that answer; the others are kept in errors.errorIPs.
    /// </summary>
    public partial class frmIPscanner : Window
    {
        string[] localAddresses = new string[0];

        public frmIPscanner()
        {
            InitializeComponent();
            errors.ipScanner = this;
            errors.errorIPs = new List<string>();
        }

        /// <summary>ips: this machine's IPv4 addresses, one per line.</summary>
        public void SetAddressRange(string ips)
        {
            localAddresses = ips.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(ip => ip.Trim()).Where(ip => ip != "").ToArray();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var targets = new List<string>();
                foreach (string local in localAddresses)
                {
                    byte[] bytes = IPAddress.Parse(local).GetAddressBytes();
                    for (int host = 1; host < 255; host++)
                        targets.Add(bytes[0] + "." + bytes[1] + "." + bytes[2] + "." + host);
                }
                // Distinct stops two local addresses on one network from pinging the same hosts
                // twice. All pings run concurrently, and hosts that stay silent produce null.
                string[] answered = await Task.WhenAll(targets.Distinct().Select(Answer));
                lblStatus.Content = "Hosts that answer: " + answered.Count(a => a != null) + " of " + targets.Count;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error ip1");
            }
        }

        async Task<string> Answer(string ip)
        {
            using (var ping = new Ping())
            {
                PingReply reply;
                try
                {
                    // Waits up to 1000 ms for each host's reply.
                    reply = await ping.SendPingAsync(ip, 1000);
                }
                catch (PingException)
                {
                    reply = null;
                }
                if (reply != null && reply.Status == IPStatus.Success)
                {
                    // Answer is started from Window_Loaded on the UI thread, so this code after
                    // the await resumes there, and adding to the list box is allowed.
                    listBoxHosts.Items.Add(ip + "  (" + reply.RoundtripTime + " ms)");
                    return ip;
                }
                lock (errors.errorIPs)
                    errors.errorIPs.Add(ip);
                return null;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The reference is cleared only if it still points at this window, so closing an older
            // scanner does not unhook a newer one.
            if (errors.ipScanner == this)
                errors.ipScanner = null;
        }
    }
}
