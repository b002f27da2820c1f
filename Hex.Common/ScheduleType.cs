namespace Hex.Common
{
    /// <summary>
    /// 调度类型
    /// </summary>
    public enum ScheduleType
    {
        /// <summary>
        /// 只执行一次
        /// </summary>
        Once,
        /// <summary>
        /// 按间隔重复执行
        /// </summary>
        Interval
    }
}
