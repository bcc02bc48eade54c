/*
 * Picks the tree-header icon from the header text: text containing a backslash gets the disk-drive
 * image, and any other text gets the folder image.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Globalization;
using Tools.Core;

namespace WPF_Explorer_Tree
{
    [ValueConversion(typeof(string), typeof(bool))]
    public class HeaderToImageConverter : IValueConverter
    {
        /// <summary>
        /// Holds no state, so one shared instance can serve every binding.
        /// </summary>
        public static HeaderToImageConverter Instance =
            new HeaderToImageConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // "C:\" yields the drive icon and "Documents" the folder icon. A null or
                // non-string value throws here; the catch shows a crash report and returns null,
                // so no icon is shown.
                if ((value as string).Contains(@"\"))
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Core/FileExplorer/diskdrive.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Core/FileExplorer/folder.png"));
                }
            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error cm2");
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion works one way only.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
