/*
 * After a successful sign-in, pops up the missed-call count, using the same strRemd20 format as
 * CallMissHandler but under the strMissCall title.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //签入成功 
    class LoginDoneHandler : PopupMessageHandler
    {
        protected override BaseMessage ParseMessage(MessageEvent msg)
        {
            return new InfoMessage(Application.Current.FindResource("strMissCall").ToString(),
                                   string.Format(Application.Current.FindResource("strRemd20").ToString(), XmlExtend.GetSingleNodeText(msg.EventData, "missnum", "")),
                                   MessageBoxImage.Asterisk);
        }
    }
}
