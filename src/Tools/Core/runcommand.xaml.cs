/*
 * A small launcher window where text typed into the box is started as a program, file or command
 * through Process.Start, or fixed buttons open Paint or Calculator; a successful launch closes the
 * window, and Escape closes it without running anything.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Tools.Core
{
    public partial class runCommand : Window
    {
        public runCommand()
        {
            InitializeComponent();
        }

        private void btnGoCMD_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the text is empty or names nothing that can be started, Process.Start throws,
                // so the window stays open and a crash report appears.
                Process.Start(txtCMD.Text);
                this.Close();
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error tu9");
            }

        }

        private void txtCMD_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Passing nulls works because the click handler reads neither argument.
                btnGoCMD_Click(null, null);
            }

            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void btnRunMSPaint_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("MSPaint.exe");
            this.Close();
        }

        private void btnRuCalc_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("calc.exe");
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus moves to the text box on load so the user can type and press Enter at once.
            txtCMD.Focus();
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            WpfWindow.ShowCrashReport("cha cha cha (rhythem)", "Error test");
        }
    }
}
