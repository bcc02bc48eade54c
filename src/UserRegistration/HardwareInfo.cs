using System;
using System.IO;

namespace UserRegistration
{
    public static class HardwareInfo
    {
        public static string os = Environment.OSVersion.VersionString;

        /// <summary>
        /// Writes one time-stamped line to fileName (relative names lie beside the program);
        /// append false starts the file anew.
        /// </summary>
        public static void writeLog(string text, string fileName, bool append)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + text + Environment.NewLine;
            if (append)
                File.AppendAllText(path, line);
            else
                File.WriteAllText(path, line);
        }
    }
}
