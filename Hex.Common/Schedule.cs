/*
 * Holds one named timer entry: its type, next fire time, repeat interval and end time.
 * TriggerEvents raises Elapsed and then, for Interval schedules, moves the next fire time forward
 * through CalculateNextInvokeTime so that missed times are skipped. Once schedules keep their
 * NextTime after firing. EndTime is stored and exposed but not read by any method here.
 */
using System;

namespace Hex.Common
{
    /// <summary>
    /// 调度信息
    /// </summary>
    public class Schedule
    {
        private string m_Name;
        private ScheduleType m_ScheduleType;
        private DateTime m_NextTime;
        private TimeSpan m_Interval;
        private DateTime m_EndTime;

        /// <summary>
        /// 调度触发事件
        /// </summary>
        public event EventHandler<ScheduleEventArgs> Elapsed;

        /// <summary>
        /// 构造调度信息
        /// </summary>
        /// <param name="name">调度名称</param>
        /// <param name="scheduleType">调度类型</param>
        /// <param name="startTime">第一次触发时间</param>
        /// <param name="interval">重复间隔，只执行一次时不使用</param>
        /// <param name="endTime">结束时间，下次触发时间大于它时移除</param>
        public Schedule(string name, ScheduleType scheduleType, DateTime startTime, TimeSpan interval, DateTime endTime)
        {
            m_Name = name;
            m_ScheduleType = scheduleType;
            m_NextTime = startTime;
            m_Interval = interval;
            m_EndTime = endTime;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public ScheduleType ScheduleType
        {
            get { return m_ScheduleType; }
        }

        /// <summary>
        /// 下次触发时间
        /// </summary>
        public DateTime NextTime
        {
            get { return m_NextTime; }
        }

        public DateTime EndTime
        {
            get { return m_EndTime; }
        }

        /// <summary>
        /// 触发调度事件，并计算下次触发时间
        /// </summary>
        public void TriggerEvents()
        {
            if (null != Elapsed)
            {
                // Handlers run synchronously and still see the NextTime that has just fired.
                Elapsed(this, new ScheduleEventArgs(m_Name));
            }
            if (m_ScheduleType != ScheduleType.Once)
            {
                // Steps by one interval first; CalculateNextInvokeTime then skips any further
                // times that have already passed.
                m_NextTime = m_NextTime.Add(m_Interval);
                CalculateNextInvokeTime();
            }
        }

        /// <summary>
        /// 下次触发时间已过时，移到之后第一个未过的触发时间；只执行一次的调度没有之后的触发时间
        /// </summary>
        public void CalculateNextInvokeTime()
        {
            DateTime now = DateTime.Now;
            // Once schedules keep their time, and a time not yet reached is left as it is.
            if (m_ScheduleType == ScheduleType.Once || m_NextTime >= now) return;

            // With next 10:00, an interval of 15 minutes and now 10:40, count is 40/15 + 1 = 3,
            // giving 10:45, the first time strictly after now; Interval schedules need a non-zero
            // interval, as zero ticks here throw DivideByZeroException.
            long count = (now - m_NextTime).Ticks / m_Interval.Ticks + 1;
            m_NextTime = m_NextTime.AddTicks(count * m_Interval.Ticks);
        }
    }
}
