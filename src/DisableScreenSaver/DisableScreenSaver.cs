/*
 * Makes Windows register user input by sending a synthetic Scroll Lock key press and release
 * through the user32 keybd_event call.
 */
using System;
using System.Runtime.InteropServices;

namespace DisableScreenSaver
{
    /// <summary>Wakes the screen by pressing and releasing Scroll Lock.</summary>
    public static class DisableScreenSaver
    {
        const byte VK_SCROLL = 0x91;
        const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        public static void PressScrollLock()
        {
            keybd_event(VK_SCROLL, 0, 0, UIntPtr.Zero);
            // The key-up flag releases the key, so it is not left held down.
            keybd_event(VK_SCROLL, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}
