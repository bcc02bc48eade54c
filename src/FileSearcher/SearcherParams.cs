/*
 * Holds a fixed set of search options, which is passed to Searcher.Start as the first item of its
 * state array.
 */
using System;

namespace FileSearcher
{
    /// <summary>What a file search looks for: folder, name part and date limits.</summary>
    public class SearcherParams
    {
        public readonly string SearchDir;
        public readonly bool IncludeSubDirs;
        public readonly string FileName;
        /// <summary>
        /// Newer is applied only when NewerChecked is true, and Searcher then skips files last
        /// written before it.
        /// </summary>
        public readonly bool NewerChecked;
        public readonly DateTime Newer;
        /// <summary>
        /// Older is applied only when OlderChecked is true, and files written after it are skipped.
        /// With both set, the kept range is Newer to Older inclusive.
        /// </summary>
        public readonly bool OlderChecked;
        public readonly DateTime Older;

        public SearcherParams(string searchDir, bool includeSubDirs, string fileName, bool newerChecked,
            DateTime newer, bool olderChecked, DateTime older)
        {
            SearchDir = searchDir;
            IncludeSubDirs = includeSubDirs;
            FileName = fileName;
            NewerChecked = newerChecked;
            Newer = newer;
            OlderChecked = olderChecked;
            Older = older;
        }
    }
}
