/*
 * Window that lets the user pick a screen brightness through WMI. On load it reads the monitor's
 * supported levels and current brightness, and the slider indexes into that level array. Each
 * slider change sends the chosen level to WmiSetBrightness. All three WMI helpers use only the
 * first object each query returns. If no levels come back, or the query fails, an error is shown
 * and the window closes.
 */
using System;
using System.Windows;
using System.Management;
using System.Windows.Controls;
using System.Linq;
using Tools.Core;

namespace WpfTray.Tools
{
    public partial class screenBrightness : Window
    {
        /// <summary>
        /// Supported brightness values from the first WmiMonitorBrightness object. The slider value
        /// is an index into this array.
        /// </summary>
        byte[] bLevels;

        public screenBrightness()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
 
            string strMsg = "This system does not change brightness";
            try
            {
                // A failed query returns null, so Count() throws, and the catch below shows the
                // message and closes the window.
                bLevels = GetBrightnessLevels();
                if (bLevels.Count() == 0)
                {
                    WpfWindow.ShowCrashReport(strMsg , "Error b94");
                    Close();
                }
                else
                {
                    sliderBrightness.TickFrequency = 1;
                    sliderBrightness.Maximum = bLevels.Count() - 1;
                    // The slider starts on the level nearest the current brightness percentage.
                    // Assigning Value raises ValueChanged when it differs, which writes brightness
                    // back.
                    int current = GetBrightness();
                    // For example, with levels 0, 10 ... 100 and a current value of 47, 50 is
                    // closest, so the slider lands on index 5. On a tie, the level earlier in the
                    // array wins.
                    sliderBrightness.Value = Array.IndexOf(bLevels, bLevels.OrderBy(level => Math.Abs(level - current)).First());
                }
            }
            catch(Exception ex)
            {
                WpfWindow.ShowCrashReport(strMsg, "Error m24");
                Close();
            }
        }

        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // The slider value is rounded to a level index. The label shows that index, not
                // the level, followed by a percent sign.
                SetBrightness(bLevels[Convert.ToInt16(sliderBrightness.Value)]);
                lblPercent.Content = string.Format("{0:0}", sliderBrightness.Value) + "%";
            }
            catch(Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString() , "Error b64");
                Close();
            }
        }

        /// <summary>
        /// Returns the first monitor's CurrentBrightness, or 0 when the query yields no objects.
        /// </summary>
        static int GetBrightness()
        {
            ManagementScope s = new ManagementScope("root\\WMI");
            SelectQuery q = new SelectQuery("WmiMonitorBrightness");

            ManagementObjectSearcher mos = new ManagementObjectSearcher(s, q);
            ManagementObjectCollection moc = mos.Get();
            byte curBrightness = 0;
            foreach (ManagementObject o in moc)
            {
                curBrightness = (byte)o.GetPropertyValue("CurrentBrightness");
                break; //only work on the first object
            }

            moc.Dispose();
            mos.Dispose();

            return curBrightness;
        }

        /// <summary>
        /// Returns the first object's Level array, an empty array when there are no objects, or
        /// null after a message if the query throws.
        /// </summary>
        static byte[] GetBrightnessLevels()
        {
            ManagementScope s = new ManagementScope("root\\WMI");
            SelectQuery q = new SelectQuery("WmiMonitorBrightness");

            ManagementObjectSearcher mos = new ManagementObjectSearcher(s, q);
            byte[] bLevels = new byte[0];
            try
            {
                ManagementObjectCollection moc = mos.Get();

                foreach (ManagementObject o in moc)
                {
                    bLevels = (byte[])o.GetPropertyValue("Level");
                    break; //only work on the first object
                }             

                moc.Dispose();
                mos.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Sorry, Your System does not support this brightness control...");
                return null;
            }
            return bLevels;
        }

        /// <param name="targetBrightness">The target brightness</param>
        static void SetBrightness(byte targetBrightness)
        {
            try
            {


                ManagementScope s = new ManagementScope("root\\WMI");
                SelectQuery q = new SelectQuery("WmiMonitorBrightnessMethods");

                ManagementObjectSearcher mos = new ManagementObjectSearcher(s, q);
                ManagementObjectCollection moc = mos.Get();

                foreach (ManagementObject o in moc)
                {
                    // The arguments follow the method's parameter order, timeout then brightness,
                    // and only the first object receives the call.
                    o.InvokeMethod("WmiSetBrightness", new Object[] { UInt32.MaxValue, targetBrightness }); //note ManagementObject requires an array as a parameter 	
                    break; //only work on the first object
                }

                moc.Dispose();
                mos.Dispose();
            }
            catch(Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString() , "Error b63");
            }
            
        }

    }
}
