/*
 * Declares the seat status codes "0" to "4" as strings, so they match text values instead of
 * integers.
 */
namespace RalroRa.Services
{
    /// <summary>
    /// 响应坐席状态，0表示进启动，1表示案件状态，2表示免打扰，
    /// 3表示未签入(坐席离线需发起网络电话，因未签入需要用mccsId)
    /// 4表示不启动坐席(坐席离线不发起网络电话)
    /// </summary>
    public class SeatStatus
    {
        public const string Online = "0";
        public const string Busy = "1";
        public const string No_Disturb = "2";
        public const string Not_register = "3";
        public const string Offline = "4";
    }
}
