using System.Data.SqlClient;
using System.Security.Principal;

namespace Tools.Core.TaskBar
{
    /// <summary>
    /// The task bar's shared state and the actions its tools call.
    /// </summary>
    public static class loadAppletSingleTone
    {
        /// <summary>True when the process runs as administrator.</summary>
        public static bool IsElevated
        {
            get
            {
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
        }

        /// <summary>
        /// Opens the login window for the tools' admin: it logs in when nobody is admin, and logs
        /// out otherwise.
        /// </summary>
        public static void runToolsAdminLogin()
        {
            var login = new beltaRio.frmLogin { isToolsApplet = true };
            login.btnGo.Content = controls.alvirex.constants.isToolsGlobalAdmin ? "Admin Logout" : "Admin Login";
            login.ShowDialog();
        }

        public static bool InsertWhatsapp(string phone, string name, string message, string connString)
        {
            return ExecuteInsert(
                "INSERT INTO whatsapp(phone, recipientName, message, CreationDate) VALUES(@p0, @p1, @p2, CURRENT_TIMESTAMP)",
                connString, phone, name, message) > 0;
        }

        /// <summary>Adds a word to the dictionary table; the rows written, or -1 on failure.</summary>
        public static int InsertTranslation(string word, string translation, string language, string connString)
        {
            return ExecuteInsert(
                "INSERT INTO dictionary(word, translation, language, creationDate) VALUES(@p0, @p1, @p2, CURRENT_TIMESTAMP)",
                connString, word, translation, language);
        }

        static int ExecuteInsert(string sql, string connString, params string[] values)
        {
            try
            {
                using (var connection = new SqlConnection(connString))
                using (var command = new SqlCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    connection.Open();
                    return command.ExecuteNonQuery();
                }
            }
            catch (SqlException ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error sq1");
                return -1;
            }
        }
    }
}
