/*
 * Subscribes once to Windows session-switch events and logs each remote connect or disconnect,
 * with the current domain and user name, to log.txt.
 */
using Microsoft.Win32;
using UserRegistration;

namespace Tools.Core.TaskBar
{
    /// <summary>Writes each remote-desktop logon and logoff of this session to log.txt.</summary>
    public static class RDPConnectionMonitor
    {
        static bool isMonitoring;

        public static void StartMonitoring()
        {
            // The flag stops repeated calls from adding a second handler, which would log every
            // event twice.
            if (isMonitoring)
                return;
            isMonitoring = true;
            SystemEvents.SessionSwitch += (sender, e) =>
            {
                if (e.Reason == SessionSwitchReason.RemoteConnect || e.Reason == SessionSwitchReason.RemoteDisconnect)
                    HardwareInfo.writeLog("RDP " + e.Reason + ": " + System.Environment.UserDomainName + "\\" +
                        System.Environment.UserName, "log.txt", true);
            };
            HardwareInfo.writeLog("RDP monitoring started", "log.txt", true);
        }
    }
}
