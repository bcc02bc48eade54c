/*
 * Event data that carries a file name and the time its processing completed.
 */
using System;

namespace WpfTray.Tools.CopyBackup
{
    public class ProcessEventArgsCopyBackup : EventArgs
    {
        public string fileName { get; set; }
        public DateTime CompletionTime { get; set; }
    }
}
