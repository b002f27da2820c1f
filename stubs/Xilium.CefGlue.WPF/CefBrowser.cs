// Stand-in for the Xilium.CefGlue browser objects: a page load only records its address and
// reports start and end, and scripts go to the log instead of a page.
using System;
using Hex.Common;
using Xilium.CefGlue.WPF;

namespace Xilium.CefGlue
{
    public sealed class CefBrowser
    {
        private readonly CefFrame m_MainFrame;
        private readonly CefBrowserHost m_Host = new CefBrowserHost();

        internal CefBrowser(WpfCefBrowser owner)
        {
            m_MainFrame = new CefFrame(owner);
        }

        /// <summary>
        /// A load ends within LoadUrl, so the browser is never busy loading.
        /// </summary>
        public bool IsLoading
        {
            get { return false; }
        }

        public CefFrame GetMainFrame()
        {
            return m_MainFrame;
        }

        public CefBrowserHost GetHost()
        {
            return m_Host;
        }

        public void Reload()
        {
            if (!string.IsNullOrEmpty(m_MainFrame.Url))
                m_MainFrame.LoadUrl(m_MainFrame.Url);
        }

        /// <summary>
        /// Nothing is ever left loading, so there is nothing to stop.
        /// </summary>
        public void StopLoad()
        {
            LoggingService.Debug("StopLoad");
        }
    }

    public sealed class CefFrame
    {
        private readonly WpfCefBrowser m_Owner;

        internal CefFrame(WpfCefBrowser owner)
        {
            m_Owner = owner;
        }

        public string Url { get; private set; }

        /// <summary>
        /// The address is kept in the form the browser reports it, e.g. "http://127.0.0.1:8686"
        /// becomes "http://127.0.0.1:8686/". LoadStart and LoadEnd are raised on the calling thread.
        /// </summary>
        public void LoadUrl(string url)
        {
            Uri uri;
            Url = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsoluteUri : url;
            LoggingService.DebugFormatted("LoadUrl:{0}", Url);
            m_Owner.OnLoadStart(new LoadStartEventArgs());
            m_Owner.OnLoadEnd(new LoadEndEventArgs());
        }

        public void ExecuteJavaScript(string code, string url, int line)
        {
            LoggingService.DebugFormatted("ExecuteJavaScript:{0}", code);
        }
    }

    public sealed class CefBrowserHost
    {
        private double m_ZoomLevel;

        public double GetZoomLevel()
        {
            return m_ZoomLevel;
        }

        public void SetZoomLevel(double value)
        {
            m_ZoomLevel = value;
        }
    }

    /// <summary>
    /// A message from the page; Arguments[0] carries the XML event text.
    /// </summary>
    public sealed class CefProcessMessage
    {
        public CefProcessMessage(string name, CefListValue arguments)
        {
            Name = name;
            Arguments = arguments;
        }

        public string Name { get; private set; }

        public CefListValue Arguments { get; private set; }
    }

    public sealed class CefListValue
    {
        private readonly string[] m_Values;

        public CefListValue(params string[] values)
        {
            m_Values = values;
        }

        public string GetString(int index)
        {
            return m_Values[index];
        }
    }

    public sealed class CefDownloadItem
    {
        public uint Id { get; set; }
        public string Url { get; set; }
        public string OriginalUrl { get; set; }
        public string SuggestedFileName { get; set; }
        public string ContentDisposition { get; set; }
        public string FullPath { get; set; }
        public long ReceivedBytes { get; set; }
        public long TotalBytes { get; set; }
        public long CurrentSpeed { get; set; }
        public int PercentComplete { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCanceled { get; set; }
    }

    public sealed class CefDownloadItemCallback
    {
    }

    public enum CefErrorCode
    {
        None = 0,
        Aborted = -3,
    }
}
