namespace RalroRa.Model
{
    /// <summary>
    /// One agent of the transfer list.
    /// </summary>
    public class DataNode
    {
        public DataNode(string id, string name, string number, string state)
        {
            AccountId = id;
            AccountName = name;
            AccountExt = number;
            AccountStatus = state;
        }

        public string AccountId { get; private set; }

        public string AccountName { get; private set; }

        /// <summary>
        /// 分机号
        /// </summary>
        public string AccountExt { get; private set; }

        /// <summary>
        /// 坐席状态, "0" to "4" as in SeatStatus
        /// </summary>
        public string AccountStatus { get; private set; }
    }
}
