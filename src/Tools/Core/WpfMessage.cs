using System.Windows;

namespace Tools.Core
{
    /// <summary>
    /// A modal, top-most question. isOkClicked tells whether the user confirmed,
    /// isCancelClicked whether the optional Cancel button was pressed.
    /// </summary>
    public static class WpfMessage
    {
        public static bool isOkClicked;
        public static bool isCancelClicked;

        public static void TopMostMessageBox(string text)
        {
            TopMostMessageBox(text, true, false);
        }

        public static void TopMostMessageBox(string text, bool isQuestion)
        {
            TopMostMessageBox(text, isQuestion, false);
        }

        public static void TopMostMessageBox(string text, bool isQuestion, bool withCancel)
        {
            MessageBoxButton buttons = withCancel ? MessageBoxButton.YesNoCancel
                : isQuestion ? MessageBoxButton.YesNo : MessageBoxButton.OK;

            // An invisible top-most owner keeps the message box above every other window.
            var owner = new Window
            {
                Topmost = true,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.None,
                Width = 0,
                Height = 0,
                Left = -100,
                Top = -100
            };
            owner.Show();
            MessageBoxResult result = MessageBox.Show(owner, text, "", buttons, MessageBoxImage.Question);
            owner.Close();

            isOkClicked = result == MessageBoxResult.Yes || result == MessageBoxResult.OK;
            isCancelClicked = result == MessageBoxResult.Cancel;
        }
    }
}
