// Stand-in for the Xilium.CefGlue runtime: no Chromium is loaded, started or stopped.
using System;

namespace Xilium.CefGlue
{
    public static class CefRuntime
    {
        public static void Load()
        {
        }

        /// <summary>
        /// -1 tells the caller it is the browser process and goes on starting.
        /// </summary>
        public static int ExecuteProcess(CefMainArgs args, CefApp application)
        {
            return -1;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application)
        {
        }

        public static void Shutdown()
        {
        }
    }

    public class CefRuntimeException : Exception
    {
        public CefRuntimeException(string message)
            : base(message)
        {
        }
    }

    public sealed class CefMainArgs
    {
        public CefMainArgs(string[] args)
        {
        }
    }

    /// <summary>
    /// Base of the application object handed to the runtime.
    /// </summary>
    public abstract class CefApp
    {
    }

    public sealed class CefSettings
    {
        public string Locale { get; set; }
        public bool SingleProcess { get; set; }
        public bool MultiThreadedMessageLoop { get; set; }
        public CefLogSeverity LogSeverity { get; set; }
        public bool WindowlessRenderingEnabled { get; set; }
        public string LogFile { get; set; }
        public string CachePath { get; set; }
        public int RemoteDebuggingPort { get; set; }
    }

    public enum CefLogSeverity
    {
        Default = 0,
        Disable = 99,
    }
}
