/*
 * Exposes the Windows wininet InternetGetConnectedState function so callers can check for an
 * internet connection.
 */
using Microsoft.VisualBasic;
using MySql.Data.MySqlClient;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using WpfTray;

namespace WpfTray.basic
{
    public class connected {
        /// <summary>
        /// Returns true when connected; the out value receives connection-type flags, and the
        /// reserved value is passed as 0.
        /// </summary>
        [DllImport("wininet.dll")] public static extern bool InternetGetConnectedState(out int connectionDescription, int reservedValue);
    }
}
