/*
 * Declares P/Invoke entry points into kernel32.dll for creating, freeing and finding the process
 * console and for handling console control events such as Ctrl+C.
 */
using System;
using System.Runtime.InteropServices;

namespace Hex.Common
{
    internal class Kernel32
    {
        /// <summary>
        /// 控制台控制事件处理程序
        /// </summary>
        public delegate bool HandlerRoutine(int dwCtrlType);

        [DllImport("kernel32.dll")]
        public static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetConsoleWindow();

        /// <summary>
        /// The runtime does not keep a delegate passed here alive, so the caller must hold a
        /// reference to the HandlerRoutine for as long as it stays registered.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool SetConsoleCtrlHandler(HandlerRoutine handler, bool add);
    }
}
