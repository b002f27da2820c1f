/*
 * Contract for a named list of Schedule objects with index and name lookup, add, remove and clear,
 * plus pause and resume, that raises ScheduleElapsed.
 */
using System;

namespace Hex.Common
{
    /// <summary>
    /// 调度器接口
    /// </summary>
    public interface IScheduler
    {
        event EventHandler<ScheduleEventArgs> ScheduleElapsed;
        Schedule GetScheduleAt(int index);
        int Count();
        Schedule GetSchedule(string scheduleName);
        void AddSchedule(Schedule s);
        void RemoveSchedule(Schedule s);
        void RemoveSchedule(string name);
        void Clear();
        void Continue();
        void Break();
    }
}
