/*
 * Shows error text in a read-only, wrapping, top-most window. When called from a non-UI thread, it
 * first moves the call onto the application's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Tools.Core
{
    /// <summary>
    /// Shows error reports and notices in a top-most window; safe to call from any thread.
    /// </summary>
    public static class WpfWindow
    {
        public static void ShowCrashReport(string text, string title)
        {
            Application app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                // Invoke blocks the caller until the re-entered call, now on the UI thread, has
                // shown the window.
                app.Dispatcher.Invoke(new Action(() => ShowCrashReport(text, title)));
                return;
            }

            var box = new TextBox
            {
                Text = text,
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            var window = new Window
            {
                Title = title,
                Content = box,
                Topmost = true,
                Width = 600,
                Height = 300,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // Show returns at once, unlike ShowDialog, so the caller continues and several reports
            // can be open together.
            window.Show();
        }
    }
}
