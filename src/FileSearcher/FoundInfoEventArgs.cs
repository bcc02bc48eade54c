/*
 * Carries one found file-system entry to the handlers of a search's FoundInfo event.
 */
using System.IO;

namespace FileSearcher
{
    public class FoundInfoEventArgs
    {
        public FileSystemInfo Info { get; private set; }

        public FoundInfoEventArgs(FileSystemInfo info)
        {
            Info = info;
        }
    }
}
