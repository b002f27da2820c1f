/*
 * Reports a finished service upgrade with an information message that takes both its title and its
 * text from one resource. It also copies the Update folder's mccsver.xml over the local one, so
 * later date comparisons in UpdateMccsHandler find no newer release.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Hex.Common;

using RalroRa.Model;

namespace RalroRa.Services.MsgHandler
{
    class UpgradeMccsDoneHandler : PopupMessageHandler
    {
        protected override BaseMessage ParseMessage(MessageEvent msg)
        {
            InfoMessage result = new InfoMessage(  Application.Current.FindResource("strRemd54").ToString(),
                                                Application.Current.FindResource("strRemd54").ToString(),
                                                MessageBoxImage.Asterisk);
            result.VisibleCanHidden = Visibility.Collapsed;
            if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\Update\mccsver.xml"))
            {
                File.Copy(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\mccsver.xml", System.AppDomain.CurrentDomain.BaseDirectory + @"\mccsver.xml", true);
            }
            return result;
        }
    }
}
