using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using FileSearcher;

namespace Tools.Core.FileSearch
{
    public delegate void FoundInfoEventHandler(FoundInfoEventArgs e, string distinctName);

    public delegate void FinishedSearchEventHandler();

    /// <summary>
    /// Scans a folder on a background thread and reports each matching file through FoundInfo,
    /// then raises FinishedSearch once.
    /// </summary>
    public static class Searcher
    {
        public static event FoundInfoEventHandler FoundInfo;
        public static event FinishedSearchEventHandler FinishedSearch;

        /// <summary>Every file the last scan went through.</summary>
        public static FileInfo[] files = new FileInfo[0];

        /// <summary>
        /// File_Search's list: the first path of each name key in a distinct search, and every
        /// path already reported by the duplicate searches started since File_Search cleared it.
        /// </summary>
        public static readonly Dictionary<string, string> distinctListOfFilePath = new Dictionary<string, string>();

        static volatile bool stopRequested;

        static readonly Regex copyMarks = new Regex(@"^(copy of\s+)+|(\s*-\s*copy)?(\s*\(\d+\))*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// state is object[] { SearcherParams, bool orphan, bool distinct, bool duplicates,
        /// string searchedName }. Orphan reports files without an extension, distinct one file per
        /// name key, duplicates the files whose key equals that of searchedName.
        /// </summary>
        public static void Start(object state)
        {
            var args = (object[])state;
            var param = (SearcherParams)args[0];
            bool orphan = (bool)args[1], distinct = (bool)args[2], duplicates = (bool)args[3];
            string searchedName = (string)args[4];

            stopRequested = false;
            if (distinct)
                lock (distinctListOfFilePath)
                    distinctListOfFilePath.Clear();
            new Thread(() => Search(param, orphan, distinct, duplicates, searchedName)) { IsBackground = true }.Start();
        }

        public static void Stop()
        {
            stopRequested = true;
        }

        /// <summary>
        /// The name that copies of one file share: the name without its extension and without
        /// "Copy of", " - Copy" and " (n)" marks.
        /// </summary>
        public static string prepareSearch4Duplicates(string fileName)
        {
            return copyMarks.Replace(Path.GetFileNameWithoutExtension(fileName), "").Trim();
        }

        static void Search(SearcherParams param, bool orphan, bool distinct, bool duplicates, string searchedName)
        {
            try
            {
                var scanned = new List<FileInfo>();
                Collect(new DirectoryInfo(param.SearchDir), param.IncludeSubDirs, scanned);
                files = scanned.ToArray();
                string searchedKey = prepareSearch4Duplicates(searchedName);

                foreach (FileInfo file in scanned)
                {
                    if (stopRequested)
                        break;
                    if (param.NewerChecked && file.LastWriteTime < param.Newer)
                        continue;
                    if (param.OlderChecked && file.LastWriteTime > param.Older)
                        continue;
                    if (orphan && file.Extension != "")
                        continue;

                    string distinctName = "";
                    if (duplicates)
                    {
                        if (prepareSearch4Duplicates(file.Name) != searchedKey || !AddDistinct(file.FullName, file.FullName))
                            continue;
                        distinctName = searchedName;
                    }
                    else if (file.Name.IndexOf(param.FileName, StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                    else if (distinct)
                    {
                        distinctName = prepareSearch4Duplicates(file.Name);
                        if (!AddDistinct(distinctName, file.FullName))
                            continue;
                    }

                    FoundInfo?.Invoke(new FoundInfoEventArgs(file), distinctName);
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error fs1");
            }
            finally
            {
                FinishedSearch?.Invoke();
            }
        }

        // Records the first path of each key in distinctListOfFilePath; false when the key is there
        // already.
        static bool AddDistinct(string key, string path)
        {
            lock (distinctListOfFilePath)
            {
                if (distinctListOfFilePath.ContainsKey(key))
                    return false;
                distinctListOfFilePath.Add(key, path);
                return true;
            }
        }

        static void Collect(DirectoryInfo dir, bool includeSubDirs, List<FileInfo> found)
        {
            try
            {
                found.AddRange(dir.GetFiles());
                if (includeSubDirs)
                    foreach (DirectoryInfo sub in dir.GetDirectories())
                        Collect(sub, true, found);
            }
            catch (UnauthorizedAccessException)
            {
                // Folders the user may not read are passed over.
            }
        }
    }
}
