/*
 * Defines the contract for the agent (seat) service: login, logout, hangup, transfer, status
 * changes and reads of lists and settings, plus a MessageEventReceived event for incoming
 * messages. The read methods return void, so any data they obtain can only come back through the
 * event, the callback properties or the status properties. The consumer assigns the callbacks, and
 * the implementation invokes them.
 */
using RalroRa.Model;
using System;
using System.Runtime.Serialization.Json;
using System.Xml.Schema;
using RalroRa.Utils;

namespace RalroRa.Services
{
    public interface IAgentService
    {
        event EventHandler<MessageEventArgs> MessageEventReceived;

        #region      方法
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        void Login(string user, string pwd, string status);

        /// <summary>
        /// Accepts a received message as a raw XML string rather than as typed event arguments.
        /// </summary>
        void OnRecvMsg(string xml);

        /// <summary>
        /// 退出
        /// </summary>
        void Logout();

        /// <summary>
        /// 挂机
        /// </summary>
        /// <param name="id"></param>
        void Hangup(string flag, string id);

        /// <summary>
        /// 坐席转
        /// </summary>
        void Transfer(string TrandferType, string TransferId, string TranstoType, string TranstoId);

        void UpgradeMccs(string mccsver, string webver, string mccsdb, string telebookdb);

        /// <summary>
        /// 坐席列表
        /// </summary>
        /// <returns></returns>
        void ReadAccountList();

        /// <summary>
        /// 转接类型
        /// </summary>
        /// <returns></returns>
        void ReadTransrate();

        void ChangeSeatStatus(string status);

        void SetSeatStatus(string status);

        void EnjoyContact(string msg);
        void ReadOrderMsg();
        void ReadVersion();
        void ReadOP();
        void ReadDialRule();

        #endregion

        #region      属性

        /// <summary>
        /// 坐席状态
        /// </summary>
        string SeatStatus { get; }

        /// <summary>
        /// Like SeatStatus, this is get-only, so callers cannot assign it through this interface.
        /// </summary>
        string NoDiscurbAllow { get; }

        #endregion

        #region      委托、事件

        /// <summary>
        /// Callbacks are single Action properties rather than events: assigning one replaces any
        /// earlier handler instead of adding to it, and a null value means no handler is set.
        /// </summary>
        Action<string, string> LoginDone
        {
            get;
            set;
        }

        Action<string> Shutdown
        {
            get;
            set;
        }

        Action<string> ShowAbout
        {
            get;
            set;
        }

        Action<string> WebBrowserClose
        {
            get;
            set;
        }

        /// <summary>
        /// ShowPlayer is the only callback here that takes an int in addition to a string.
        /// </summary>
        Action<int, string> ShowPlayer
        {
            get;
            set;
        }

        Action<string> ShowOp
        {
            get;
            set;
        }

        Action<string> UpgradeWeb
        {
            get;
            set;
        }

        Action<string> Closenotifyicon
        {
            get;
            set;
        }

        Action<string> Send2Mccs
        {
            get;
            set;
        }

        Action<string> DoScript
        {
            get;
            set;
        }

        #endregion
    }
}
