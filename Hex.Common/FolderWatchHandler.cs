using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Hex.Common.Config;

namespace Hex.Common
{
    /// <summary>
    /// log dir change watch for auto reload config
    /// </summary>
    public sealed class FolderWatchHandler : IDisposable
    {
        /// <summary>
        /// begin reload time
        /// </summary>
        private const int TimeoutMillis = 500;

        #region Private members

        /// <summary>
        /// watch folder
        /// </summary>
        private string m_folder;
        /// <summary>
        /// handler
        /// </summary>
        private WaitCallback m_callbackHandler;
        /// <summary>
        /// time wait for reload
        /// </summary>
        private Timer m_timer;
        /// <summary>
        /// file system watcher
        /// </summary>
        private FileSystemWatcher m_watcher;
        /// <summary>
        /// regex filter
        /// </summary>
        private Regex m_RegexFilter;

        #endregion  Private members

        /// <summary>
        /// start watch
        /// </summary>
        /// <param name="folder">watch folder</param>
        /// <param name="filter">file filter string (*.log) or regex(it must start by '[' and end by ']'</param>
        /// <param name="watchTypes">watch change types</param>
        /// <param name="callbackHandler">handler</param>
        /// <returns></returns>
        public static FolderWatchHandler StartWatching(string folder, string filter, WatcherChangeTypes watchTypes, WaitCallback callbackHandler)
        {
            return new FolderWatchHandler(folder, filter, watchTypes, callbackHandler);
        }
        /// <summary>
        /// start watch
        /// </summary>
        /// <param name="folder">watch folder</param>
        /// <param name="filter">file filter string (*.log) or regex(it must start by '[' and end by ']'</param>
        /// <param name="callbackHandler"></param>
        /// <returns></returns>
        public static FolderWatchHandler StartWatching(string folder, string filter, WaitCallback callbackHandler)
        {
            return new FolderWatchHandler(folder, filter, WatcherChangeTypes.All, callbackHandler);
        }

        /// <summary>
        /// private constructor
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="filter"></param>
        /// <param name="watchTypes"></param>
        /// <param name="callbackHandler"></param>
        private FolderWatchHandler(string folder, string filter, WatcherChangeTypes watchTypes, WaitCallback callbackHandler)
        {
            m_callbackHandler = callbackHandler;
            m_folder = folder;
            m_watcher = new FileSystemWatcher();
            m_watcher.Path = folder;
            if (filter.StartsWith("[") && filter.EndsWith("]"))
            {
                m_RegexFilter = new Regex(filter.Substring(1, filter.Length - 2),RegexOptions.IgnoreCase | RegexOptions.Compiled);
                m_watcher.Filter = "*.*";
            }
            else
            {
                m_watcher.Filter = filter;
            }
            m_watcher.NotifyFilter = NotifyFilters.FileName
                                   | NotifyFilters.LastWrite
                                   | NotifyFilters.CreationTime;
           
            if ((watchTypes & WatcherChangeTypes.Changed) > 0)
            {
                m_watcher.Changed += FolderWatchHandler_OnChanged;
            }
            if ((watchTypes & WatcherChangeTypes.Created) > 0)
            {
                m_watcher.Created += FolderWatchHandler_OnChanged;
            }
            if ((watchTypes & WatcherChangeTypes.Deleted) > 0)
            {
                m_watcher.Deleted += FolderWatchHandler_OnChanged;
            }
            if ((watchTypes & WatcherChangeTypes.Renamed) > 0)
            {
                m_watcher.Renamed += FolderWatchHandler_OnRenamed;
            }
            m_watcher.EnableRaisingEvents = true;
            m_timer = new Timer(OnWatchedFileChange, null, Timeout.Infinite, Timeout.Infinite);
        }

        public bool Enabled
        {
            get { return m_watcher.EnableRaisingEvents; }
            set { m_watcher.EnableRaisingEvents = value; }
        }

        /// <summary>
        /// proc changed event
        /// </summary>
        /// <param name="source">event source</param>
        /// <param name="e">arg</param>
        private void FolderWatchHandler_OnChanged(object source, FileSystemEventArgs e)
        {
            if (m_RegexFilter == null
                || (m_RegexFilter != null && m_RegexFilter.IsMatch(e.Name)))
            {
                LoggingService.DebugFormatted("FolderWatchHandler_OnChanged: {0}, {1}, {2}", e.ChangeType, m_folder, e.Name);
                m_timer.Change(TimeoutMillis, Timeout.Infinite);
            }
        }
        /// <summary>
        /// proc renamed event
        /// </summary>
        /// <param name="source">event source</param>
        /// <param name="e">arg</param>
        private void FolderWatchHandler_OnRenamed(object source, RenamedEventArgs e)
        {
            if (m_RegexFilter == null
                || (m_RegexFilter != null && m_RegexFilter.IsMatch(e.Name)))
            {
                LoggingService.DebugFormatted("FolderWatchHandler_OnChanged: {0}, {1}, {2}", e.ChangeType, m_folder, e.Name);
                m_timer.Change(TimeoutMillis, Timeout.Infinite);
            }
        }
        /// <summary>
        /// threading proc 
        /// </summary>
        /// <param name="state"></param>
        private void OnWatchedFileChange(object state)
        {
            if (null != m_callbackHandler)
            {
                m_callbackHandler(m_folder);
            }
        }

        /// <summary>
        /// dispose, free memory and handle event
        /// </summary>
        public void Dispose()
        {
            m_watcher.Dispose();
            m_timer.Dispose();
        }
    }
}
