namespace RalroRa.Model
{
    /// <summary>
    /// 用户: one login remembered in conf.ini, and the current login (App.User).
    /// </summary>
    public class User
    {
        /// <summary>
        /// Text settings start empty, not null: callers compare them with Equals("") before any
        /// user has been loaded.
        /// </summary>
        public User()
        {
            UserId = "";
            Accounter = "";
            Password = "";
            ServerProtocol = "";
            ServerAddr = "";
            ServerMac = "";
            LoginStatus = "";
            Close_Mode = "";
            Close_Remember = "";
            Close_ClickOK = "";
            AccountExitId = "";
            AccountOffline = "";
            WebSocketClosedId = "";
            EnMusic = "";
            GroupAdd = "";
            UsbAlarm = "";
            ContactInfo = "";
            MissCallStatus = "";
            MissOrderStatus = "";
            OrderStatusChange = "";
            sipPass = "";
            sipPort = "";
        }

        /// <summary>
        /// 登录账号
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 坐席分机
        /// </summary>
        public string Accounter { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// "http" or "https"
        /// </summary>
        public string ServerProtocol { get; set; }

        /// <summary>
        /// "ip" or "ip:port"
        /// </summary>
        public string ServerAddr { get; set; }

        public int ServerPort { get; set; }

        /// <summary>
        /// WebSocket port, 8787 by default
        /// </summary>
        public int WSPort { get; set; }

        public string ServerMac { get; set; }

        public string LoginStatus { get; set; }

        /// <summary>
        /// 记住密码
        /// </summary>
        public bool IsRemberPwd { get; set; }

        public bool AutoLogin { get; set; }

        public bool IsLogin { get; set; }

        /// <summary>
        /// 关闭方式: "", "Min" or "Exit"
        /// </summary>
        public string Close_Mode { get; set; }

        /// <summary>
        /// "Y" when the close choice is remembered
        /// </summary>
        public string Close_Remember { get; set; }

        /// <summary>
        /// "Y" when the close dialog was confirmed, "N" or "" otherwise
        /// </summary>
        public string Close_ClickOK { get; set; }

        public string AccountExitId { get; set; }

        public string AccountOffline { get; set; }

        public string WebSocketClosedId { get; set; }

        /// <summary>
        /// 提示音: "true" or empty
        /// </summary>
        public string EnMusic { get; set; }

        // Notice settings, "1" on and "0" off.
        public string GroupAdd { get; set; }

        public string UsbAlarm { get; set; }

        public string ContactInfo { get; set; }

        public string MissCallStatus { get; set; }

        public string MissOrderStatus { get; set; }

        public string OrderStatusChange { get; set; }

        public string sipPass { get; set; }

        public string sipPort { get; set; }
    }
}
