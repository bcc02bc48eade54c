/*
 * Lets the user mix an RGB color with three sliders, previewing it as the window background with
 * hex labels per channel, and saves it as the task bar back color in FileSearcher.UserConfig. The
 * save button's background shows the color stored in that config, reloaded after each save.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Tools.Core;

namespace WpfTray.Misc._controls
{
    /// <summary>
    /// Interaction logic for sliderSnapToTick.xaml
    /// </summary>
    public partial class sliderSnapToTick : Window
    {
        /// <summary>
        /// Last mixed color; it is what btnSaveToTaskBar_Click stores.
        /// </summary>
        private Color color;

        public sliderSnapToTick()
        {
            InitializeComponent();

            FileSearcher.UserConfig.Load();
            var taskBarBackColor = (Color)ColorConverter.ConvertFromString(FileSearcher.UserConfig.Data.loadTaskBarBackColor);
            btnSaveToTaskBar.Background = new SolidColorBrush(taskBarBackColor);
        }

        void ColorSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider values are cast to byte, dropping any fraction; hex labels are unpadded, e.g.
            // 10 shows "a".
            color = Color.FromRgb((byte)slColorR.Value, (byte)slColorG.Value, (byte)slColorB.Value);

            this.Background = new SolidColorBrush(color);
            this.lblRHex.Content = Convert.ToString((int)slColorR.Value, 16);
            this.lblGHex.Content = Convert.ToString((int)slColorG.Value, 16);
            this.lblBHex.Content = Convert.ToString((int)slColorB.Value, 16);
        }

        private void btnSaveToTaskBar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FileSearcher.UserConfig.Data.loadTaskBarBackColor = color.ToString();
                FileSearcher.UserConfig.Save();
                this.Title = "RGB color picker - color saved: " + color.ToString();

                // Reloading and parsing the stored string makes the button show what was actually
                // saved.
                FileSearcher.UserConfig.Load();
                var taskBarBackColor = (Color)ColorConverter.ConvertFromString(FileSearcher.UserConfig.Data.loadTaskBarBackColor);
                btnSaveToTaskBar.Background = new SolidColorBrush(taskBarBackColor);
            }
            catch (Exception err)
            {
                WpfWindow.ShowCrashReport(err.ToString(), "Error ka7");
            }
        }
    }
}
