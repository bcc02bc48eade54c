/*
 * Changes and reads Windows network settings in two ways: netsh child processes (static or DHCP
 * address and DNS by interface name) and WMI Win32_NetworkAdapterConfiguration methods (address,
 * mask, gateway and DNS by adapter caption). A separate method fetches geolocation text for an IP
 * address over HTTP. The methods share no state and can be called in any order. Every public
 * method catches its own exceptions and shows a crash report with its own short code, so callers
 * see no failure.
 */
using System;
using System.Linq;
using System.Net;
using System.Web;
using System.IO;
using System.Management;
using System.Diagnostics;
using Tools.Core;

namespace Tools.Network.network_info
{
    public class NetworkConfigurator
    {
        /// <summary>
        /// Quotes are removed from the name and quotes and whitespace from the other values before
        /// they are concatenated, so a value cannot end the quoted interface name early or split
        /// into extra netsh arguments. A null value concatenates as an empty string.
        /// </summary>
        public void setNetSH(string interfaceName, string ip, string mask, string gw, string dns1)
        {
            try
            {
                interfaceName = StripQuotes(interfaceName);
                ip = StripArgument(ip);
                mask = StripArgument(mask);
                gw = StripArgument(gw);
                dns1 = StripArgument(dns1);
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("netsh", "interface ip set address \"" + interfaceName + "\" static " + ip + " " + mask + " " + gw);
                p.StartInfo = psi;
                p.Start();
                // The address command is not awaited; the one-second pause only gives it a head
                // start before the DNS command runs.
                System.Threading.Thread.Sleep(1000);
                // Set DNS
                psi = new System.Diagnostics.ProcessStartInfo("netsh", "interface ip set dns \"" + interfaceName + "\" static " + dns1);
                p.StartInfo = psi;
                p.Start();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(),"Error ib8");
            }
        }
        /// <summary>
        /// Returns the raw JSON body, unparsed, both as the return value and through geoLocation.
        /// Any failure leaves both as an empty string after the crash report.
        /// </summary>
        public object getGeoLocation( string externalIP, out object geoLocation)
        {
            geoLocation = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://www.ip-api.com/json/" + externalIP);
                request.Method = "GET";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Stream stream = response.GetResponseStream();
                    StreamReader sr = new StreamReader(stream);
                    geoLocation = sr.ReadToEnd();
                    sr.Close();
                    stream.Close();
                }
                return geoLocation;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error nb8");
                return geoLocation;
            }
        }
        /// <summary>
        /// Same two-step sequence as setNetSH, but it switches both the address and DNS back to
        /// DHCP.
        /// </summary>
        public void setNetSH_DHCP(string interfaceName)
        {
            try
            {
                interfaceName = StripQuotes(interfaceName);
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("netsh", "interface ip set address \"" + interfaceName + "\" dhcp");
                p.StartInfo = psi;
                p.Start();
                System.Threading.Thread.Sleep(1000);
                // Set DNS
                psi = new System.Diagnostics.ProcessStartInfo("netsh", "interface ip set dns \"" + interfaceName + "\" dhcp");
                p.StartInfo = psi;
                p.Start();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error ib7");
            }
        }
        /// <summary>
        /// Empty or null arguments mean "leave unchanged". Supplying only a gateway skips
        /// EnableStatic entirely.
        /// </summary>
        public void SetIP(string nic, string ipAddress, string subnetMask, string gateway)
        {
            try
            {
                using (ManagementClass networkConfigMng = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                {
                    using (ManagementObjectCollection networkConfigs = networkConfigMng.GetInstances())
                    {
                        // Only the adapter whose Caption equals nic is changed, as in
                        // SetNameservers, so no other adapter gets the same address.
                        foreach (ManagementObject managementObject in networkConfigs.Cast<ManagementObject>().Where(managementObject => (bool)managementObject["IPEnabled"] && managementObject["Caption"].Equals(nic)))
                        {
                            using (ManagementBaseObject newIP = managementObject.GetMethodParameters("EnableStatic"))
                            {
                                // Set new IP address and subnet if needed
                                if ((!String.IsNullOrEmpty(ipAddress)) || (!String.IsNullOrEmpty(subnetMask)))
                                {
                                    // EnableStatic needs both: a missing address or mask keeps the
                                    // adapter's current first one.
                                    if (!String.IsNullOrEmpty(ipAddress))
                                    {
                                        newIP["IPAddress"] = new string[] { ipAddress };
                                    }
                                    else
                                        newIP["IPAddress"] = new string[] { ((string[])managementObject["IPAddress"])[0] };

                                    if (!String.IsNullOrEmpty(subnetMask))
                                    {
                                        newIP["SubnetMask"] = new string[] { subnetMask };
                                    }
                                    else
                                        newIP["SubnetMask"] = new string[] { ((string[])managementObject["IPSubnet"])[0] };

                                    // WMI reports a refusal in ReturnValue (0 done, 1 done after a
                                    // restart); it is reported below like any other error.
                                    uint status = (uint)managementObject.InvokeMethod("EnableStatic", newIP, null)["ReturnValue"];
                                    // A non-zero status from the WMI call becomes an exception
                                    // here, which the catch below turns into an "i87" crash
                                    // report; any gateway change is then skipped.
                                    if (status > 1)
                                        throw new InvalidOperationException("EnableStatic returned " + status);
                                }

                                // Set mew geteway address if needed
                                if (!String.IsNullOrEmpty(gateway))
                                {
                                    using (ManagementBaseObject newGateway = managementObject.GetMethodParameters("SetGateways"))
                                    {
                                        newGateway["DefaultIPGateway"] = new string[] { gateway };
                                        // One metric is given for the one gateway, since the two
                                        // arrays are paired by position.
                                        newGateway["GatewayCostMetric"] = new int[] { 1 };

                                        uint status = (uint)managementObject.InvokeMethod("SetGateways", newGateway, null)["ReturnValue"];
                                        if (status > 1)
                                            throw new InvalidOperationException("SetGateways returned " + status);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error i87");
            }
        }
        /// <summary>
        /// Updates the DNS search order of each IP-enabled adapter whose Caption exactly equals
        /// nic.
        /// </summary>
        public void SetNameservers(string nic, string dnsServers)
        {
            try
            {
                using (ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                {
                    using (ManagementObjectCollection objMOC = objMC.GetInstances())
                    {
                        foreach (ManagementObject objMO in objMOC.Cast<ManagementObject>().Where(objMO => (bool)objMO["IPEnabled"] && objMO["Caption"].Equals(nic)))
                        {
                            using (ManagementBaseObject setDNS = objMO.GetMethodParameters("SetDNSServerSearchOrder"))
                            {
                                setDNS["DNSServerSearchOrder"] = dnsServers.Split(',');
                                // The ReturnValue of this call is not read, so a WMI refusal
                                // passes without a report.
                                objMO.InvokeMethod("SetDNSServerSearchOrder", setDNS, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error i37");
            }
        }

        /// <summary>
        /// Only double quotes are removed, so spaces inside an interface name survive, and it is
        /// placed inside quotes on the netsh command line.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? null : value.Replace("\"", "");
        }

        private static string StripArgument(string value)
        {
            return value == null ? null : new string(value.Where(c => c != '"' && !char.IsWhiteSpace(c)).ToArray());
        }
    }
}
