using System;
using System.Collections.Generic;
using System.IO;

namespace msb.Backup
{
    /// <summary>A backup set: the folders to copy and the folder to copy them into.</summary>
    public class BackupSetInfo
    {
        /// <summary>Keeps the set's identity when its name changes.</summary>
        public string Id = Guid.NewGuid().ToString("N");

        public string BackupName = "";

        public List<string> BackupDirectories = new List<string>();

        string backupToDirectory = "";

        /// <summary>The destination folder, always ending with a separator.</summary>
        public string BackupToDirectory
        {
            get { return backupToDirectory; }
            set
            {
                backupToDirectory = value == "" || value.EndsWith(Path.DirectorySeparatorChar.ToString())
                    ? value : value + Path.DirectorySeparatorChar;
            }
        }
    }
}
