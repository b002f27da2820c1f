// Stand-in for the Xilium.CefGlue.WPF browser control: a plain control that renders nothing.
// It loads StartUrl once it is loaded; the frame reports page loads through LoadStart and LoadEnd.
using System;
using System.Windows;
using System.Windows.Controls;
using Xilium.CefGlue;

namespace Xilium.CefGlue.WPF
{
    public class WpfCefBrowser : Control, IDisposable
    {
        private readonly CefBrowser m_Browser;

        public WpfCefBrowser()
        {
            m_Browser = new CefBrowser(this);
            Loaded += OnLoaded;
        }

        public string StartUrl { get; set; }

        public CefBrowser Browser
        {
            get { return m_Browser; }
        }

        public event LoadStartEventHandler LoadStart;
        public event LoadEndEventHandler LoadEnd;

#pragma warning disable 67 // raised only by a real renderer
        public event LoadErrorEventHandler LoadError;
        public event DownloadUpdatedEventHandler DownloadUpdated;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event CefProcessMessageEventHandler CefProcessMessage;
#pragma warning restore 67

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            if (!string.IsNullOrEmpty(StartUrl))
                m_Browser.GetMainFrame().LoadUrl(StartUrl);
        }

        internal void OnLoadStart(LoadStartEventArgs e)
        {
            var handler = LoadStart;
            if (handler != null)
                handler(this, e);
        }

        internal void OnLoadEnd(LoadEndEventArgs e)
        {
            var handler = LoadEnd;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// No native browser is held; a disposed control no longer loads StartUrl.
        /// </summary>
        public void Dispose()
        {
            Loaded -= OnLoaded;
        }
    }
}
