/*
 * A small volume popup that shows the master volume as a percentage and a bar, with buttons that
 * step it down or up through EndpointVolume. Each read or change passes through SetGUIValues,
 * which restarts a one-second DispatcherTimer. When the timer fires, the window hides itself, so
 * it disappears about a second after the last change.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Tools.Core;
using VistaVolumeControl;

namespace WpfTray.Tools
{
    public partial class MasterVolume : Window
    {

        /// <summary>
        /// Auto-hide timer shared by the constructor, SetGUIValues and the tick handler. It is
        /// started in the constructor, so the countdown runs even before the window loads.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public MasterVolume()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1); 
            dispatcherTimer.Start();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            EndpointVolume endpointVol = new EndpointVolume();
            SetGUIValues(endpointVol.MasterVolume);
        }

        /// <summary>
        /// Stopping and starting the timer restarts its one-second countdown, so each volume change
        /// keeps the window visible for a full second. For the bar, a volume of 0.366 is scaled and
        /// rounded to 37.
        /// </summary>
        private void SetGUIValues(double vol)
        {
            dispatcherTimer.Stop();
            progressVolume.Value = Convert.ToInt16(vol * 100);
            lblVolumePecentage.Content = progressVolume.Value.ToString() + " %";
            dispatcherTimer.Start();
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();
            this.Hide();
            dispatcherTimer.Start();
        }

        public void btnDown_Click(object sender, RoutedEventArgs e)
        {
            EndpointVolume endpointVol = new EndpointVolume();
            endpointVol.VolumeDown();
            SetGUIValues(endpointVol.MasterVolume);
        }

        public void btnUp_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                EndpointVolume endpointVol = new EndpointVolume();
                endpointVol.VolumeUp();
                SetGUIValues(endpointVol.MasterVolume);
            }
            catch (Exception ex)
            {
               // "element not found" (no playback device) gets its own message; any other error is
               // reported as it is.
               if(ex.ToString().ToLower().Contains("element not found"))
                {
                    global::Tools.Core.WpfWindow.ShowCrashReport("Please check you Sound card", "Error bb7");
                }
                else
                    global::Tools.Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error bb8");
              
            }
        }

    }
}
