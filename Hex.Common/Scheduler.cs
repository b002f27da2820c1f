/*
 * Keeps a list of named schedules sorted by NextTime and drives one one-shot Timer armed for the
 * earliest entry. When the timer fires, DispatchEvents runs under the list lock and calls
 * TriggerEvents on the due schedule. It then raises ScheduleElapsed on a thread-pool thread with
 * the schedule's name, and either drops the schedule or re-sorts and re-arms. AddSchedule,
 * RemoveSchedule and Continue take the same lock and end by re-arming through SetNextEventTime,
 * while Break stops the timer until Continue is called.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Hex.Common
{
    /// <summary>
    /// 调度器
    /// </summary>
    public class Scheduler:IScheduler, IDisposable
    {
        /// <summary>
        /// 线程定时器
        /// </summary>
        private Timer _timer = null;

        /// <summary>
        /// 定时器最长的等待时间(毫秒)
        /// </summary>
        private const uint MaxDueTime = uint.MaxValue - 1;

        /// <summary>
        /// 调度器事件定义
        /// </summary>
        public event EventHandler<ScheduleEventArgs> ScheduleElapsed;
        /// <summary>
        /// 调度列表
        /// </summary>
        private List<Schedule> _scheduleList = new List<Schedule>();

        /// <summary>
        /// 现在触发的调度器
        /// </summary>
        private Schedule _nextSchedule = null;

        /// <summary>
        /// 构造调度器
        /// </summary>
        public Scheduler()
        {
            // Created disarmed; nothing fires until SetNextEventTime gives the timer a due time.
            _timer = new Timer(DispatchEvents, this, Timeout.Infinite, Timeout.Infinite);
        }

        public Schedule GetScheduleAt(int index)
        {
            // Out-of-range indexes yield null rather than throwing.
            if (index < 0 || index >= _scheduleList.Count) return null;
            return _scheduleList[index];
        }

        private void OnScheduleElapsed(object scheduleName)
        {
            if (null != ScheduleElapsed)
            {
                // Runs on a thread-pool thread queued by DispatchEvents, so handlers execute
                // outside the list lock rather than inside the dispatch.
                ScheduleElapsed(this, new ScheduleEventArgs(scheduleName.ToString()));
            }
        }

        public int Count()
        {
            return _scheduleList.Count;
        }

        /// <summary>
        /// 根据名称获取指定的调度器
        /// </summary>
        /// <param name="scheduleName">指定的调度器名称</param>
        /// <returns></returns>
        public Schedule GetSchedule(string scheduleName)
        {
            lock (_scheduleList)
            {
                foreach (Schedule s in _scheduleList)
                {
                    // Names match case-insensitively, so "Daily" and "daily" are the same
                    // schedule, which AddSchedule relies on to reject duplicates.
                    if (String.Compare(s.Name, scheduleName, true) == 0)
                    {
                        return s;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 时间计时器处理程序
        /// </summary>
        /// <param name="obj"></param>
        private void DispatchEvents(object obj)
        {
            lock (_scheduleList)
            {
                try
                {
                    // Null after Clear or Break, so a tick arriving then does nothing.
                    if (_nextSchedule == null) return;

                    //定时器最长只等约49天，离触发时间还有一毫秒以上时继续等待
                    if (_nextSchedule.NextTime.Subtract(DateTime.Now).TotalMilliseconds >= 1)
                    {
                        // The timer fired early because its due time was capped at MaxDueTime: for
                        // a schedule 60 days ahead the first wait is 4294967294 ms (about 49.7
                        // days), and this re-arms for the remaining 10.3 days or so.
                        SetNextEventTime();
                        return;
                    }

                    //处理只执行一次且结束时间小于下次触发时间的同名调度器
                    _nextSchedule.TriggerEvents();
                    
                    // Queued rather than invoked so slow handlers neither hold the list lock nor
                    // delay re-arming.
                    ThreadPool.QueueUserWorkItem(OnScheduleElapsed, _nextSchedule.Name);
                    // NextTime is read after TriggerEvents; a one-off schedule, or one whose next
                    // time is past EndTime, is removed, and RemoveSchedule re-arms for the new
                    // first entry.
                    if (_nextSchedule.ScheduleType == ScheduleType.Once
                        || _nextSchedule.NextTime > _nextSchedule.EndTime)
                    {
                        RemoveSchedule(_nextSchedule);
                    }
                    else
                    {
                        // This schedule's NextTime may have moved, which can change which entry
                        // sorts first.
                        SortScheduleList();
                        SetNextEventTime();//设置下一个触发时间
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed so they never leave the timer callback;
                    // the timer is then not re-armed by this tick.
                    LoggingService.Error(ex);
                }
            }
        }

        /// <summary>
        /// 设置调度器下一个触发的时间
        /// </summary>
        private void SetNextEventTime()
        {
            if (_scheduleList.Count == 0)
            {
                // With no schedules left the timer is stopped instead of pointing at a removed
                // entry.
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                return;
            }

            _nextSchedule = _scheduleList[0];
            // A NextTime of DateTime.MaxValue or MinValue leaves the timer as it was.
            if(_nextSchedule.NextTime == DateTime.MaxValue || _nextSchedule.NextTime == DateTime.MinValue) return;
            
            TimeSpan ts = _nextSchedule.NextTime.Subtract(DateTime.Now);
            // Overdue times are clamped to zero so the timer fires at once, since Change rejects
            // negative due times other than -1.
            if (ts < TimeSpan.Zero) ts = TimeSpan.Zero;
            // Timer.Change accepts at most 4294967294 ms; DispatchEvents keeps re-arming until the
            // real time arrives.
            _timer.Change((long)Math.Min(ts.TotalMilliseconds, MaxDueTime), Timeout.Infinite);
        }

        /// <summary>
        /// 增加调度器
        /// </summary>
        /// <param name="s">添加的调度器信息</param>
        public void AddSchedule(Schedule s)
        {
            lock (_scheduleList)
            {
                // GetSchedule re-enters the same lock, which Monitor allows on the owning thread.
                if (GetSchedule(s.Name) != null) throw new Exception("Schedule with the same name already exists");
                if (s.NextTime < DateTime.Now)
                {
                    s.CalculateNextInvokeTime();
                }
                _scheduleList.Add(s);
                SortScheduleList();
                // Re-arms only when the new schedule sorted first; otherwise the current due time
                // still targets the right entry.
                if (_scheduleList[0] == s) SetNextEventTime();
            }
        }

        private void SortScheduleList()
        {
            _scheduleList.Sort(delegate(Schedule x, Schedule y) { return
                DateTime.Compare(x.NextTime, y.NextTime);
            });
        }

        /// <summary>
        /// 移除指定的调度器
        /// </summary>
        /// <param name="s">移除的调度器</param>
        public void RemoveSchedule(Schedule s)
        {
            lock (_scheduleList)
            {
                _scheduleList.Remove(s);
                SetNextEventTime();
            }
        }

        /// <summary>
        /// 移除指定已加载的调度器
        /// </summary>
        /// <param name="name">指定已加载的调度器名称</param>
        public void RemoveSchedule(string name)
        {
            // An unknown name gives null; List.Remove then returns false and leaves the list
            // unchanged, but the timer is still re-armed.
            RemoveSchedule(GetSchedule(name));
        }

        public void Clear()
        {
            lock (_scheduleList)
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _scheduleList.Clear();
                _nextSchedule = null;
            }
        }
        /// <summary>
        /// 启动已经加载的所有调度器
        /// </summary>
        public void Continue()
        {
            lock (_scheduleList)
            {
                SortScheduleList();
                // Re-sorts first since NextTime values may have shifted while stopped.
                SetNextEventTime();
            }
        }
        /// <summary>
        /// 停止所有的调度器
        /// </summary>
        public void Break()
        {
            // Leaves the list intact so Continue can resume it.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            _nextSchedule = null;
        }
        /// <summary>
        /// 释放本类使用的资源
        /// </summary>
        public void Dispose()
        {
            if (null != _timer)
            {
                _timer.Dispose();
                // Nulling the field makes a second Dispose a no-op.
                _timer = null;
            }
        }

    }
}
