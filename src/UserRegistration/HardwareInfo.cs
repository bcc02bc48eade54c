using System;
using System.IO;

namespace UserRegistration
{
    public static class HardwareInfo
    {
        public static string os = Environment.OSVersion.VersionString;

        /// <summary>
        /// Writes one time-stamped line to fileName (a relative name is taken from the current
        /// directory, where frmNetworkConfig's "Open Log" reads it); append false starts the file anew.
        /// </summary>
        public static void writeLog(string text, string fileName, bool append)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + text + Environment.NewLine;
            if (append)
                File.AppendAllText(fileName, line);
            else
                File.WriteAllText(fileName, line);
        }
    }
}
