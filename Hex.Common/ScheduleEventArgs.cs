/*
 * Names the schedule that fired, so one handler subscribed to several schedules can tell which one
 * raised the event.
 */
using System;

namespace Hex.Common
{
    /// <summary>
    /// 调度器事件参数
    /// </summary>
    public class ScheduleEventArgs : EventArgs
    {
        private string m_ScheduleName;

        public ScheduleEventArgs(string scheduleName)
        {
            m_ScheduleName = scheduleName;
        }

        /// <summary>
        /// 触发的调度器名称
        /// </summary>
        public string ScheduleName
        {
            get { return m_ScheduleName; }
        }
    }
}
