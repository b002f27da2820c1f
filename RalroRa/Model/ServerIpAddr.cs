/*
 * Holds one server's connection settings as settable values. The port is a number, the rest text.
 */
namespace RalroRa.Model
{
    /// <summary>
    /// 服务器地址
    /// </summary>
    public class ServerIpAddr
    {
        public string ServerIp { get; set; }

        public string ServerAddr { get; set; }

        public string ServerMac { get; set; }

        public int ServerPort { get; set; }

        public string ServerProtocol { get; set; }
    }
}
