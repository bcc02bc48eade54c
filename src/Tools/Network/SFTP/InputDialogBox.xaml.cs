using System;
using System.Windows;

namespace Tools.Network.SFTP
{
    /// <summary>Asks for one line of text; closing it any way but OK leaves txtResponse empty.</summary>
    public partial class InputDialogBox : Window
    {
        bool isOk;

        public InputDialogBox()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            isOk = true;
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            if (!isOk)
                txtResponse.Text = "";
            base.OnClosed(e);
        }
    }
}
