/*
 * Passes a batch of received LogEventItem entries to event handlers; the array is handed over as
 * given, not copied.
 */
using System;

namespace Hex.Common
{
    /// <summary>
    /// 收到日志事件参数
    /// </summary>
    public class LogItemsEventArgs : EventArgs
    {
        private LogEventItem[] m_Items;

        public LogItemsEventArgs(LogEventItem[] items)
        {
            m_Items = items;
        }

        /// <summary>
        /// 收到的日志
        /// </summary>
        public LogEventItem[] Items
        {
            get { return m_Items; }
        }
    }
}
