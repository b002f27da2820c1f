// Stand-in for the Xilium.CefGlue.WPF event types of the browser control.
using System;
using Xilium.CefGlue;

namespace Xilium.CefGlue.WPF
{
    public delegate void LoadStartEventHandler(object sender, LoadStartEventArgs e);
    public delegate void LoadEndEventHandler(object sender, LoadEndEventArgs e);
    public delegate void LoadErrorEventHandler(object sender, LoadErrorEventArgs e);
    public delegate void DownloadUpdatedEventHandler(object sender, DownloadUpdatedEventArgs e);
    public delegate void CefProcessMessageEventHandler(object sender, CefProcessMessage e);

    public class LoadStartEventArgs : EventArgs
    {
    }

    public class LoadEndEventArgs : EventArgs
    {
    }

    public class LoadingStateChangeEventArgs : EventArgs
    {
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(CefErrorCode errorCode, string errorText, string failedUrl)
        {
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public CefErrorCode ErrorCode { get; private set; }
        public string ErrorText { get; private set; }
        public string FailedUrl { get; private set; }
    }

    public class DownloadUpdatedEventArgs : EventArgs
    {
        public DownloadUpdatedEventArgs(CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
            DownloadItem = downloadItem;
            Callback = callback;
        }

        public CefDownloadItem DownloadItem { get; private set; }
        public CefDownloadItemCallback Callback { get; private set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message, string source, int line)
        {
            Message = message;
            Source = source;
            Line = line;
        }

        public string Message { get; private set; }
        public string Source { get; private set; }
        public int Line { get; private set; }
    }
}
