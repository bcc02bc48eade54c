/*
 * Static shared state: a string list and a scanner window, each null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using Tools.Network.ipScanner;

namespace MinimalisticTelnet
{
     public static class errors
    {
        public static List<String> errorIPs;
        public static frmIPscanner ipScanner;
    }
}
