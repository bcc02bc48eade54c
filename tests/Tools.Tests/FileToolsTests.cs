/*
 * Builds a temporary folder tree for each test and checks three file tools against it: the file
 * searcher, saved backup sets and FileCompare. Searches are started on the thread pool with
 * Searcher.Start and an object[] state, as their callers start them. Their FoundInfo reports are
 * gathered as sorted "name|distinctName" strings. Searcher's events and lists are static, so
 * handlers are removed after each run and tests that repeat a search check that static state does
 * not build up. The backup test uses the user's real settings file and puts it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FileSearcher;
using msb;
using msb.Backup;
using Tools.Core.FileSearch;
using Xunit;

namespace Tools.Tests
{
    public class FileToolsTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "files-" + Guid.NewGuid().ToString("N"));

        public FileToolsTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "sub"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Writes a zero-filled file of the given size and sets its last-write time, which the date
        /// filters of the searches compare.
        /// </summary>
        string Write(string relative, int size, DateTime written)
        {
            string path = Path.Combine(root, relative);
            File.WriteAllBytes(path, new byte[size]);
            File.SetLastWriteTime(path, written);
            return path;
        }

        /// <summary>
        /// The state slots are the parameters, the orphan flag, a flag left false here and set true
        /// by the distinct test, the duplicates flag and the searched name.
        /// </summary>
        static List<string> Search(SearcherParams param, bool orphan, bool duplicates, string searchedName)
        {
            return Search(new object[] { param, orphan, false, duplicates, searchedName });
        }

        // Runs searches at once, as File_Search starts them, and returns what FoundInfo reported.
        static List<string> Search(params object[][] states)
        {
            // FoundInfo can fire from several pool threads at once, so the list is locked on every
            // add; the countdown expects one FinishedSearch per state.
            var found = new List<string>();
            int finished = 0;
            var done = new CountdownEvent(states.Length);
            FoundInfoEventHandler onFound = (e, distinctName) => { lock (found) found.Add(e.Info.Name + "|" + distinctName); };
            FinishedSearchEventHandler onFinished = () => { Interlocked.Increment(ref finished); done.Signal(); };
            Searcher.FoundInfo += onFound;
            Searcher.FinishedSearch += onFinished;
            try
            {
                foreach (object[] state in states)
                    ThreadPool.QueueUserWorkItem(Searcher.Start, state);
                // Fails after 10 seconds if any search has not finished.
                Assert.True(done.Wait(10000));
                // Leaves time for any extra FinishedSearch to raise finished above the number of
                // searches before it is compared.
                Thread.Sleep(100);
                Assert.Equal(states.Length, finished);
            }
            finally
            {
                // The events are static, so handlers left attached would keep collecting results
                // in later tests.
                Searcher.FoundInfo -= onFound;
                Searcher.FinishedSearch -= onFinished;
            }
            // Ordinal order puts uppercase before lowercase and a space before '.', so "Report -
            // Copy.pdf" comes before "Report.pdf", which comes before "report (1).pdf".
            found.Sort(StringComparer.Ordinal);
            return found;
        }

        [Fact]
        public void SearchFiltersByNameSubFoldersDatesOrphansAndDuplicates()
        {
            var old = new DateTime(2020, 1, 1);
            var recent = new DateTime(2026, 6, 1);
            Write("Report.pdf", 10, recent);
            Write("report (1).pdf", 10, old);
            Write("sub/Report - Copy.pdf", 10, recent);
            Write("sub/notes", 5, recent);
            Write("README", 5, old);

            Func<string, bool, SearcherParams> plain = (name, subDirs) =>
                new SearcherParams(root, subDirs, name, false, DateTime.Now, false, DateTime.Now);

            // The name match ignores case, and without subfolders the copy in sub is not found.
            Assert.Equal(new[] { "Report.pdf|", "report (1).pdf|" }, Search(plain("report", false), false, false, ""));
            Assert.Equal(new[] { "Report - Copy.pdf|", "Report.pdf|", "report (1).pdf|" }, Search(plain("REPORT", true), false, false, ""));
            // After the subfolder search, the static files array holds all five files.
            Assert.Equal(5, Searcher.files.Length);

            // Only files written after the cutoff are reported: the three recent ones.
            var newer = new SearcherParams(root, true, "", true, new DateTime(2025, 1, 1), false, DateTime.Now);
            Assert.Equal(new[] { "Report - Copy.pdf|", "Report.pdf|", "notes|" }, Search(newer, false, false, ""));
            // Only files written before the cutoff are reported: the two old ones.
            var older = new SearcherParams(root, true, "", false, DateTime.Now, true, new DateTime(2025, 1, 1));
            Assert.Equal(new[] { "README|", "report (1).pdf|" }, Search(older, false, false, ""));

            // With the orphan flag set, only the two files without an extension are reported.
            Assert.Equal(new[] { "README|", "notes|" }, Search(plain("", true), true, false, ""));

            // searchDuplicates: one search per listed name, every folder, no date limits.
            Assert.Equal(new[] { "Report - Copy.pdf|Report.pdf", "Report.pdf|Report.pdf" },
                Search(plain("Report.pdf", true), false, true, "Report.pdf"));
            // The expected result drops the "Copy of " prefix, the " - Copy" and " (2)" suffixes
            // and the extension.
            Assert.Equal("Report", Searcher.prepareSearch4Duplicates("Copy of Report - Copy (2).pdf"));
        }

        [Fact]
        public void DistinctAndDuplicateSearchesRepeatInOneWindowAndListEachPathOnce()
        {
            // All three files get the current time, so no date filter affects these searches.
            Write("Report.pdf", 10, DateTime.Now);
            Write("sub/Report - Copy.pdf", 10, DateTime.Now);
            Write("notes.txt", 5, DateTime.Now);
            Func<string, SearcherParams> all = name => new SearcherParams(root, true, name, false, DateTime.Now, false, DateTime.Now);

            // The third slot set true reports a distinct name after the '|'; the test keeps only
            // that part.
            Func<string[]> distinct = () => Search(new object[] { all(""), false, true, false, "" }).Select(r => r.Split('|')[1]).ToArray();
            Assert.Equal(new[] { "Report", "notes" }, distinct());
            // A second run in the same process must give the same list, not one added to the
            // first.
            Assert.Equal(new[] { "Report", "notes" }, distinct());

            // searchDuplicates: the list is cleared, then one search per listed name runs at once.
            for (int i = 0; i < 2; i++)
            {
                // Static state is cleared before each round; two searches then run at once, and
                // each path must be reported only once.
                Searcher.distinctListOfFilePath.Clear();
                Assert.Equal(new[] { "Report - Copy.pdf", "Report.pdf" },
                    Search(new object[] { all("Report.pdf"), false, false, true, "Report.pdf" },
                        new object[] { all("Report - Copy.pdf"), false, false, true, "Report - Copy.pdf" })
                    .Select(r => r.Split('|')[0]));
            }
        }

        [Fact]
        public void BackupSetsAreSavedRenamedDeletedAndReadBack()
        {
            // The same per-user path that Backup uses, since Backup has no other location.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Tools", "BackupSets.xml");
            // The user's existing file is kept in memory so that the finally block can put it
            // back.
            byte[] usersFile = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                if (usersFile != null) File.Delete(path);
                // With no file, loading gives an empty list.
                Assert.Empty(new Backup().ListOfBackupSetInfo);

                // As OptionBackupSet.btnOK_Click saves a new set.
                var set = new BackupSetInfo { BackupName = "docs", BackupToDirectory = Path.Combine(root, "to") };
                set.BackupDirectories.Add(Path.Combine(root, "sub"));
                // Every new Backup reloads the file, so the second Update adds to what the first
                // saved.
                new Backup().Update(set);
                new Backup().Update(new BackupSetInfo { BackupName = "photos", BackupToDirectory = root });

                // Edited through the list CopyBackup loaded, then saved by a new Backup.
                BackupSetInfo loaded = new Backup().ListOfBackupSetInfo.Single(s => s.BackupName == "docs");
                // The BackupToDirectory setter added the trailing separator.
                Assert.Equal(Path.Combine(root, "to") + Path.DirectorySeparatorChar, loaded.BackupToDirectory);
                Assert.Equal(new[] { Path.Combine(root, "sub") }, loaded.BackupDirectories);
                loaded.BackupName = "documents";
                loaded.BackupDirectories.Add(root);
                // The Id is unchanged, so the renamed set replaces "docs" where it was and stays
                // ahead of "photos".
                new Backup().Update(loaded);

                var reread = new Backup().ListOfBackupSetInfo;
                Assert.Equal(new[] { "documents", "photos" }, reread.Select(s => s.BackupName));
                Assert.Equal(2, reread[0].BackupDirectories.Count);
                Assert.Empty(reread[1].BackupDirectories);

                // The set is found by its new name.
                new Backup().Delete("documents");
                Assert.Equal(new[] { "photos" }, new Backup().ListOfBackupSetInfo.Select(s => s.BackupName));
            }
            finally
            {
                // The user's file comes back, or the test file is removed when there was none.
                if (usersFile != null) File.WriteAllBytes(path, usersFile);
                else File.Delete(path);
            }
        }

        [Fact]
        public void FileCompareFindsTheFileWhoseSizeDiffers()
        {
            Directory.CreateDirectory(Path.Combine(root, "a"));
            Directory.CreateDirectory(Path.Combine(root, "b"));
            foreach (string side in new[] { "a", "b" })
            {
                Write(side + "/same.txt", 3, DateTime.Now);
                // The two changed.txt files differ only in size: 4 bytes under a and 5 under b.
                Write(side + "/changed.txt", side == "a" ? 4 : 5, DateTime.Now);
            }
            // As CopyBackup.compareDirectories compares two folders.
            FileInfo[] list1 = new DirectoryInfo(Path.Combine(root, "a")).GetFiles("*.*", SearchOption.AllDirectories).OrderBy(f => f.Name).ToArray();
            FileInfo[] list2 = new DirectoryInfo(Path.Combine(root, "b")).GetFiles("*.*", SearchOption.AllDirectories).OrderBy(f => f.Name).ToArray();
            // FileCompare compares name and length only, not content or folder.
            var compare = new FileCompare();

            Assert.False(list1.SequenceEqual(list2, compare));
            // Except with FileCompare keeps only the file that has no name-and-size match on the
            // other side: the 4-byte file from a.
            Assert.Equal(new[] { 4L }, list1.Except(list2, compare).Select(f => f.Length));
            Assert.Equal(new[] { 5L }, list2.Except(list1, compare).Select(f => f.Length));
            // After sorting by name, index 1 is same.txt on both sides, because "changed" sorts
            // before "same".
            Assert.True(compare.Equals(list1[1], list2[1]));
        }
    }
}
