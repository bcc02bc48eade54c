/*
 * Plays one media file in a window that can be dragged anywhere, showing its controls on mouse
 * movement and hiding them after two idle seconds. The constructor or the open dialog sets the
 * source and calls btnPlay_Click. On its first run that call waits for the media to load, sizes
 * the window from the video's natural dimensions and starts a one-second timer that drives the
 * timeline slider. The isMediaSeek flag is shared by that timer and the slider's mouse and value
 * handlers, so the user's drag is not overwritten and seeks on release. A quick second click
 * toggles maximize, and Delete removes the file after confirmation and raises the static
 * processCompleted event.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using Tools.Core;
using imageViewer = Tools.Media.imageViewer;

namespace WpfTray.Media
{
    /// <summary>
    /// Interaction logic for video.xaml
    /// </summary>
    public partial class video : Window
    {
        /// <summary>
        /// One-second timer started by InitializePropertyValues; each tick copies the playback
        /// position into timelineSlider.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// Vertical pixels reserved around the video for title and controls; it is raised to 170
        /// for videos under 200 pixels high and is never lowered again.
        /// </summary>
        private int heightCompensation = 120;
        /// <summary>
        /// Two-second idle timer started by mouse movement; its tick hides the controls if the
        /// cursor has not moved since.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private string videoName = "Video Player";
        string fullPath;
        /// <summary>
        /// Screen coordinates recorded at the last move and at the idle tick; equal pairs mean the
        /// cursor stayed still.
        /// </summary>
        int mouseX, mouseY, mouseXafter, mouseYafter;
        /// <summary>
        /// Natural width divided by natural height, e.g. 1920 / 1080 gives about 1.78.
        /// </summary>
        double mediaProportion;
        /// <summary>
        /// isResized blocks btnSetSize_Click from changing the height again until
        /// StackPanel_SizeChanged clears it; isRunBefore limits InitializePropertyValues to the
        /// first btnPlay_Click.
        /// </summary>
        bool isResized = false, isRunBefore = false;

        /// <summary>
        /// False while the user holds the timeline slider, which stops timer updates and seeking.
        /// </summary>
        bool isMediaSeek = true;
        /// <summary>
        /// Counts clicks toward a double click and is reset to 0 on every second click.
        /// </summary>
        int mouseClick = 0;

        /// <summary>
        /// Measures the time from the first click of a pair to the moment RenderingDone runs.
        /// </summary>
        Stopwatch stopWatch = new Stopwatch();

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Lets the user drag the window by pressing the left button on any area that does not
            // handle the click itself.
            DragMove();
        }

        public video(string fullNameWithSpaces)
        {
            InitializeComponent();

            videoName = System.IO.Path.GetFileName(fullNameWithSpaces);

            fullPath = fullNameWithSpaces;

            try
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += new EventHandler(timer_Tick);

                if (!string.IsNullOrWhiteSpace(fullNameWithSpaces))
                {
                    mePlayer.Source = new Uri(fullNameWithSpaces);
                    // Acts like a click on the play button, and because it is the first call it
                    // also runs InitializePropertyValues.
                    btnPlay_Click(null, null);
                }

                // Each move records the cursor; only when the idle timer is stopped does it show
                // the controls and start a new two-second check, so later moves just update the
                // recorded point that the tick compares against.
                MouseMove += (sender, args) =>
                {
                    mouseX = Convert.ToInt16(GetMousePositionWindowsForms().X);
                    mouseY = Convert.ToInt16(GetMousePositionWindowsForms().Y);

                    if (dispatcherTimer.IsEnabled == false)
                    {
                        dispatcherTimer.Tick += dispatcherTimer_Tick;
                        dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
                        dispatcherTimer.Start();

                        wrapMovieTools.Visibility = textBlockMovieTitle.Visibility = btnClose.Visibility = btnMaximize.Visibility = Visibility.Visible;
                    }
                };
                MouseEnter += (sender, args) =>
                {
                    wrapMovieTools.Visibility = textBlockMovieTitle.Visibility = btnClose.Visibility = btnMaximize.Visibility = Visibility.Visible;
                    // Long names go through checkTextLength so they can wrap when the window is
                    // narrow.
                    if (!string.IsNullOrWhiteSpace(videoName) && videoName.Length > 40)
                    {
                        checkTextLength();
                    }
                };
                MouseLeave += (sender, args) =>
                {
                    wrapMovieTools.Visibility = textBlockMovieTitle.Visibility = btnClose.Visibility = btnMaximize.Visibility = Visibility.Collapsed;
                };
            }
            catch (Exception err)
            {
                WpfWindow.ShowCrashReport(err.ToString(), "Errorr kc7");
            }
        }

        /// <summary>
        /// Stops itself so it fires once per start; the controls stay visible if the cursor moved,
        /// until the next MouseMove restarts the check.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();
            mouseXafter = Convert.ToInt16(GetMousePositionWindowsForms().X);
            mouseYafter = Convert.ToInt16(GetMousePositionWindowsForms().Y);

            if (mouseXafter == mouseX && mouseYafter == mouseY)
            {
                wrapMovieTools.Visibility = textBlockMovieTitle.Visibility = btnClose.Visibility = btnMaximize.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Control.MousePosition gives screen coordinates, not coordinates relative to this window.
        /// </summary>
        public static Point GetMousePositionWindowsForms()
        {
            var point = System.Windows.Forms.Control.MousePosition;
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// Wraps or unwraps the title for the current width, then, once the video has a natural
        /// width, stores the aspect ratio, shows the title and adjusts the height. Example: a
        /// 55-character name in a 350-wide window becomes the first 40 characters, a line break and
        /// the remaining 15.
        /// </summary>
        private async void checkTextLength()
        {
            try
            {
                for (int i = 0; i < 5; i++)
                {
                    if (this == null)
                    {
                        await Task.Delay(1000);
                    }
                }

                // The Contains check keeps repeated calls from adding a second break; at 400 or
                // wider the break is removed again.
                if (Width < 400)
                {
                    if (videoName.Length > 40 && !videoName.Contains(Environment.NewLine))
                    {
                        videoName = videoName.Substring(0, 40) + Environment.NewLine + videoName.Substring(40);
                    }
                }
                else
                {
                    if (videoName == null)
                    {
                        return;
                    }

                    if (videoName.Contains(Environment.NewLine))
                    {
                        videoName = videoName.Replace(Environment.NewLine, "");
                    }
                }

                // NaturalVideoWidth stays 0 until the video has opened, so the title and size are
                // left unchanged until then.
                if (mePlayer.NaturalVideoWidth == 0)
                {
                    return;
                }

                mediaProportion = (double) decimal.Divide(mePlayer.NaturalVideoWidth, mePlayer.NaturalVideoHeight);

                this.Title = this.textBlockMovieTitle.Text = videoName;
                btnSetSize_Click(null, null);
            }
            catch (Exception err)
            {
                WpfWindow.ShowCrashReport(err + "\ns= " + videoName, "Error kv7");
            }
        }

        /// <summary>
        /// Computes how much the video must scale to fill the width and the height, less 20 pixels
        /// and heightCompensation. Example: window 820 by 520, video 1280 by 720, compensation 120
        /// gives propW 800 / 1280 = 0.625 and propH 400 / 720 ≈ 0.556.
        /// </summary>
        private void btnSetSize_Click(object sender, RoutedEventArgs e)
        {
            var propW = (double)decimal.Divide((decimal)(this.Width - 20), mePlayer.NaturalVideoWidth);
            var propH = (double)decimal.Divide((decimal)(this.Height - heightCompensation), mePlayer.NaturalVideoHeight);
            if (mePlayer.NaturalVideoHeight < 200)
            {
                heightCompensation = 170;
            }

            // Height is the tighter fit, so the height is set to match the width-based scale; in
            // the example 720 × 0.625 + 120 = 570.
            if (propH < propW)
            {
                if (!isResized)
                {
                    this.Height = mePlayer.NaturalVideoHeight * propW + heightCompensation;
                }
                isResized = true;
            }
            else
            {
                // Otherwise the height shrinks to the rendered player height plus compensation
                // when there is spare vertical space.
                if (this.Height - heightCompensation > mePlayer.ActualHeight)
                {
                    if (!isResized)
                    {
                        this.Height = mePlayer.ActualHeight + heightCompensation;
                    }
                    isResized = true;
                }
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After a file is chosen, the source, path and name are replaced and playback
                // toggled; the window is not resized again because isRunBefore is already true.
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Media files (*.mp4;*.mpg;*.mpeg;*.avi;*.asf)|*.mp4;*.mpg;*.mpeg;*.avi;*.asf|All files (*.*)|*.*";
                if (openFileDialog.ShowDialog() == true)
                {
                    mePlayer.Source = new Uri(openFileDialog.FileName);
                    fullPath = openFileDialog.FileName;
                    videoName = System.IO.Path.GetFileName(openFileDialog.FileName);
                    btnPlay_Click(null, null);
                }
            }
            catch (Exception err)
            {
                WpfWindow.ShowCrashReport(err.ToString(), "Errorr k87");
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button text doubles as the state: "Play" means playback is not running, so
                // it starts and the label changes to "Pause".
                if (btnPlay.Content.ToString() == "Play")
                {
                    btnPlay.Content = "Pause";
                    mePlayer.Play();
                }
                else
                {
                    btnPlay.Content = "Play";
                    mePlayer.Pause();
                }

                if (isRunBefore == false)
                {
                    InitializePropertyValues();
                }

                isRunBefore = true;
            }
            catch (Exception err)
            {
                WpfWindow.ShowCrashReport(err.ToString(), "Errorr ku7");
            }
        }

        /// <summary>
        /// Copies the slider values into the player and subscribes MediaEnded once, then after the
        /// delay sizes the window to the natural video size plus margins and starts the position
        /// timer.
        /// </summary>
        private async void InitializePropertyValues()
        {
            mePlayer.Volume = volumeSlider.Value;
            mePlayer.SpeedRatio = speedRatioSlider.Value;
            mePlayer.MediaEnded += mePlayer_MediaEnded;
            // Waits four seconds, without blocking the UI thread, so the media opens and
            // NaturalVideoWidth and NaturalVideoHeight are known before the window is sized.
            await Task.Delay(4000);
            if (mePlayer != null)
            {
                checkTextLength();
            }

            if (mePlayer.NaturalVideoHeight < 200)
            {
                heightCompensation = 170;
            }

            // Example: a 1280 by 720 video with compensation 120 gives a window of 1300 by 840.
            this.Width = mePlayer.NaturalVideoWidth + 20;
            this.Height = mePlayer.NaturalVideoHeight + heightCompensation;

            timer.Start();
            timelineSlider.Minimum = 0;
        }

        /// <summary>
        /// Ending goes through btnStop_Click, so the slider returns to 0 and the next toggle plays
        /// again.
        /// </summary>
        private void mePlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            btnStop_Click(null, null);
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            mePlayer.Stop();
            timelineSlider.Value = 0;
            btnPlay.Content = "Play";
        }

        private void Element_MediaOpened(object sender, EventArgs e)
        {
            // Media with no known duration (HasTimeSpan false) keeps the slider as it is.
            if (!mePlayer.NaturalDuration.HasTimeSpan)
                return;
            // Convert.ToInt32 rounds to the nearest whole second, e.g. 95.6 seconds gives a
            // maximum of 96.
            int SliderValue = System.Convert.ToInt32(mePlayer.NaturalDuration.TimeSpan.TotalSeconds);
            timelineSlider.Maximum = SliderValue;
        }

        private void Element_MediaEnded(object sender, EventArgs e)
        {
            mePlayer.Stop();
        }

        private void ChangeMediaSpeedRatio(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            mePlayer.SpeedRatio = speedRatioSlider.Value;
            // Shows the speed as a label, e.g. "Speed 1.5".
            textBoxSpeed.Text = "Speed " + speedRatioSlider.Value.ToString();
        }

        private void ChangeMediaVolume(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            mePlayer.Volume = volumeSlider.Value;
        }

        /// <summary>
        /// Stops the timer and releases the media source, then hides the window instead of closing
        /// it.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                timer.Stop();
                mePlayer.Stop();
                mePlayer.Source = null;

                GC.Collect();

                this.Hide();
            }
            catch (Exception err)
            {
                WpfWindow.ShowCrashReport(err.ToString(), "Error hf6");
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (mePlayer.Source != null)
                {
                    // Skipped while the user drags, so the thumb is not pulled back under the
                    // mouse.
                    if (mePlayer.NaturalDuration.HasTimeSpan && isMediaSeek)
                    {
                        timelineSlider.Maximum = mePlayer.NaturalDuration.TimeSpan.TotalSeconds;
                        timelineSlider.Value = mePlayer.Position.TotalSeconds;
                    }
                }
            }
            catch (Exception err)
            {
                WpfWindow.ShowCrashReport(err.ToString(), "Error hb6");
            }
        }

        /// <summary>
        /// Shows elapsed and total time as "hh:mm:ss\hh:mm:ss", e.g. 75 and 3725 seconds give
        /// "00:01:15\01:02:05", then moves playback to the slider value.
        /// </summary>
        private void seekPlaceImmediatelly()
        {
            lblStatus.Content = TimeSpan.FromSeconds(timelineSlider.Value).ToString(@"hh\:mm\:ss") + "\\" + TimeSpan.FromSeconds(timelineSlider.Maximum).ToString(@"hh\:mm\:ss");
            mePlayer.Position = TimeSpan.FromSeconds(timelineSlider.Value);
        }

        /// <summary>
        /// This also fires when timer_Tick sets the slider value, which writes that value back into
        /// Position.
        /// </summary>
        private void SeekToMediaPosition(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            if (isMediaSeek)
            {
                seekPlaceImmediatelly();
            }
        }

        /// <summary>
        /// Pressing the slider pauses syncing so its value follows only the user until release.
        /// </summary>
        private void timelineSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isMediaSeek = false;
        }

        /// <summary>
        /// Release re-enables syncing and seeks once to the chosen point.
        /// </summary>
        private void timelineSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isMediaSeek = true;
            seekPlaceImmediatelly();
        }

        /// <summary>
        /// Any layout size change re-checks title wrapping and lets the next btnSetSize_Click
        /// change the height again.
        /// </summary>
        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (mePlayer != null)
            {
                checkTextLength();
            }

            isResized = false;
        }

        /// <summary>
        /// Delete opens the delete prompt; Right jumps 5 seconds ahead; Left jumps 5 seconds back
        /// only when more than 3 seconds have played.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                btnDelete_Click(null, null);
            }

            if (e.Key == Key.Right)
            {
                if (mePlayer.Position.Seconds < mePlayer.Position.TotalSeconds)
                {
                    var add5sec = TimeSpan.FromSeconds(5);
                    mePlayer.Position = mePlayer.Position.Add(add5sec);
                }
            }

            if (e.Key == Key.Left)
            {
                if (mePlayer.Position.TotalSeconds > 3)
                {
                    var remove5sec = TimeSpan.FromSeconds(-5);
                    mePlayer.Position = mePlayer.Position.Add(remove5sec);
                }
            }
        }

        /// <summary>
        /// Runs at ContextIdle after the second click, so the elapsed time includes the wait for
        /// the dispatcher to go idle; under 600 ms counts as a double click.
        /// </summary>
        void RenderingDone()
        {
            Trace.WriteLine("After rendering is done: " + stopWatch.ElapsedMilliseconds);
            if (stopWatch.ElapsedMilliseconds < 600)
            {
                btnMaximize_Click(null, null);
            }
        }

        #region Init

        /// <summary>
        /// Static, so handlers receive deletions from every video window; it carries the deleted
        /// path and time.
        /// </summary>
        public static event EventHandler<imageViewer.ProcessEventArgs> processCompleted;

        /// <summary>
        /// Clicks are paired regardless of the gap: the first restarts the stopwatch, the second
        /// queues RenderingDone, which decides from the elapsed time.
        /// </summary>
        private void StackPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseClick++;
            if (mouseClick == 1)
            {
                stopWatch.Reset();
                stopWatch.Start();
            }

            if (mouseClick == 2)
            {
                this.Dispatcher.BeginInvoke(new Action(this.RenderingDone), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
                mouseClick = 0;
            }
        }

        protected virtual void OnProcessCompleted(imageViewer.ProcessEventArgs e)
        {
            processCompleted?.Invoke(this, e);
        }

        #endregion

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The answer is read from WpfMessage.isOkClicked after this call.
            WpfMessage.TopMostMessageBox("Delete this video ?\n" + fullPath, true, false);
            // The file is deleted only when the user confirmed the prompt.
            if (WpfMessage.isOkClicked)
            {
                System.IO.File.Delete(fullPath);
                // Subscribers learn the deleted path before this window closes.
                var processEventArgs = new imageViewer.ProcessEventArgs();
                processEventArgs.fileName = fullPath;
                processEventArgs.CompletionTime = DateTime.Now;
                OnProcessCompleted(processEventArgs);
                this.Close();
            }
        }

        /// <summary>
        /// The label names the action the next click performs.
        /// </summary>
        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                WindowState = System.Windows.WindowState.Maximized;
                btnMaximize.Content = "Min";
            }
            else
            {
                WindowState = WindowState.Normal;
                btnMaximize.Content = "Max";
            }
        }
    }
}
