using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Hex.Common;

namespace RalroRa.Services.MsgHandler
{
    //WebSocket断开
    class WebsocketCloseHandler : MessageHandler
    {
        /// <summary>
        /// MainWindow writes "1" to logs\wsclose.txt when the user switches account; the
        /// connection closing then restarts the client. Any other close is recorded for the user.
        /// </summary>
        public override void HandleMsg(Model.MessageEvent msg)
        {
            string wsclose = AppDomain.CurrentDomain.BaseDirectory + "\\logs\\wsclose.txt";
            if (File.Exists(wsclose) && File.ReadAllText(wsclose).Equals("1"))
            {
                File.WriteAllText(wsclose, "");
                LoggingService.Debug("websocket closed after switch seat, app restart!");
                if (AgentService.Closenotifyicon != null)
                    AgentService.Closenotifyicon("");
                Thread.Sleep(20);
                System.Windows.Forms.Application.Restart();
                Process.GetCurrentProcess().Kill();
            }
            else
            {
                App.User.WebSocketClosedId = App.User.Accounter;
                App.Config.SaveUserList();
            }
        }
    }
}
