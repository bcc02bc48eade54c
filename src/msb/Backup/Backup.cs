/*
 * Holds the backup sets in memory as a list that the constructor loads from an XML file in the
 * user's application-data folder; a missing file gives an empty list. Update and Delete change the
 * list and then rewrite the whole file. Instances share nothing but that file, so one sees
 * another's changes only after it is created again or calls LoadBackupSets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace msb.Backup
{
    /// <summary>The saved backup sets, kept as XML in the user's application-data folder.</summary>
    public class Backup
    {
        public List<BackupSetInfo> ListOfBackupSetInfo = new List<BackupSetInfo>();

        static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Tools", "BackupSets.xml");
            }
        }

        public Backup()
        {
            LoadBackupSets();
        }

        public void LoadBackupSets()
        {
            if (!File.Exists(FilePath))
            {
                ListOfBackupSetInfo = new List<BackupSetInfo>();
                return;
            }
            // XmlSerializer runs BackupSetInfo's field initializers first, so a stored set without
            // an Id element gets a new random Id on every load.
            using (var stream = File.OpenRead(FilePath))
                ListOfBackupSetInfo = (List<BackupSetInfo>)new XmlSerializer(typeof(List<BackupSetInfo>)).Deserialize(stream);
        }

        /// <summary>Replaces the set with the same identity or name, or adds it; then saves.</summary>
        public void Update(BackupSetInfo set)
        {
            // Matching on Id first lets a renamed set replace its old entry in place. The name
            // match covers sets whose Id changed between loads.
            int index = ListOfBackupSetInfo.FindIndex(s => s.Id == set.Id);
            if (index < 0)
                index = ListOfBackupSetInfo.FindIndex(s => s.BackupName == set.BackupName);
            if (index < 0)
                ListOfBackupSetInfo.Add(set);
            else
                ListOfBackupSetInfo[index] = set;
            Save();
        }

        public void Delete(string name)
        {
            // When no set has the name, nothing is removed, but the file is still written.
            ListOfBackupSetInfo.RemoveAll(s => s.BackupName == name);
            Save();
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // File.Create truncates an existing file, so a shorter list leaves no old XML behind.
            using (var stream = File.Create(FilePath))
                new XmlSerializer(typeof(List<BackupSetInfo>)).Serialize(stream, ListOfBackupSetInfo);
        }
    }
}
