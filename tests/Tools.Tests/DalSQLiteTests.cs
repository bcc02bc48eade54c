/*
 * Each test gets its own temporary folder and database file, so the tests share no rows. They
 * drive DalSQLite with the argument orders and SQL of its callers: contacts, groups, login
 * credentials and reopening with the right or a wrong key. Dispose empties the connection pool
 * before deleting the folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BeltaRio;
using controls.alvirex;
using Xunit;

namespace Tools.Tests
{
    public class DalSQLiteTests : IDisposable
    {
        const string pass = "DB_PASSWORD_PLACEHOLDER";
        readonly string dir = Path.Combine(Path.GetTempPath(), "dal-" + Guid.NewGuid().ToString("N"));
        readonly string dbPath;

        public DalSQLiteTests()
        {
            Directory.CreateDirectory(dir);
            dbPath = Path.Combine(dir, "beltaRio.db");
        }

        public void Dispose()
        {
            // Pooled connections can keep the database file open, and then deleting the folder
            // would fail.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The last name comes before the first name, and the e-mail is built from the first name.
        /// </summary>
        static void AddContact(DalSQLite dal, bool isUpdate, string last, string first, string mobile, string personId)
        {
            // The argument order of frmBeltaRio.insertUpdate.
            dal.insertUpdateContact(isUpdate, last, first, "work", mobile, "home", first + "@example.org", "address",
                "city", "more", "fax", "details2", "debt", "details", "Family", "owner", "2026-12-14 10:00:00", personId);
        }

        [Fact]
        public void ContactIsAddedFoundUpdatedByPersonIdAndDeleted()
        {
            var dal = new DalSQLite(dbPath, pass);
            string annId = Guid.NewGuid().ToString("N");
            AddContact(dal, false, "Jones", "Ann", "555-1", annId);
            AddContact(dal, false, "Smith", "Bob", "555-2", Guid.NewGuid().ToString("N"));

            // Only one contact has that last name. The indexes below follow refreshListContacts'
            // SELECT: 0 FirstName, 1 LastName, 3 MobilePhone, 4 Email, 13 GroupName, 17 personId.
            DataTable found = dal.refreshListContacts("Jones");
            Assert.Equal(1, found.Rows.Count);
            object[] row = found.Rows[0].ItemArray;
            Assert.Equal("Ann", row[0]);
            Assert.Equal("Jones", row[1]);
            Assert.Equal("555-1", row[3]);
            Assert.Equal("Ann@example.org", row[4]);
            Assert.Equal("Family", row[13]);
            string personId = Convert.ToString(row[17]);
            Assert.Equal(annId, personId);
            Assert.Equal(2, dal.refreshListContacts("").Rows.Count);

            // The update finds the row by personId; the count stays at 2, which shows nothing was
            // added.
            AddContact(dal, true, "Jones", "Anna", "555-9", personId);
            row = dal.refreshListContacts("555-9").Rows[0].ItemArray;
            Assert.Equal("Anna", row[0]);
            Assert.Equal(personId, Convert.ToString(row[17]));
            Assert.Equal(2, dal.refreshListContacts("").Rows.Count);

            // The statement MainWindow.btnDelete_Click runs.
            dal.fnExecuteNonQuerySqLite("delete from Contacts where personId ='" + personId.Replace("'", "''") + "'");
            // After the delete, only the second contact is left.
            Assert.Equal(new[] { "Bob" }, dal.refreshListContacts("").Rows.Cast<DataRow>().Select(r => r[0]));
        }

        [Fact]
        public void GroupsAreAddedListedAndRemovedAsFrmAddGroupDoes()
        {
            var dal = new DalSQLite(dbPath, pass);
            dal.fnExecuteNonQuerySqLite("insert into groups (GroupName,CreationDate,owner) values ('Work','2026-12-14','owner')");
            dal.fnExecuteNonQuerySqLite("insert into groups (GroupName,CreationDate,owner) values ('O''Brien','2026-12-14','owner')");
            Func<string[]> list = () => dal.fillDataSet("select GroupName from groups").Tables[0].Rows
                .Cast<DataRow>().Select(r => r["GroupName"].ToString()).ToArray();
            Assert.Equal(new[] { "Work", "O'Brien" }, list());

            dal.fnExecuteNonQuerySqLite("delete from groups where groupName = 'Work'");
            Assert.Equal(new[] { "O'Brien" }, list());
        }

        [Fact]
        public void FirstUserIsCreatedReadBackAndItsPasswordChanged()
        {
            var dal = new DalSQLite(dbPath, pass);
            // count(*) comes back as the text "0" through fnExecuteScalarSqLite.
            Assert.Equal("0", dal.fnExecuteScalarSqLite("select count(*) from T_admin"));
            Assert.True(dal.insertLoginCredentials("ann", "secret", "user private name", "email"));
            Assert.Equal("1", dal.fnExecuteScalarSqLite("select count(*) from T_admin"));
            Assert.Equal("ann", dal.getUserName());

            // frmLogin and frmChangeCredentials check the typed password against the stored hash.
            string stored = dal.SelectFieldFromT_admin("ann", "password");
            // What is stored is "salt:hash", with no trace of the typed password.
            Assert.DoesNotContain("secret", stored);
            Assert.True(constants.VerifyPassword("secret", stored));
            Assert.False(constants.VerifyPassword("Secret", stored));
            // An unknown user gives null from SelectFieldFromT_admin, and VerifyPassword turns
            // that into false.
            Assert.False(constants.VerifyPassword("secret", dal.SelectFieldFromT_admin("nobody", "password")));

            Assert.True(dal.updateLoginCredentials("ann", "n3w"));
            // A second DalSQLite on the same file reads back the changed hash, so the update was
            // written to disk.
            stored = new DalSQLite(dbPath, pass).SelectFieldFromT_admin("ann", "password");
            Assert.True(constants.VerifyPassword("n3w", stored));
            Assert.False(constants.VerifyPassword("secret", stored));
            // An unknown user changes no rows, so the call returns false.
            Assert.False(dal.updateLoginCredentials("nobody", "x"));

            // The tools' admin login of the README: admin / admin.
            Assert.True(constants.VerifyPassword("admin", constants.hashAdmin));
            // The built-in admin hash accepts the exact password only.
            Assert.False(constants.VerifyPassword("admin1", constants.hashAdmin));
        }

        [Fact]
        public void DatabaseReopensWithItsKeyOnlyAsTheNextStartOpensIt()
        {
            new DalSQLite(dbPath, pass).insertLoginCredentials("ann", "secret", "name", "email");
            // Without this, the next instances could reuse a pooled connection that is already
            // open, and the key would not be checked again.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();

            Assert.True(constants.VerifyPassword("secret", new DalSQLite(dbPath, pass).SelectFieldFromT_admin("ann", "password")));
            // Opening with a different key fails once the file is read, so the call throws.
            Assert.ThrowsAny<Exception>(() => new DalSQLite(dbPath, "wrong key").getUserName());
            Assert.ThrowsAny<Exception>(() => new DalSQLite(dbPath, "").getUserName());
            // The raw file bytes do not contain the plain password.
            Assert.DoesNotContain("secret", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(dbPath)));
        }
    }
}
