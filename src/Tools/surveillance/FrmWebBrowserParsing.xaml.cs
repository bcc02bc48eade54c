/*
 * Watches one pixel of a page shown in wbSample and raises an alarm when its colour changes.
 * Screen captures of the browser are saved as PNG files in the current directory and reloaded
 * through BitmapFromUri: a full copy for imgCloneWeb, a 70x30 sample crop and a 70x30 crop at a
 * second point. Clicking the full copy places the crops, and clicking the sample picks the
 * reference pixel, which is kept in the static r, g, b fields. After Run, dt recaptures and
 * compares every 'seconds' ticks; a mismatch maximises the master volume, repeats a beep and shows
 * a message box.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Windows.Shapes;
using VistaVolumeControl;
using Brushes = System.Windows.Media.Brushes;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Media.Media3D;
using Color = System.Windows.Media.Color;
using Font = System.Drawing.Font;
using Graphics = System.Drawing.Graphics;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using MessageBox = System.Windows.MessageBox;
using Pen = System.Drawing.Pen;
using Rectangle = System.Windows.Shapes.Rectangle;
using Tools.Properties;

namespace Tools.surveillance
{
    /// <summary>
    /// Interaction logic for FrmWebBrowserParsing.xaml
    /// </summary>
    public partial class FrmWebBrowserParsing
    {
        //------------------------------------------------------------------------------

        string filePathSample = "FrmWebBrowserParsingSample.png";
        /// <summary>
        /// These are relative names, so every capture is written to and read from the process's
        /// current directory and is overwritten on each refresh.
        /// </summary>
        string filePathCropped = "FrmWebBrowserParsingCropped.png";
        string filePathFullWeb = "FrmWebBrowserFullWeb.png";
        /// <summary>
        /// MasterVolume is read once into oldVolume in the constructor, set to 1 on an alarm and
        /// restored by btnOK_Click.
        /// </summary>
        private EndpointVolume ClassEndpoint = new EndpointVolume();

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(
            IntPtr hWnd,
            IntPtr hWndInsertAfter,
            int X,
            int Y,
            int cx,
            int cy,
            uint uFlags);

        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(1);

        public float oldVolume;
        private string address;
        /// <summary>
        /// The check period counted in dt ticks of one second; it is set from txtCheckEvery in the
        /// constructor, on key up and on Run.
        /// </summary>
        private int seconds;
        /// <summary>
        /// dt drives the checks while monitoring, updateCloneWeb refreshes the full capture every 4
        /// s while not monitoring, and blinkBorders flashes the border of the image to click next.
        /// </summary>
        private readonly DispatcherTimer dt = new DispatcherTimer();
        private readonly DispatcherTimer updateCloneWeb = new DispatcherTimer();
        private readonly DispatcherTimer blinkBorders = new DispatcherTimer();
        private MediaPlayer Sound1;
        public enum ChooseBlinkBorder
        {
            CloneWeb, Sample
        }
        private readonly DispatcherTimer tmrRepeatPlay = new DispatcherTimer();
        /// <summary>
        /// Selects which border blinkBordersTicker flashes; its default, CloneWeb, makes the full
        /// capture blink first.
        /// </summary>
        private ChooseBlinkBorder status_;
        //------------------------------------------------------------------------------
        private int countLeft;
        /// <summary>
        /// Extra horizontal offset for the second crop; BrowseBack_Executed flips it between 0 and
        /// -10 after each crop, so successive checks crop 10 pixels apart.
        /// </summary>
        private int x;
        /// <summary>
        /// The reference colour picked by the user. It is static, so every instance of this window
        /// shares it, and only GetPixelColor with withSaving true writes it.
        /// </summary>
        static int r; //chosen color
        static int g; //chosen color
        static int b; //chosen color
        string chosenColors;
        /// <summary>
        /// Number of beeps played by tmrRepeatPlay; nothing in this class resets it.
        /// </summary>
        private int count;

        public FrmWebBrowserParsing()
        {
            // InitializeComponent must run first, because the controls' initial text supplies the
            // start URL and the check period; the current master volume is saved for btnOK_Click
            // to restore.
            InitializeComponent();

            //------------------------------------------------------------------------------
            oldVolume = ClassEndpoint.MasterVolume;
            address = txtUrl.Text;
            wbSample.Navigate(address);
            tmrRepeatPlay.Tick += (tmrRepeatPlay_Tick);
            tmrRepeatPlay.Interval = new TimeSpan(0, 0, 6); //Control um bocado por defeito no código
            // The initial txtCheckEvery text must parse as a short, or construction throws.
            seconds = Convert.ToInt16(txtCheckEvery.Text);
            dt.Interval = TimeSpan.FromSeconds(1);
            dt.Tick += (dtTicker);
            Sound1 = new MediaPlayer();

            // The full-capture refresh and the border blinking start at once; dt, the monitoring
            // timer, is started only by btnRun_Click.
            updateCloneWeb.Interval = TimeSpan.FromSeconds(4);
            updateCloneWeb.Tick += (updateCloneWebTicker);
            updateCloneWeb.Start();

            blinkBorders.Interval = TimeSpan.FromMilliseconds(400);
            blinkBorders.Tick += (blinkBordersTicker);
            blinkBorders.Start();
        }

        void updateCloneWebTicker(object sender, EventArgs e)
        {
            getFullImage();
        }

        void blinkBordersTicker(object sender, EventArgs e)
        {
            // Toggles only the border chosen by status_ between red and white; any non-red brush,
            // such as the initial one, turns red on the next tick.
            if (status_ == ChooseBlinkBorder.CloneWeb)
            {
                //change back to the original color 
                if (borderCloneWeb.BorderBrush == System.Windows.Media.Brushes.Red)
                {
                    borderCloneWeb.BorderBrush = System.Windows.Media.Brushes.White;
                }
                else
                {
                    borderCloneWeb.BorderBrush = System.Windows.Media.Brushes.Red;
                }
            }

            if (status_ == ChooseBlinkBorder.Sample)
            {
                //change back to the original color 
                if (BorderSample.BorderBrush == System.Windows.Media.Brushes.Red)
                {
                    BorderSample.BorderBrush = System.Windows.Media.Brushes.White;
                }
                else
                {
                    BorderSample.BorderBrush = System.Windows.Media.Brushes.Red;
                }
            }
        }

        private void txtCheckEvery_KeyUp(object sender, KeyEventArgs e)
        {
            short typed;
            // Only text that parses as a short is applied; otherwise the previous period stays.
            // Zero or a negative value makes dtTicker check on every tick.
            if (short.TryParse(txtCheckEvery.Text, out typed))
                seconds = typed;
        }

        void dtTicker(object sender, EventArgs e)
        {
            // Example with seconds = 5: ticks 1 to 4 show 4 to 1 seconds left; tick 5 runs the
            // check, resets countLeft, and the label shows 5 again.
            countLeft++;

            if (countLeft >= seconds)
            {
                // The order matters: refresh the full capture, retake both crops, then compare the
                // pixel in the freshly saved sample file against r, g, b.
                getFullImage();
                BrowseBack_Executed(null, null); //<-- **Core sample refresh**

                btnGet_Click(null, null);
                countLeft = 0;
            }

            lblSeconds.Content = (" seconds(" + (seconds - countLeft) + ")");

        }

        void GoToPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void GoToPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Unlike txtUrl_KeyUp, this also updates address.
            wbSample.Navigate(txtUrl.Text);
            address = txtUrl.Text;
        }

        private void wbSample_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        void BrowseBack_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void getFullImage()
        {
            try
            {
                // The bounds are the browser's own extent. PointToScreen turns their top-left into
                // screen coordinates, because CopyFromScreen copies whatever is drawn on screen
                // there, including any window covering it.
                Rect bounds = VisualTreeHelper.GetDescendantBounds(wbSample);
                var point = wbSample.PointToScreen(bounds.TopLeft);
                System.Drawing.Point copyTopLeft = new System.Drawing.Point((int)point.X, (int)point.Y);
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)bounds.Width, (int)bounds.Height);
                Graphics g = Graphics.FromImage(bmp);

                g.CopyFromScreen
                (
                    copyTopLeft.X,
                    copyTopLeft.Y,
                    0,
                    0,
                    new System.Drawing.Size((int)bounds.Width, (int)bounds.Height)
                );

                bmp.Save(filePathFullWeb, ImageFormat.Png);
                // Each capture releases its bitmap and drawing surface once saved.
                g.Dispose();
                bmp.Dispose();
                var uriSource = new Uri(filePathFullWeb, UriKind.Relative);
                imgCloneWeb.Source = BitmapFromUri(uriSource);
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error gh7");
            }
        }

        void BrowseBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            { //**Code to refresh cropped capture**, to compare colors
                // Setting Topmost and then clearing it raises the window above the others, so the
                // screen copies that follow see the browser and not a covering window.
                Topmost = true;
                Topmost = false;
                getCroppedWebImage();
               
                    // x alternates 0, -10, 0 and so on: from 0 it drops to -10, and from -10 it
                    // rises back to 0, which moves the next check's crop.
                    if (x >= 0)
                    {
                        x -= 10;
                    }
                    else
                        x += 10;
                getSampleImage();
                // Reapplies the window mode after the captures: unless checkBoxDontHide is ticked,
                // the window is sent back behind the others.
                checkBoxDontHide_Checked(null, null);
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error g5j");
            }
        }

        private void getCroppedWebImage()
        {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(wbSample);
            var point = wbSample.PointToScreen(bounds.TopLeft);
            System.Drawing.Point copyTopLeft = new System.Drawing.Point((int)point.X, (int)point.Y);
            // The copy is sized to the whole browser, but drawing onto a 70x30 bitmap keeps only
            // the 70x30 region that starts at the browser's top-left plus txtX/txtY plus x.
            // Non-numeric offsets throw to the caller, whose catch reports them.
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(70, 30);
            Graphics g = Graphics.FromImage(bmp);

            g.CopyFromScreen
                (
                    copyTopLeft.X + Convert.ToInt16(txtX.Text) + x,
                    copyTopLeft.Y + Convert.ToInt16(txtY.Text),
                    0,
                    0,
                    new System.Drawing.Size((int)bounds.Width, (int)bounds.Height)
                );

            bmp.Save(filePathCropped, ImageFormat.Png);
            g.Dispose();
            bmp.Dispose();
            var uriSource = new Uri(filePathCropped, UriKind.Relative);
            imgMainCropped.Source = BitmapFromUri(uriSource);
        }

        private void getSampleImage()
        {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(wbSample);
            var point = wbSample.PointToScreen(bounds.TopLeft);
            System.Drawing.Point copyTopLeft = new System.Drawing.Point((int)point.X, (int)point.Y);
            // Clipped the same way as in getCroppedWebImage, but at txtSamplePointX/Y and without
            // the x offset; samplePic reads the compared pixel from this file.
            System.Drawing.Bitmap bmp = new Bitmap(70, 30);
            Graphics g = Graphics.FromImage(bmp);

            g.CopyFromScreen
            (
                copyTopLeft.X + Convert.ToInt16(txtSamplePointX.Text),
                copyTopLeft.Y + Convert.ToInt16(txtSamplePointY.Text),
                0,
                0,
                new System.Drawing.Size((int)bounds.Width, (int)bounds.Height)
            );

            bmp.Save(filePathSample, ImageFormat.Png);
            g.Dispose();
            bmp.Dispose();
            var uriSource = new Uri(filePathSample, UriKind.Relative);
            imgSampledSaved.Source = BitmapFromUri(uriSource);
        }

        private void txtUrl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter navigates but leaves address unchanged.
                wbSample.Navigate((txtUrl.Text));
            }
        }

        /// <summary>
        /// Crops a single pixel and copies its 4 bytes with a stride of 4, reading them as blue,
        /// green, red: stored bytes 10, 20, 30 give RGB 30, 20, 10. For an out-of-range point the
        /// error is reported, white is returned and r, g, b keep their values.
        /// </summary>
        public static Color GetPixelColor(BitmapSource source, int x, int y, bool withSaving)
        {
            Color colour = Colors.White;
            try
            {
                var crop = new CroppedBitmap(source, new Int32Rect(x, y, 1, 1));
                var pixels = new byte[4];
                crop.CopyPixels(pixels, 4, 0);
                colour = Color.FromRgb(pixels[2], pixels[1], pixels[0]);
                if (withSaving)
                {
                    r = pixels[2];
                    g = pixels[1];
                    b = pixels[0];
                }
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error gtj");
            }

            return colour;
        }

        /// <summary>
        /// Converts a GDI+ bitmap to a WPF BitmapSource through a GDI handle; null throws at once,
        /// and the handle is deleted even when the conversion throws.
        /// </summary>
        public static BitmapSource CreateBitmapSourceFromBitmap(Bitmap bitmap)
        {
            if (bitmap == null) throw new System.ArgumentNullException("bitmap");

            // The GDI bitmap is copied into the BitmapSource, then freed.
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// Reads the pixel at (x, y) of the sample file and shows it in lblColor. With withSaving
        /// true it becomes the reference r, g, b and is shown in the title; with false it is only
        /// returned for comparison. The file is opened fresh on each call, so it reflects the
        /// latest getSampleImage.
        /// </summary>
        private SolidColorBrush samplePic(int x, int y, bool withSaving)
        {
            var bmp = new Bitmap(filePathSample);
            var myColor = new SolidColorBrush(GetPixelColor(CreateBitmapSourceFromBitmap(bmp), x, y, withSaving));
            if (withSaving)
            {
                chosenColors = (r.ToString() + " " + g.ToString() + " " + b.ToString());
                Title = "Your Pick: " + chosenColors;
            }

            lblColor.Background = myColor;
            lblColor.Content = ("RGB= " + "\n" + myColor.Color.R.ToString() + " " + myColor.Color.G.ToString() + " " + myColor.Color.B.ToString());
            // Disposing the GDI+ bitmap releases its lock on the file, which getSampleImage
            // overwrites at the next check.
            bmp.Dispose();
            bmp = null;
            return myColor;
        }

        private void btnGet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var sampleColor = samplePic(Convert.ToInt16(txtPointX.Text), Convert.ToInt16(txtPointY.Text), false); //No save
                // An exact match on all three channels is required; a difference of one step in
                // any channel counts as a change.
                if (sampleColor.Color.R == r && sampleColor.Color.G == g && sampleColor.Color.B == b) //good
                {
                    Title = "Your pick: " + chosenColors + " Sample is OK at: " + DateTime.Now.ToShortTimeString() + " :RGB= " + sampleColor.Color.R.ToString() + " " + sampleColor.Color.G.ToString() + " " + sampleColor.Color.B.ToString() + " ";
                    var uriSource = new Uri(filePathSample, UriKind.Relative);
                    imgSampleCopy.Source = BitmapFromUri(uriSource);
                }
                else
                {
                    Title = "Sample is WRONG at: " + DateTime.Now.ToShortTimeString() + " Your pick: " + chosenColors + " You got: " + sampleColor.Color.R + " " + sampleColor.Color.G + " " + sampleColor.Color.B;
                    // On an alarm, stop the periodic check so only one alert is raised, set the
                    // volume to 1, start beeping and swap the control panel for the old-sample
                    // panel.
                    DisableScreenSaver.DisableScreenSaver.PressScrollLock();
                    ClassEndpoint.MasterVolume = 1; //Max volume
                    dt.Stop();
                    tmrRepeatPlay.Start();
                    wrapOldSample.Visibility = Visibility.Visible;
                    wrapControl.Visibility = Visibility.Collapsed;
                    // The box is modal but keeps the dispatcher running, so tmrRepeatPlay keeps
                    // beeping while it is open; once it is dismissed, btnOK_Click restores the
                    // volume and stops the beeps and timers.
                    MessageBox.Show("A new Alert - Change in pixel Color", "at: " + DateTime.Now.ToLongTimeString());
                    btnOK_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error 8tj");
            }
        }

        private void tmrRepeatPlay_Tick(object sender, EventArgs e)
        {
            try
            {
                Focus();
                count++;
                // count carries over between alarms; the tick that makes it 5 stops the timer but
                // still plays its beep, giving five beeps 6 s apart the first time.
                if (count == 5)
                {
                    tmrRepeatPlay.Stop();
                }
                System.Media.SoundPlayer sound = new System.Media.SoundPlayer(Resource2.beepWav);
                sound.Play();
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error cv7");
            }
        }

        /// <summary>
        /// source is a capture's file name, relative to the current directory where it was saved;
        /// it is loaded from its full path, as WPF would look for a relative URI among the
        /// application's resources. OnLoad reads the whole file and releases it, so the same path
        /// can be overwritten. IgnoreImageCache stops WPF reusing an earlier decode of the same URI.
        /// </summary>
        public static ImageSource BitmapFromUri(Uri source)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(System.IO.Path.GetFullPath(source.OriginalString));
            //*********************The line below forced the image update in visual interface******************************
            //**********Without these lines the images won't refresh in visual interface after assigning Source*********
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            //**************************************************************************************************************
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// HWND_BOTTOM with SWP_NOSIZE | SWP_NOMOVE moves the window to the bottom of the Z order
        /// and keeps its position and size, so the four zeros are not used.
        /// </summary>
        private static void SendWpfWindowBack(Window window)
        {
            SetWindowPos(
                new WindowInteropHelper(window).Handle,
                HWND_BOTTOM, 0, 0, 0, 0, // Ignored
                SWP_NOSIZE | SWP_NOMOVE);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Timers are stopped and the volume restored before the browser is disposed, so dt and
            // updateCloneWeb cannot capture a disposed control.
            btnOK_Click(null, null);
            wbSample.Dispose();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The timers are stopped here but not restarted; monitoring resumes only through
                // btnRun_Click.
                ClassEndpoint.MasterVolume = oldVolume;
                tmrRepeatPlay.Stop();
                if (dt.IsEnabled)
                {
                    dt.Stop();
                }
                if (updateCloneWeb.IsEnabled)
                {
                    updateCloneWeb.Stop();
                }
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error 87j");
            }
        }

        private void imgSampledSaved_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Localizing mouse position in image 
                System.Windows.Point mousePosition = e.GetPosition(imgSampledSaved);
                // Scales the click from the displayed size to the image size: a sample 70 wide
                // shown at 140 maps a click at X = 50 to 25. Convert.ToInt16 rounds to the nearest
                // integer, with halves going to even.
                double imageW = imgSampledSaved.Source.Width;
                double imageH = imgSampledSaved.Source.Height;
                double uiW = imgSampledSaved.ActualWidth;
                double uiH = imgSampledSaved.ActualHeight;
                double X = imageW * mousePosition.X / uiW;
                double Y = imageH * mousePosition.Y / uiH;
                txtPointX.Text = (Convert.ToInt16(X)).ToString();
                txtPointY.Text = (Convert.ToInt16(Y)).ToString();
                // Picks the reference colour, then checks radioCrop and makes the full capture
                // blink, so the next click there sets the second crop point.
                samplePic((Convert.ToInt16(X)), (Convert.ToInt16(Y)), true);
                radioCrop.IsEnabled = true;
                radioCrop.IsChecked = true;
                status_ = ChooseBlinkBorder.CloneWeb;
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error 8uj");
            }
        }

        private void imgCloneWeb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // radioSample decides what the click sets: the sample point, after which the
                // sample border blinks for the pixel pick, or the second crop point, which ends
                // setup by stopping the blinking and enabling Run.
                if (radioSample.IsChecked.Value)
                {   // Localizing mouse position in image 
                    System.Windows.Point mousePosition = e.GetPosition(imgCloneWeb);
                    double imageW = imgCloneWeb.Source.Width;
                    double imageH = imgCloneWeb.Source.Height;
                    double uiW = imgCloneWeb.ActualWidth;
                    double uiH = imgCloneWeb.ActualHeight;
                    double X = imageW * mousePosition.X / uiW;
                    double Y = imageH * mousePosition.Y / uiH;
                    txtSamplePointX.Text = (Convert.ToInt16(X)).ToString();
                    txtSamplePointY.Text = (Convert.ToInt16(Y)).ToString();
                    getSampleImage();
                    status_ = ChooseBlinkBorder.Sample;
                }
                else
                {   // Localizing mouse position in image 
                    System.Windows.Point mousePosition = e.GetPosition(imgCloneWeb);
                    double imageW = imgCloneWeb.Source.Width;
                    double imageH = imgCloneWeb.Source.Height;
                    double uiW = imgCloneWeb.ActualWidth;
                    double uiH = imgCloneWeb.ActualHeight;
                    double X = imageW * mousePosition.X / uiW;
                    double Y = imageH * mousePosition.Y / uiH;
                    txtX.Text = (Convert.ToInt16(X)).ToString();
                    txtY.Text = (Convert.ToInt16(Y)).ToString();
                    getCroppedWebImage();

                    //stop blink on border rect
                    blinkBorders.Stop();
                    txtCheckEvery.IsEnabled = btnRun.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error bbj");
            }
        }

        private void checkBoxDontHide_Checked(object sender, RoutedEventArgs e)
        {
            // Also wired as the checkbox handler; ResizeMode follows the box, and the window is
            // sent back only when it is unticked.
            if (checkBoxDontHide.IsChecked.Value)
            {
                ResizeMode = ResizeMode.CanResize;
            }
            else
            {
                SendWpfWindowBack(this);
                ResizeMode = ResizeMode.NoResize;
            }
        }

        private void btnRefreshWebClone_Click(object sender, RoutedEventArgs e)
        {
            getFullImage();
        }

        private void wbSample_Loaded(object sender, RoutedEventArgs e)
        {
            // A worker thread waits 2 s without blocking the UI thread, then runs the first full
            // capture on it through the Dispatcher; Invoke blocks the worker until the capture
            // ends.
            var tWorker = new Thread(CloneAfterDelay);
            tWorker.Start();
        }

        public void CloneAfterDelay()
        {
            Thread.Sleep(2000);
            this.Dispatcher.Invoke((Action)(() =>
            {
                getFullImage();
            })); //In background thread without waiting for UI thread, always uses the Dispatcher to interact with the UI: UI elements are Dispatcher objects
        }

        private void wbSample_Navigated(object sender, NavigationEventArgs e)
        {
            // Reaches the WebBrowser's private COM object by reflection and sets its Silent
            // property, which stops the page from opening script error dialogs; if the field or
            // the object is absent, nothing changes.
            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;

            object objComWebBrowser = fiComWebBrowser.GetValue(wbSample);
            if (objComWebBrowser == null)
                return;

            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { true });
        }

        private void lblInter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            txtUrl.Text = "http://10.20.15.254";
        }

        private void radioSample_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            seconds = Convert.ToInt16(txtCheckEvery.Text);

            // When running, stop the checks and resume the 4 s full-capture refresh. When stopped,
            // restart dt from a fresh interval and pause updateCloneWeb, since each check takes
            // its own full capture. countLeft keeps its value across the toggle.
            if (dt.IsEnabled)
            {
                dt.Stop();
                updateCloneWeb.Start();
                btnRun.Content = "Run";
                btnRun.Background = Brushes.Crimson;
            }
            else
            {
                dt.Stop();//Detener
                btnRun.Background = Brushes.LightGreen;
                dt.Start();
                updateCloneWeb.Stop(); //Salva recursos enquanto monitor
                btnRun.Content = "Stop";
            }
        }
    }
}
