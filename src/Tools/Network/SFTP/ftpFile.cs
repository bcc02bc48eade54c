/*
 * Holds one remote file or directory entry, with size, date and hour kept as display strings.
 * DoingWhat records any transfer in progress and is shown as a prefix in ToString.
 */
namespace Tools.Network.SFTP

{
    public class ftpFile
    {
        public string size { get; set; }
        public string Name { get; set; }
        public string fullPath { get; set; }
        public string date { get; set; }
        public string hour { get; set; }
        public bool isDirectory { get; set; }
        public enum ProcedureType { Uploading, Downloading, nothing, Upload_Finished, Download_Finished }
        public ProcedureType DoingWhat { get; set; }

        /// <summary>
        /// With Uploading, the result reads like "Uploading: a.txt, 10, date, hour"; with nothing,
        /// the prefix is dropped.
        /// </summary>
        public override string ToString()
        {
            if (DoingWhat == ProcedureType.nothing)
            {
                return Name + ", " + size + ", " + date + ", " + hour;
            }
            return DoingWhat.ToString()+": "+ Name + ", " + size + ", " + date + ", " + hour;
        }

         
    }
}
