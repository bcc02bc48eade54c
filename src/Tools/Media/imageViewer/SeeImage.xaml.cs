/*
 * Shows one image file in a WPF window and lets the user zoom, drag, rotate, step through the
 * other images in the same folder, or delete the current one. `initializeDirectory` fills
 * `picFilesList` with the image file names from the folder of the given path and sets `count` to
 * the shown file's index. The arrow buttons and keys then rebuild `fullpath` from `localPath` and
 * the list entry, and pass it to `openPic`. Delete removes whatever `fullpath` names. It then
 * reports the deleted path through the static `processCompleted` event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tools.Core;

namespace Tools.Media.imageViewer
{
    /// <summary>
    /// Payload for `processCompleted`: the full path of the deleted file and the local time at
    /// which the deletion finished.
    /// </summary>
    public class ProcessEventArgs : EventArgs
    {
        public string fileName { get; set; }
        public DateTime CompletionTime { get; set; }
    }

    public partial class SeeImage
    {
        /// <summary>
        /// Single scale transform attached to `ImgContentCtrl` in the constructor; the mouse-wheel
        /// handler changes it in place instead of replacing it.
        /// </summary>
        ScaleTransform myScale = new ScaleTransform();
        /// <summary>
        /// Index into `picFilesList` of the image now shown; left and right navigation wrap it
        /// around both ends of the list.
        /// </summary>
        private int count = 0;
        private string localPath;
        string fullpath;
        /// <summary>
        /// Holds bare file names without the folder, so every navigation step joins them back onto
        /// `localPath`.
        /// </summary>
        List<string> picFilesList = new List<string>();
        string pathPublic;
        /// <summary>
        /// Rotation in degrees; it grows by 90 on each click and is never reset, and multiples of
        /// 360 look the same as 0.
        /// </summary>
        int angle;
        public SeeImage(string path)
        {
            InitializeComponent();
            // Errors while listing the folder are shown, but the finally block still attaches the
            // zoom transform and opens the image, so a single picture can display even when
            // navigation is unavailable.
            try
            {
                pathPublic = path;
                initializeDirectory(path);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Error t64");
            }
            finally
            {
                this.ImgContentCtrl.RenderTransform = myScale;
                if (!string.IsNullOrEmpty(path))
                {
                    openPic(path);
                }
            }
        }

        /// <summary>
        /// Rebuilds the folder listing for `path` and records it as `fullpath`; callers run it
        /// before `openPic` so the arrows browse the new file's folder.
        /// </summary>
        void initializeDirectory(string path)
        {
            fullpath = path;
            picFilesList.Clear();
            localPath = System.IO.Path.GetDirectoryName(path);
            // A blank path leaves the list empty and returns before any directory is scanned.
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }
            DirectoryInfo dirInfo = new DirectoryInfo(localPath);
            foreach (var item in dirInfo.GetFiles())
            {
                string ext = item.Extension.ToLower();
                // The extension is lowercased first, so ".JPG" and ".jpg" both match; any other
                // type is skipped.
                if (ext == ".jpg" || ext == ".png" || ext == ".jpeg" || ext == ".tiff" || ext == ".bmp" || ext == ".gif")
                {
                    picFilesList.Add(item.Name);
                }

            }
            // `IndexOf` gives -1 when the file is not in the list, for example a file with an
            // unlisted extension, and `Math.Max` turns that into 0. With a.jpg, b.png and the path
            // ending in b.png, `count` becomes 1.
            count = Math.Max(0, picFilesList.IndexOf(System.IO.Path.GetFileName(path)));
        }

        public static event EventHandler closeButtonClicked;
        protected virtual void OnCloseButtonClicked(EventArgs e)
        {
            closeButtonClicked(this, e); // raise the event
        }

        /// <summary>
        /// The event is static, so subscribers hear deletions from every `SeeImage` window. The
        /// null-conditional raise does nothing when no one has subscribed.
        /// </summary>
        public static event EventHandler<ProcessEventArgs> processCompleted;
        protected virtual void OnProcessCompleted(ProcessEventArgs e)
        {
            processCompleted?.Invoke(this, e); // raise the event
        }

        // Browse from collection
        public void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "Image files (*.png)|*.png|Image files (*.jpg)|*.jpg|" + "All Files (*.*)|*.*";
                dialog.RestoreDirectory = true;

                // Only a confirmed choice rescans the folder and replaces the picture; cancelling
                // leaves the current state untouched.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    initializeDirectory(dialog.FileName);
                    openPic(dialog.FileName);
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error t44");
            }
        }

        // Open Image from Local PC save directory
        public void openPic(string path)
        {
            try
            {
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(path);
                // `OnLoad` makes the bitmap decode the whole image during `EndInit` rather than
                // reading the file on demand later.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();
                // The title and source change only after loading succeeds; if loading fails, the
                // previous image and title stay in place.
                this.Title = System.IO.Path.GetFileName(path);
                ImgObject.Source = bmp;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error ty4");
            }
        }

        //ZOOM
        private void ImgThumb_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int MouseDelta;
            MouseDelta = e.Delta;

            // Centering the scale on the pointer keeps the spot under the cursor fixed while
            // zooming.
            myScale.CenterX = e.GetPosition(ImgContentCtrl).X;
            myScale.CenterY = e.GetPosition(ImgContentCtrl).Y;

            // Each wheel event moves the scale by 0.1 whatever the size of the delta. Growing
            // stops once `ScaleX` reaches 5, and shrinking stops once it is at or below 0.8.
            if (MouseDelta > 0 & myScale.ScaleX < 5)
            {
                myScale.ScaleX = myScale.ScaleX + 0.1;
                myScale.ScaleY = myScale.ScaleY + 0.1;
            }

            if (MouseDelta <= 0 & myScale.ScaleX > 0.8)
            {
                myScale.ScaleX = myScale.ScaleX - 0.1;
                myScale.ScaleY = myScale.ScaleY - 0.1;
            }
        }

        //DRAG
        private void ImgThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double left = Canvas.GetLeft(ImgContentCtrl);
            double top = Canvas.GetTop(ImgContentCtrl);

            // Drag offsets are added to the current Canvas position, so successive `DragDelta`
            // events accumulate into the total move.
            Canvas.SetLeft(ImgContentCtrl, left + e.HorizontalChange);
            Canvas.SetTop(ImgContentCtrl, top + e.VerticalChange);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Drops the bitmap reference when the window closes.
            this.ImgObject.Source = null;
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Wraps to the first image after the last: with 3 files and `count` 2, the next
                // index is 0.
                if ((count + 1) < picFilesList.Count)
                {
                    count += 1;
                }
                else
                {
                    count = 0;
                }

                // The path is rebuilt with a backslash separator and stored in `fullpath`, so a
                // later delete targets this image.
                fullpath = localPath + "\\" + picFilesList[count].ToString();
                openPic(fullpath);
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error tc4");
            }
        }

        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Wraps from the first image back to the last one.
                if (count == 0)
                {
                    count = picFilesList.Count - 1;
                }
                else
                {
                    count -= 1;
                }
                fullpath = localPath + "\\" + picFilesList[count].ToString();
                openPic(fullpath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error ta4");
            }

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys reuse the button handlers, passing null sender and args, which those handlers
            // never read.
            if (e.Key == Key.Right) btnRight_Click(null, null);
            if (e.Key == Key.Left) btnLeft_Click(null, null);
            if (e.Key == Key.Delete) btnDel_Click(null, null);
        }

        private void btnRotate_Click(object sender, RoutedEventArgs e)
        {
            angle += 90;
            RotateTransform received = new RotateTransform(angle);
            // A `LayoutTransform` is re-measured in layout, so the rotated image takes up its
            // turned size instead of overlapping its old bounds.
            ImgObject.LayoutTransform = received;
        }

        private void ImgThumb_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Asks for confirmation; unless the shared `isOkClicked` flag is set afterwards,
                // nothing is deleted.
                WpfMessage.TopMostMessageBox("Delete this picture?", true, false);
                if (!(WpfMessage.isOkClicked))
                {
                    return;
                }
                File.Delete(fullpath);
                // The window closes before the event is raised; listeners receive the deleted path
                // in `args`.
                this.Close();
                ProcessEventArgs args = new ProcessEventArgs();
                args.fileName = fullpath;
                args.CompletionTime = DateTime.Now;
                OnProcessCompleted(args);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error tz4");
            }

        }
    }
}
