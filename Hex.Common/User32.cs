/*
 * Declares P/Invoke entry points into user32.dll, together with the constants these calls take.
 * They cover enabling, focusing, showing, moving and locking windows, and sending or posting
 * messages. They also get and release window device contexts and replace a window class's icon.
 */
using System;
using System.Runtime.InteropServices;

namespace Hex.Common
{
    internal class User32
    {
        /// <summary>
        /// Index passed to SetClassLong to replace the class's large icon handle.
        /// </summary>
        public const int GCL_HICON = -14;
        /// <summary>
        /// Values for the cmdShow argument of ShowWindow.
        /// </summary>
        public const short SW_HIDE = 0;
        public const short SW_SHOW = 5;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int EnableWindow(IntPtr hwnd, bool bEnable);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetFocus();

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool ReleaseCapture();

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool WaitMessage();

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, uint wParam, uint lParam);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern UInt32 SendMessage(IntPtr hWnd, Int32 Msg, UInt32 wParam, UInt32 lParam);

        /// <summary>
        /// Overload for messages whose wParam or lParam carry handles or pointers, which need
        /// pointer width rather than 32 bits.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern UInt32 SendMessage(IntPtr hWnd, Int32 Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The DC covers the whole window, non-client area included, and must be handed back
        /// through ReleaseDC with the same window handle.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        /// <summary>
        /// Passing IntPtr.Zero unlocks the locked window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool LockWindowUpdate(IntPtr hWnd);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 ShowWindow(IntPtr hWnd, Int16 cmdShow);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        // 调用API 改变类样式 修改窗体任务栏图标
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint SetClassLong(IntPtr hwnd, int nIndex, IntPtr dwNewLong);
    }
}
