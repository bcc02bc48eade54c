/*
 * Keeps the tools' settings in one shared static UserConfigData and moves it to and from an XML
 * file in the user's application-data folder. Load replaces Data as a whole, or with defaults when
 * no file exists, so in-memory changes not yet saved are lost by a later Load. Save writes the
 * current Data and creates the folder first. Callers such as the task bar and the mail setup call
 * Load before reading and Save after changing a field.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace FileSearcher
{
    /// <summary>
    /// The tools' user settings, kept as XML in the user's application-data folder.
    /// </summary>
    public static class UserConfig
    {
        /// <summary>
        /// Starts with defaults, so code that never calls Load still reads values.
        /// </summary>
        public static UserConfigData Data = new UserConfigData();

        static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Tools", "UserConfig.xml");
            }
        }

        public static void Load()
        {
            if (!File.Exists(FilePath))
            {
                Data = new UserConfigData();
                return;
            }
            using (var stream = File.OpenRead(FilePath))
            {
                // A file that does not deserialize as UserConfigData makes Deserialize throw, and
                // Data keeps its previous value.
                Data = (UserConfigData)new XmlSerializer(typeof(UserConfigData)).Deserialize(stream);
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // File.Create truncates any existing file, so the whole settings set is rewritten each
            // time.
            using (var stream = File.Create(FilePath))
            {
                new XmlSerializer(typeof(UserConfigData)).Serialize(stream, Data);
            }
        }
    }

    /// <summary>
    /// XmlSerializer stores each public field as an element named after it. Renaming a field makes
    /// Load ignore the old element and use the field's default.
    /// </summary>
    public class UserConfigData
    {
        public string SearchDir = "";
        public string FileName = "";
        public bool IncludeSubDirsChecked;
        public string serverIP = "";
        public string ftpUser = "";
        public string ftpPass = "";
        public bool IsftpSSH;
        public string MySql = "";
        public string MySqlpass = "";
        public string MSSql = "";
        public string MSSqlDB = "";
        public string MSSqlUser = "";
        public string MSSqlPass = "";
        public string accountSID = "no data";
        public string accountToken = "no data";
        public string smtpHost = "";
        public string openWeatherMapKey = "";
        public string webServerUrl = "http://localhost:8080/";
        public string loadTaskBarBackColor = "#FFF0F0F0";
        public bool loadCurrencyConverterServ;
        public bool loadWeatheForecast;
        public bool loadCurrencyWeatherTimer;
    }
}
