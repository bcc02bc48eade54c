/*
 * Batch tool that watermarks and/or resizes every image with a chosen extension in a folder,
 * writing results into a new subfolder named by a file-time stamp. Browse sets the source folder,
 * the output subfolder and the extension. Run either starts a BackgroundWorker for watermarking,
 * whose completion starts the resize worker when resizing is checked, or starts the resize worker
 * directly. Watermarking writes "_wm" copies into the output folder. Resizing then reads those,
 * saves JPEG data under the name without "_wm", and the resize completion deletes the "_wm" files.
 * The workers share folder, suffix, watermark text and Percentage fields that are set on the UI
 * thread before they start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Tools.Core;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media;
using WpfTray.Misc._controls;

namespace WpfTray.Tools
{
    public partial class PhotoCoverter : Window
    {
        /// <summary>
        /// Output folder created by Browse inside the chosen folder. Every worker writes here, and
        /// CleanWaterMarkedImages deletes from it.
        /// </summary>
        string newDirPath;
        /// <summary>
        /// Folder picked in Browse. Watermarking always reads from it; resizing reads from it only
        /// when no watermark pass ran.
        /// </summary>
        string baseDirPath;
        string waterMarkString;
        string waterMarkSite;
        /// <summary>
        /// Last image loaded by a worker. It is shared between loop iterations and disposed after
        /// each file.
        /// </summary>
        System.Drawing.Image img;

        /// <summary>
        /// Tells the resize worker to read from newDirPath, where the watermark pass left its "_wm"
        /// files, instead of from baseDirPath.
        /// </summary>
        bool isWaterMarked = false;
        /// <summary>
        /// Resize scale in whole percent, applied to the MyWidth by MyHeight box.
        /// </summary>
        int Percentage;
        
       
        /// <summary>
        /// Target box in pixels at 100 percent. At 50 percent, images are fitted into 850 by 1169,
        /// keeping their aspect ratio.
        /// </summary>
        private int MyWidth = 1700;
        private int MyHeight = 2338;

        /// <summary>
        /// Extension used to select files and build names. It is replaced by the text box value
        /// each time Browse succeeds, so edits made after browsing are not picked up until the next
        /// Browse.
        /// </summary>
        private string suffix = ".png";


        public PhotoCoverter()
        {
            try
            {
                InitializeComponent();
                // Lists the static Colors properties, as PropertyInfo objects, as the combo items.
                this.cmbColors.ItemsSource = typeof(System.Windows.Media.Colors).GetProperties();
            }
            catch(Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error gdd");
            }
         
        }


        private void sbPercentage_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is treated as a fraction: 0.456 becomes 46 percent after rounding.
            Percentage = Convert.ToInt32(sbPercentage.Value * 100);
            lblShrinkPercentage.Content = "Shrink Percentage: " + string.Format("{0:0}", Percentage)+ "%";
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {

            // A watermark run needs at least one of title or site text; either one alone is
            // enough.
            if(cbAddWaterMark.IsChecked.Value && tbTitle.Text.Length==0 && tbSite.Text.Length ==0)
            {
                MessageBox.Show("Please write a watermark sentence");
                return;
            }

            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.RootFolder = System.Environment.SpecialFolder.MyComputer;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            tbDirPath.Text = baseDirPath = dialog.SelectedPath;
            // ToFileTime gives a tick count, so each Browse creates a fresh output folder beside
            // the images.
            string date = DateTime.Now.ToFileTime().ToString();
            newDirPath = dialog.SelectedPath + "\\" + date;
            Directory.CreateDirectory(newDirPath);

            suffix = tbFileExtention.Text.Trim();
        }

        private void cbResize_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns early while sbPercentage is still null, as when the handler runs during
                // InitializeComponent.
                if (sbPercentage == null) return;

                // The resize box toggles the slider and both watermark text boxes together.
                if (cbResize.IsChecked ?? false)
                {
                    sbPercentage.IsEnabled = tbTitle.IsEnabled = tbSite.IsEnabled= true;
                }
                else
                {
                   
                    sbPercentage.IsEnabled = tbTitle.IsEnabled = tbSite.IsEnabled =false;
                }
            }
            catch(Exception ex)
            {

            }
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            // An empty path, or one made only of dashes, counts as no folder chosen.
            if (tbDirPath.Text.Replace("-", "").Length == 0)
            {
                WpfWindow.ShowCrashReport("Please choose destination path" , "Error g4d");
                return;
            }

            progressBarWaterMark.Value = 0;
            progressBarResize.Value = 0;
            // Set again below for a watermarked run; a resize-only run reads the chosen folder.
            isWaterMarked = false;

            // With watermarking checked, Run ends here, and resizing, if checked, starts from the
            // watermark worker's completion handler. With neither box checked, nothing runs.
            if (cbAddWaterMark.IsChecked ?? false)
            {
                isWaterMarked = true;
                waterMarkString = tbTitle.Text;
                waterMarkSite = tbSite.Text;
                BackgroundWorker bgwWaterMark = new BackgroundWorker { WorkerReportsProgress = true };
                bgwWaterMark.DoWork += new DoWorkEventHandler(bgwWaterMark_DoWork);
                bgwWaterMark.ProgressChanged += new ProgressChangedEventHandler(bgwWaterMark_ProgressChanged);
                bgwWaterMark.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwWaterMark_RunWorkerCompleted);
                bgwWaterMark.RunWorkerAsync(10000);
                return;
               
            }else if(cbResize.IsChecked == false)
            {
                return;
            }

            WpfWindow.ShowCrashReport("will start soon" , "Error g9d");
            StartResizeBGW();
        }

        private void StartResizeBGW()
        {
           
            BackgroundWorker bgwResizeImage= new BackgroundWorker { WorkerReportsProgress = true };
            bgwResizeImage.DoWork += new DoWorkEventHandler(wResizeImage_DoWork);
            bgwResizeImage.ProgressChanged += new ProgressChangedEventHandler(wResizeImage_ProgressChanged);
            bgwResizeImage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wResizeImage_RunWorkerCompleted);
            bgwResizeImage.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread. Each matching file in baseDirPath is loaded, a watermarked copy
        /// is saved with "_wm" into newDirPath, and progress is reported. Title changes go through
        /// the dispatcher because the window belongs to the UI thread. Any exception ends the whole
        /// loop, so later files are not processed.
        /// </summary>
        void bgwWaterMark_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(baseDirPath);
                FileInfo[] files = dir.GetFiles("*"+ suffix);

                int total = files.Length;
                int count = 0;
                foreach (FileInfo fi in files)
                {
                    count++;
                    string pathToFile = baseDirPath + "\\" + fi.Name;
                    img = System.Drawing.Image.FromFile(pathToFile);
                    string path = newDirPath + "\\" + fi.Name;
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() => {
                        Title = path;
                    }));
                   
                    // Text is drawn on a copy, so the loaded image itself is not altered. Both are
                    // released, so the source file is not kept locked.
                    using (Bitmap copy = new Bitmap(img))
                        waterMarkImage(copy, waterMarkString, path);
                    img.Dispose();
                    GC.Collect();
                    // Percent of files done, rounded. For example, 3 of 8 gives 37.5, which
                    // Convert.ToInt32 rounds to 38.
                    int progress = Convert.ToInt32(((double)count / total) * 100);
                    (sender as BackgroundWorker).ReportProgress(progress);
                }
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() => {

                    Title = "finished watermarking";
                }));
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString() , "Error i87");
            }
        }

        void bgwWaterMark_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            progressBarWaterMark.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread after watermarking, so it can read cbResize directly. The resize
        /// worker then picks up the "_wm" files because isWaterMarked is set.
        /// </summary>
        void bgwWaterMark_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Title = "Photo Coverter - finished watermarking";
            if (cbResize.IsChecked == false)
            {
                return;
            }
            StartResizeBGW();
        }

        void wResizeImage_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() => {

                    progressBarResize.Value = e.ProgressPercentage;
                }));
            }
            catch (System.Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error 98u");
            }
        }

        void wResizeImage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CleanWaterMarkedImages();
        }
     
        /// <summary>
        /// Resizes each matching file over 1000 bytes, taken from the watermark output or from the
        /// chosen folder, and writes the result into newDirPath. Smaller files are skipped without
        /// being counted while total still includes them, so the bar can end below 100 percent.
        /// </summary>
        void wResizeImage_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string path;
                if (isWaterMarked)
                {
                    path = newDirPath;
                }
                else
                {
                    path = baseDirPath;
                }

                DirectoryInfo dir = new DirectoryInfo(path);
                FileInfo[] files = dir.GetFiles("*"+suffix);

                int total = files.Length;
                int count = 0;
                foreach (FileInfo fi in files)
                {
                    string pathToFile = path + "\\" + fi.Name;
                    string newFilePath = newDirPath + "\\" + fi.Name;
                  
                    if (fi.Length > 1000)
                    {
                        count++;
                        img = System.Drawing.Image.FromFile(pathToFile);
                        // The target box is scaled by Percentage in integer math, e.g. 1700 * 33 /
                        // 100 = 561.
                        System.Drawing.Image resized = resizeImage(img, newFilePath, new System.Drawing.Size(MyWidth * Percentage / 100, MyHeight * Percentage / 100));
                        // The loaded image and the resized copy are released, so no file stays locked.
                        img.Dispose();
                        resized?.Dispose();
                        GC.Collect();
                        int progress = Convert.ToInt32(((double)count / total) * 100);
                        (sender as BackgroundWorker).ReportProgress(progress);
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(() => {

                            Title = fi.Name + " was resized";
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error g89");
            }
        }

        /// <summary>
        /// Fits the image inside size while keeping its aspect ratio, by taking the smaller of the
        /// width and height ratios. For example, a 2000x1000 source fitted into 850x1169 gives
        /// ratios 0.425 and 1.169, so 0.425 is used and the result is 850x425. The bitmap is saved
        /// as JPEG data to path, with "_wm" plus suffix replaced by suffix, and then returned for
        /// the caller to dispose. On failure, null is returned.
        /// </summary>
        System.Drawing.Image resizeImage(System.Drawing.Image imgToResize, string path, System.Drawing.Size size)
        {

            try
            {
                //Get the image current width  
                int sourceWidth = imgToResize.Width;
                //Get the image current height  
                int sourceHeight = imgToResize.Height;
                float nPercent = 0;
                float nPercentW = 0;
                float nPercentH = 0;
                //Calulate  width with new desired size  
                nPercentW = ((float)size.Width / (float)sourceWidth);
                //Calculate height with new desired size  
                nPercentH = ((float)size.Height / (float)sourceHeight);
                if (nPercentH < nPercentW)
                    nPercent = nPercentH;
                else
                    nPercent = nPercentW;
                //New Width  
                int destWidth = (int)(sourceWidth * nPercent);
                //New Height  
                int destHeight = (int)(sourceHeight * nPercent);
                Bitmap b = new Bitmap(imgToResize, destWidth, destHeight);
                Graphics g = Graphics.FromImage((System.Drawing.Image)b);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                //Draw image with new width and height  
                g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
                string newPath = path.Replace("_wm" + suffix, suffix);
                b.Save(newPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                g.Dispose();
                GC.Collect();
                return (System.Drawing.Image)b;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString() , "Error p96");
                return null;
            }

        }
        /// <summary>
        /// Returns the first installed encoder whose MIME type matches exactly, or null when none
        /// does.
        /// </summary>
        System.Drawing.Imaging.ImageCodecInfo getEncoderInfo(String mimeType)
        {
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        private void cbAddWaterMark_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens a separate sliderSnapToTick window; nothing here reads a value back from it.
        /// </summary>
        private void btnRGB_color_Click(object sender, RoutedEventArgs e)
        {
            sliderSnapToTick ss = new sliderSnapToTick();
            ss.Show();
        }

        /// <summary>
        /// Draws the title and, when present, the site text onto imgBmp, then saves it beside
        /// fullPath with "_wm" before the suffix. Text starts one fifth of the way across. The
        /// title sits 18 percent down and the site 22.5 percent down, e.g. 360 and 450 on a
        /// 2000-pixel-high image.
        /// </summary>
        public void waterMarkImage(Bitmap imgBmp, string waterMark,string fullPath)
        {
            try
            {
                int HorizontalOriginPoint = imgBmp.Width / 5; ;
                int VerticalOriginPoint = imgBmp.Height * 9 / 50;
                int VerticalOriginPoint2 = imgBmp.Height * 9 / 40;

                Graphics imgGraphics = Graphics.FromImage(imgBmp);

                // Font size shrinks as the text grows, e.g. width 1400 with 10 characters gives
                // 2800 / 70 = 40. With an empty title the site text sets the size.
                int sizeFont = imgBmp.Width * 2 / ((waterMark.Length > 0 ? waterMark.Length : waterMarkSite.Length) * 7);

                System.Drawing.Font newFont = new System.Drawing.Font("Arial", sizeFont);

                SolidBrush newPen = new SolidBrush(System.Drawing.Color.CadetBlue);
                imgGraphics.DrawString(waterMark, newFont, newPen, HorizontalOriginPoint, VerticalOriginPoint);

                if (waterMarkSite.Length > 0)
                {
                    imgGraphics.DrawString(waterMarkSite, newFont, new SolidBrush(System.Drawing.Color.LightGray), HorizontalOriginPoint, VerticalOriginPoint2);
                }

                // Replace affects every occurrence of suffix in the path, e.g. "a.png" becomes
                // "a_wm.png".
                string watermarkedPath = fullPath.Replace(suffix, "_wm" + suffix);

                imgBmp.Save(watermarkedPath);
                imgGraphics.Dispose();

            }
            catch (Exception e)
            {
                WpfWindow.ShowCrashReport(e.ToString(), "Error va1:");
            }
        }

        void UpdateUI(string s)
        {
            Title = s;
        }

        /// <summary>
        /// Runs on the UI thread after resizing and deletes each file ending in "_wm" plus suffix
        /// from newDirPath. Errors are swallowed, in which case the finished title is not shown.
        /// </summary>
        void CleanWaterMarkedImages()
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(newDirPath);
                FileInfo[] files = dir.GetFiles("*" + suffix);

                foreach (FileInfo fi in files)
                {
                    if (fi.Name.EndsWith("_wm" + suffix))
                    {
                        GC.Collect();
                        System.IO.File.Delete(newDirPath + "\\" + fi.Name);
                    }
                }
                Title = "Photo Coverter - finished";
            }
            catch
            {

            }

        }

    }
}
