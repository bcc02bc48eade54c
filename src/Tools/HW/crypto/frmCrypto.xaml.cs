/*
 * Edits a text file's contents in a user control and writes them back as UTF-8. An edit event from
 * the control shows the changed marker. A successful save clears the control's IsChanged flag and
 * hides the marker, while a failed write leaves both as they were and reports the error.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using Tools.Core;

namespace Tools.HW.crypto
{
    /// <summary>A small text pad: shows a file's text, marks edits and saves them back to fullPath.</summary>
    public partial class frmCrypto : Window
    {
        public string fullPath;

        public string inputTxt
        {
            get { return txtBoxDetails.myText; }
            set { txtBoxDetails.myText = value; }
        }

        public frmCrypto()
        {
            InitializeComponent();
            txtBoxDetails.textChangedUCEvent += () => lblIsChanged.Visibility = Visibility.Visible;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // fullPath must be set by the caller beforehand. WriteAllText replaces the file's
                // whole contents.
                File.WriteAllText(fullPath, txtBoxDetails.myText, Encoding.UTF8);
                txtBoxDetails.IsChanged = false;
                lblIsChanged.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error cp1");
            }
        }
    }
}
