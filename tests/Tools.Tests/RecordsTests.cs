/*
 * Exercises DalSQLite on a fresh database file in a per-test temporary folder. Rows are inserted
 * the way the recorder saves them, then read back through refreshListRecords, which takes a search
 * text plus a raw SQL clause appended to its query, and through the update and blob-export calls.
 * CallWith pulls column 1, the caller name, so assertions compare which rows are listed and in
 * what order.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BeltaRio;
using Xunit;

namespace Tools.Tests
{
    public class RecordsTests : IDisposable
    {
        const string pass = "abanicoV";
        readonly string dir = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid().ToString("N"));
        readonly DalSQLite dal;

        public RecordsTests()
        {
            Directory.CreateDirectory(dir);
            dal = new DalSQLite(Path.Combine(dir, "records.db"), pass);
        }

        public void Dispose()
        {
            // Pooled SQLite connections keep the database file open; clearing the pools first lets
            // the folder be deleted.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            Directory.Delete(dir, true);
        }

        static string[] CallWith(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[1])).ToArray();
        }

        /// <summary>
        /// Phone is 555- plus the length in seconds and the reference is ref- plus the name, so
        /// each row's fields can be told apart.
        /// </summary>
        void Insert(string callWith, string details, int seconds, byte[] blob)
        {
            // The argument order of MainWindow.bgwSaveStream2Db_RunWorkerCompleted.
            dal.InsertRecordBlob(callWith, details, "ref-" + callWith, "555-" + seconds, blob, seconds, "True", 0, 0, 0, callWith + ".wav");
        }

        [Fact]
        public void RecordingsAreListedNewestFirstFoundUpdatedAndWrittenBack()
        {
            byte[] sound = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            Insert("Ann", "contract talk", 30, sound);
            Insert("Bob", "invoice", 300, new byte[] { 1, 2, 3 });

            DataTable all = dal.refreshListRecords("", "");
            // Bob was inserted last and is listed first, so the listing runs newest first; column
            // 4 is the date without fractional seconds, and the blob column is left out.
            Assert.Equal(new[] { "Bob", "Ann" }, CallWith(all));
            Assert.Equal("ref-Ann", all.Rows[1][3]);
            Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d$", Convert.ToString(all.Rows[1][4]));
            Assert.Equal("555-30", all.Rows[1][5]);
            Assert.DoesNotContain("record", all.Columns.Cast<DataColumn>().Select(c => c.ColumnName));

            // The search text matches the details, so only Ann's row returns.
            Assert.Equal(new[] { "Ann" }, CallWith(dal.refreshListRecords("contract", "")));
            string id = Convert.ToString(all.Rows[1][0]);

            // Arguments go id, details, phone, caller, reference, as the row read back shows: Anna
            // at 1, new details at 2, ref-2 at 3 and 555-0 at 5.
            dal.updateRecordDetails(id, "new details", "555-0", "Anna", "ref-2");
            object[] row = dal.refreshListRecords("Anna", "").Rows[0].ItemArray;
            Assert.Equal(new object[] { "Anna", "new details", "ref-2" }, row.Skip(1).Take(3).ToArray());
            Assert.Equal("555-0", row[5]);

            string file = Path.Combine(dir, "Ann.wav");
            dal.getBlobRecordAndSaveIt(id, file);
            Assert.Equal(sound, File.ReadAllBytes(file));
        }

        [Fact]
        public void SearchClausesOfFrmSearchFilterByDateAndLength()
        {
            Insert("Ann", "a", 30, new byte[1]);
            Insert("Bob", "b", 300, new byte[1]);
            Insert("Cid", "c", 3000, new byte[1]);
            // Moves Ann's date back so a date bound can separate her from the rows recorded during
            // the run.
            dal.fnExecuteNonQuerySqLite("update records set dateRecorded = '2026-01-05T10:00:00' where callWith = 'Ann'");

            // The clauses as frmSearch.searchSqLite builds them.
            Assert.Equal(new[] { "Cid", "Bob" }, CallWith(dal.refreshListRecords("", " and dateRecorded >='2026-06-01T00:00'")));
            Assert.Equal(new[] { "Ann" }, CallWith(dal.refreshListRecords("", " and dateRecorded <='2026-01-06T00:00'")));
            // Lengths are 30, 300 and 3000 seconds: at most 300 keeps Bob and Ann, and 60 to 3600
            // keeps Cid and Bob.
            Assert.Equal(new[] { "Bob", "Ann" }, CallWith(dal.refreshListRecords("", " and recordLength <= '300'")));
            Assert.Equal(new[] { "Cid", "Bob" }, CallWith(dal.refreshListRecords("", " and recordLength >= '60' AND recordLength <= '3600'")));
            // The text filter and the clause combine: b matches no text in Ann's or Cid's rows,
            // and the length bound excludes Ann as well.
            Assert.Equal(new[] { "Bob" }, CallWith(dal.refreshListRecords("b", " and recordLength >= '60'")));
        }
    }
}
