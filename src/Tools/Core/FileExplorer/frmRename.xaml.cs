using System.Windows;

namespace Tools.Core.FileExplorer
{
    /// <summary>Asks for a new file or folder name; isSave tells whether the user pressed OK.</summary>
    public partial class frmRename : Window
    {
        public bool isSave;

        public frmRename()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            isSave = true;
            Close();
        }
    }
}
