/*
 * Holds one file-search result as display strings for a WPF binding, and picks a row colour from
 * the path's extension; the property setters don't raise change events themselves.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace WpfTray.Tools.FileSearch
{
    internal class SearchResults : INotifyPropertyChanged
    {
        public string FileName { get; set; }
        public string Path { get; set; }
        public string Size { get; set; }
        public string LastModified { get; set; }
        public string backgroundColor { get; set; }
        public bool IsSelected { get; set; }
        public string Details => Path;
        public string ColorSet
        {
            get
            {
                // Files with no extension are shown red, e.g. "C:\\tmp\\README" gives "red", while
                // "a.txt" gives backgroundColor.
                return System.IO.Path.GetExtension(Path).ToLower() == "" ? "red" : backgroundColor; 
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers must call this with the changed property's name, since no setter does.
        /// </summary>
        public void NotifyPropertyChanged(String propName)
        {
            if(PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

    }
}
