/*
 * Plain data holder for one file entry: name, path, integer size, date, an image path and a
 * FileInfo reference.
 */
using System;
using System.IO;

namespace WPF_Explorer_Tree
{
    public class fileItem
    {
        public string fileName { get; set; }
        public string filePath { get; set; }
        public int fileSize { get; set; }
        public DateTime fileDate { get; set; }
        public string imagePath { get; set; }
        public FileInfo MediaFile { get; set; }
    }

}
