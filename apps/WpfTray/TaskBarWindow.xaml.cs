/*
 * Runs the task bar window. Each time the window is activated, it reloads the user settings and
 * repaints its background from the saved colour. A button click opens a new tool window chosen by
 * the string in that button's Tag. CreateTool builds a fresh instance on every call, so clicking
 * the same button twice opens two windows. Failures in either path go to WpfWindow's crash report
 * instead of escaping the event handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FileSearcher;
using Tools.Core;

namespace WpfTray
{
    /// <summary>
    /// The task bar: one button per tool window, on the background colour the user saved.
    /// </summary>
    public partial class TaskBarWindow : Window
    {
        public TaskBarWindow()
        {
            InitializeComponent();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Reloading on every activation picks up a colour saved from another window since
                // this one was last active. With no settings file, Load resets to defaults, which
                // gives #FFF0F0F0.
                UserConfig.Load();
                // ConvertFromString returns an object that must be cast to Color. A string it
                // cannot parse throws, and the catch below reports it.
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(UserConfig.Data.loadTaskBarBackColor));
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error tb1");
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender must be a Button whose Tag is a string. A name CreateTool does not
                // know throws ArgumentException, which the catch reports.
                CreateTool((string)((Button)sender).Tag).Show();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error tb2");
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "file_search" would fall to the default and
        /// throw.
        /// </summary>
        private static Window CreateTool(string name)
        {
            switch (name)
            {
                case "Window1": return new WPF_Explorer_Tree.Window1();
                case "File_Search": return new WpfTray.Tools.FileSearch.File_Search();
                case "CopyBackup": return new WpfTray.Tools.CopyBackup.CopyBackup();
                case "FTPclient": return new global::Tools.Network.SFTP.FTPclient();
                case "frmNetworkConfig": return new global::Tools.Network.network_config.frmNetworkConfig();
                case "TwilioSMS": return new global::Tools.Network.Twilio.TwilioSMS();
                case "FrmFileAssociations": return new global::Tools.Core.TaskBar.FrmFileAssociations();
                case "WebServer": return new global::Tools.Network.WebServer.WebServer();
                case "runCommand": return new global::Tools.Core.runCommand();
                case "FrmTranslator": return new global::Tools.Network.translator.FrmTranslator("");
                case "QueryMSSql": return new WpfTray.Tools.QueryMSSql.QueryMSSql();
                case "QueryMySQL": return new WpfTray.Tools.QueryMySQL.QueryMySQL();
                case "WifiScanner": return new WpfTray.Tools.HW.WifiScanner();
                case "PhotoCoverter": return new WpfTray.Tools.PhotoCoverter();
                case "screenBrightness": return new WpfTray.Tools.screenBrightness();
                case "MasterVolume": return new WpfTray.Tools.MasterVolume();
                case "FrmWebBrowserParsing": return new global::Tools.surveillance.FrmWebBrowserParsing();
                case "video": return new WpfTray.Media.video("");
                case "sliderSnapToTick": return new WpfTray.Misc._controls.sliderSnapToTick();
                default: throw new ArgumentException("Unknown tool: " + name);
            }
        }
    }
}
