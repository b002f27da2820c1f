/*
 * WPF window helpers plus native imports. RestoreWindow shows, activates and un-minimizes a window
 * through the Win32 ShowWindow call, and CloseWindow closes a window only while it is visible.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace RalroRa.Utils
{
    class Win32Utils
    {
        /// <summary>
        /// The ShowWindow command that restores a minimized window to its previous size and
        /// position.
        /// </summary>
        private const uint SW_RESTORE = 9;

        [DllImport("user32.dll")]
        static extern int ShowWindow(IntPtr hWnd, uint Msg);

        [DllImport("Transdat.dll")]
        public static extern int ConvertG729(string pdatfile1, string pdatfile2, string pwavfile, int nflag);

        [DllImport("rtpconv.dll")]
        public static extern int rtpconv(string infile1, string infile2);

        public static void RestoreWindow(Window window)
        {
            if (!window.IsVisible)
                window.Show();
            window.Activate();

            // Supplies the native window handle that ShowWindow needs.
            WindowInteropHelper helper = new WindowInteropHelper(window);
            if (window.WindowState == WindowState.Minimized)
            {
                ShowWindow(helper.Handle, SW_RESTORE);
            }
        }

        public static void CloseWindow(Window window)
        {
            if (window.IsVisible)
                window.Close();
        }
    }
}
