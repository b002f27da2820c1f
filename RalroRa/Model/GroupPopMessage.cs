namespace RalroRa.Model
{
    /// <summary>
    /// One parallel call in App.GroupList.
    /// </summary>
    public class GroupPopMessage
    {
        /// <summary>
        /// 来电号码
        /// </summary>
        public string curtele { get; set; }

        /// <summary>
        /// 分机
        /// </summary>
        public string ext { get; set; }

        public string visitorid { get; set; }
    }
}
