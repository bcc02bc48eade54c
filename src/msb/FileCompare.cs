using System.Collections.Generic;
using System.IO;

namespace msb
{
    /// <summary>Files count as equal when their names and sizes are.</summary>
    public class FileCompare : IEqualityComparer<FileInfo>
    {
        public bool Equals(FileInfo f1, FileInfo f2)
        {
            return f1.Name == f2.Name && f1.Length == f2.Length;
        }

        public int GetHashCode(FileInfo fi)
        {
            return (fi.Name + fi.Length).GetHashCode();
        }
    }
}
