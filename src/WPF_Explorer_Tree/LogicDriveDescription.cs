/*
 * Groups six settable string properties for one drive entry; even the sizes are held as text, so
 * any formatting happens before assignment.
 */
namespace WPF_Explorer_Tree
{
    class LogicDriveDescription
    {
        public string _VolumeLabel { get; set; }
        public string _DriveType { get; set; }
        public string _DriveFormat { get; set; }
        public string _TotalSize { get; set; }
        public string _AvailableFreeSpace { get; set; }
        public string _allDriveInfo { get; set; }
    }
}
