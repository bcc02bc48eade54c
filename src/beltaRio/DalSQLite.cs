/*
 * Opens one SQLite file through Microsoft.Data.Sqlite, with the password set in the connection
 * string, and serves contacts, groups, login users and call recordings from it. The static
 * constructor loads the native SQLite library once, before any instance can open a connection.
 * Each instance keeps only the connection string: every call opens its own connection, binds its
 * values as positional parameters @p0, @p1 and so on, runs one command and disposes of it all. The
 * constructor creates any missing tables, so the methods that follow can query them from the first
 * call.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Controls;
using Microsoft.Data.Sqlite;

namespace BeltaRio
{
    /// <summary>
    /// Data access for the contacts book and the records archive: one SQLite file encrypted with
    /// the given key (SQLite3 Multiple Ciphers). The tables are created when missing.
    /// </summary>
    public class DalSQLite
    {
        static DalSQLite()
        {
            // Registers the bundled native SQLite provider. A SqliteConnection cannot open until
            // this has run, which is why it sits in the static constructor that runs before the
            // first instance.
            SQLitePCL.Batteries_V2.Init();
        }

        readonly string connectionString;

        public DalSQLite(string dbPath, string password)
        {
            // The builder quotes its values, so a path or key containing ';' or '=' still gives a
            // valid connection string.
            connectionString = new SqliteConnectionStringBuilder
            {
                DataSource = dbPath,
                Password = password
            }.ToString();

            // All the CREATE statements go in one command text; Microsoft.Data.Sqlite runs them
            // one after another. Because of IF NOT EXISTS, opening an existing database leaves its
            // tables and rows as they are.
            fnExecuteNonQuerySqLite(
                "CREATE TABLE IF NOT EXISTS Contacts (FirstName TEXT, LastName TEXT, WorkPhone TEXT, MobilePhone TEXT, " +
                "Email TEXT, HomePhone TEXT, Address TEXT, City TEXT, More TEXT, Fax TEXT, Details2 TEXT, Debt TEXT, " +
                "Details TEXT, GroupName TEXT, owner TEXT, CreationDate TEXT, UpdateDate TEXT, personId TEXT PRIMARY KEY);" +
                "CREATE TABLE IF NOT EXISTS groups (GroupName TEXT, CreationDate TEXT, owner TEXT);" +
                "CREATE TABLE IF NOT EXISTS T_admin (userName TEXT PRIMARY KEY, password TEXT, name TEXT, email TEXT);" +
                "CREATE TABLE IF NOT EXISTS records (id INTEGER PRIMARY KEY AUTOINCREMENT, callWith TEXT, details TEXT, " +
                "reference TEXT, dateRecorded TEXT, phoneNumber TEXT, recordLength INTEGER, isActive TEXT, " +
                "category INTEGER, priority INTEGER, status INTEGER, randomFileName TEXT, record BLOB);");
        }

        /// <summary>
        /// Each call gets its own connection, and the caller disposes of it. Pooling can keep the
        /// file open after disposal, which is why the tests call ClearAllPools before deleting or
        /// reopening it.
        /// </summary>
        SqliteConnection Open()
        {
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        SqliteCommand Command(SqliteConnection connection, string sql, params object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// Returns the number of rows changed; the credential methods turn this into success, for
        /// example 1 for a new user or 0 for an unknown one.
        /// </summary>
        int ExecuteNonQuery(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The table is loaded while the reader and its connection are still open; they are
        /// disposed of only after Load has read every row.
        /// </summary>
        DataTable Fill(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// The SQL is run as given, with no parameters, and may hold several statements.
        /// </summary>
        public void fnExecuteNonQuerySqLite(string sql)
        {
            ExecuteNonQuery(sql);
        }

        /// <summary>The first column of the first row as text, "" when there is none.</summary>
        public string fnExecuteScalarSqLite(string sql)
        {
            // Numbers become text here, so count(*) returning 2 gives "2", and a SQL NULL gives ""
            // just as no row does.
            return Convert.ToString(Scalar(sql));
        }

        /// <summary>
        /// ExecuteScalar gives null when there is no row and DBNull when the first value is NULL.
        /// </summary>
        object Scalar(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// The result goes into a new DataSet as its only table, so callers read it from Tables[0].
        /// </summary>
        public DataSet fillDataSet(string sql)
        {
            var dataSet = new DataSet();
            dataSet.Tables.Add(Fill(sql));
            return dataSet;
        }

        /// <summary>Contacts whose names, phones, e-mail, city or group contain search; "" lists all.</summary>
        public DataTable refreshListContacts(string search)
        {
            // @p0 carries the raw search so that a null or "" search lists every contact; @p1
            // wraps it in '%', so "Jon" becomes "%Jon%" and matches "Jones". Details is searched
            // as well. SQLite's LIKE ignores case for ASCII letters, and a '%' or '_' typed in the
            // search acts as a wildcard.
            return Fill("SELECT FirstName, LastName, WorkPhone, MobilePhone, Email, HomePhone, Address, City, More, " +
                "Fax, Details2, Debt, Details, GroupName, owner, CreationDate, UpdateDate, personId FROM Contacts " +
                "WHERE @p0 = '' OR FirstName LIKE @p1 OR LastName LIKE @p1 OR WorkPhone LIKE @p1 OR MobilePhone LIKE @p1 " +
                "OR HomePhone LIKE @p1 OR Email LIKE @p1 OR City LIKE @p1 OR GroupName LIKE @p1 OR Details LIKE @p1 " +
                "ORDER BY FirstName, LastName", search ?? "", "%" + search + "%");
        }

        /// <summary>Adds a contact under personId (frmBeltaRio gives a new one), or updates the one with personId.</summary>
        public void insertUpdateContact(bool isUpdate, string lastName, string firstName, string workPhone,
            string mobilePhone, string homePhone, string email, string address, string city, string more,
            string fax, string details2, string debt, string details, string groupName, string owner,
            string date, string personId)
        {
            // The update sets only UpdateDate and leaves CreationDate as it is, while the insert
            // writes date (@p15) into both. An update with an unknown personId changes no rows and
            // raises no error; an insert with an existing personId breaks the primary key and
            // throws. Parameters start with the last name, although the queries list FirstName
            // first.
            if (isUpdate)
                ExecuteNonQuery("UPDATE Contacts SET LastName=@p0, FirstName=@p1, WorkPhone=@p2, MobilePhone=@p3, " +
                    "HomePhone=@p4, Email=@p5, Address=@p6, City=@p7, More=@p8, Fax=@p9, Details2=@p10, Debt=@p11, " +
                    "Details=@p12, GroupName=@p13, owner=@p14, UpdateDate=@p15 WHERE personId=@p16",
                    lastName, firstName, workPhone, mobilePhone, homePhone, email, address, city, more, fax,
                    details2, debt, details, groupName, owner, date, personId);
            else
                ExecuteNonQuery("INSERT INTO Contacts (LastName, FirstName, WorkPhone, MobilePhone, HomePhone, Email, " +
                    "Address, City, More, Fax, Details2, Debt, Details, GroupName, owner, CreationDate, UpdateDate, " +
                    "personId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, " +
                    "@p14, @p15, @p15, @p16)",
                    lastName, firstName, workPhone, mobilePhone, homePhone, email, address, city, more, fax,
                    details2, debt, details, groupName, owner, date, personId);
        }

        /// <summary>
        /// Recordings whose caller, details, reference or phone contain text ("" for all), newest
        /// first; whereSuffix is the " and ..." clause frmSearch builds, appended as given.
        /// </summary>
        public DataTable refreshListRecords(string text, string whereSuffix)
        {
            // whereSuffix is appended after the parenthesised search, so its conditions narrow the
            // search results. The BLOB column is not selected, which keeps the list small. Dates
            // written by InsertRecordBlob sort as text in time order, and id DESC orders
            // recordings made within the same second.
            return Fill("SELECT id, callWith, details, reference, dateRecorded, phoneNumber, recordLength, isActive, " +
                "category, priority, status, randomFileName FROM records WHERE (@p0 = '' OR callWith LIKE @p1 " +
                "OR details LIKE @p1 OR reference LIKE @p1 OR phoneNumber LIKE @p1)" + whereSuffix +
                " ORDER BY dateRecorded DESC, id DESC", text ?? "", "%" + text + "%");
        }

        /// <summary>Stores a recording with its sound file, stamped with the current time.</summary>
        public void InsertRecordBlob(string callWith, string details, string reference, string phoneNumber,
            byte[] record, int recordLength, string isActive, int category, int priority, int status,
            string randomFileName)
        {
            // The sortable "yyyy-MM-ddTHH:mm:ss" local-time stamp is what refreshListRecords sorts
            // by; the byte[] bound to @p4 is stored as a BLOB.
            ExecuteNonQuery("INSERT INTO records (callWith, details, reference, phoneNumber, record, recordLength, " +
                "isActive, category, priority, status, randomFileName, dateRecorded) VALUES (@p0, @p1, @p2, @p3, " +
                "@p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                callWith, details, reference, phoneNumber, record, recordLength, isActive, category, priority,
                status, randomFileName, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
        }

        /// <summary>Writes the sound file of recording id to path.</summary>
        public void getBlobRecordAndSaveIt(string id, string path)
        {
            // id arrives as text, but the INTEGER column gives the comparison numeric affinity, so
            // "5" matches row 5. For an unknown id, Scalar gives null, and File.WriteAllBytes
            // throws on a null array.
            File.WriteAllBytes(path, (byte[])Scalar("SELECT record FROM records WHERE id = @p0", id));
        }

        /// <summary>
        /// The text id matches the INTEGER key in the same way; an unknown id updates nothing and
        /// gives no error.
        /// </summary>
        public void updateRecordDetails(string id, string details, string phoneNumber, string callWith, string reference)
        {
            ExecuteNonQuery("UPDATE records SET details = @p0, phoneNumber = @p1, callWith = @p2, reference = @p3 " +
                "WHERE id = @p4", details, phoneNumber, callWith, reference, id);
        }

        /// <summary>
        /// Clearing first means repeated calls do not pile up entries. The groups table has no key,
        /// so a name stored twice is listed twice, and a NULL name is added as "".
        /// </summary>
        public void fillComboBoxWithGroups(ComboBox comboBox)
        {
            comboBox.Items.Clear();
            foreach (DataRow row in Fill("SELECT GroupName FROM groups ORDER BY GroupName").Rows)
                comboBox.Items.Add(Convert.ToString(row[0]));
        }

        /// <summary>The password is stored hashed (constants.HashPassword); logins check it with VerifyPassword.</summary>
        public bool insertLoginCredentials(string userName, string password, string name, string email)
        {
            // Each call hashes with a new salt, so the same password is stored differently every
            // time. A userName that already exists breaks the primary key and throws, rather than
            // returning false.
            return ExecuteNonQuery("INSERT INTO T_admin (userName, password, name, email) VALUES (@p0, @p1, @p2, @p3)",
                userName, controls.alvirex.constants.HashPassword(password), name, email) == 1;
        }

        /// <summary>The named column of the user's row, or null when there is no such user.</summary>
        public string SelectFieldFromT_admin(string userName, string column)
        {
            // The column name is placed in a double-quoted identifier, with any embedded double
            // quote doubled; the user name is bound as a parameter.
            DataTable table = Fill("SELECT \"" + column.Replace("\"", "\"\"") + "\" FROM T_admin WHERE userName = @p0", userName);
            // No row gives null, while a row holding NULL gives "".
            return table.Rows.Count == 0 ? null : Convert.ToString(table.Rows[0][0]);
        }

        public bool updateLoginCredentials(string userName, string newPassword)
        {
            // The new password gets a new salt. An unknown user changes 0 rows, so the method
            // returns false.
            return ExecuteNonQuery("UPDATE T_admin SET password = @p0 WHERE userName = @p1",
                controls.alvirex.constants.HashPassword(newPassword), userName) > 0;
        }

        /// <summary>The first user's name, "" when there is none.</summary>
        public string getUserName()
        {
            // rowid order is insertion order for a table that has only been added to, so this is
            // the earliest user that is still stored.
            return Convert.ToString(Scalar("SELECT userName FROM T_admin ORDER BY rowid LIMIT 1"));
        }
    }
}
