/*
 * Handles the service update notice the same way the client one is handled. ParseMessage builds an
 * UpdateMessage bound to this handler's commands and calls IsVersionNew. IsVersionNew compares the
 * date in the local mccsver.xml with the one in the Update folder, and it stores the component
 * versions and check address read from that file. OnClickUpdate passes those stored versions to
 * the agent service, so IsVersionNew must run first. Rejecting records the date in
 * App.Config.MCCSNewDate, which later automatic checks compare against.
 */
using Hex.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace RalroRa.Services.MsgHandler
{
    class UpdateMccsHandler : PopupMessageHandler
    {
        /// <summary>
        /// Only IsVersionNew fills these values, from Update\mccsver.xml; if that file is missing
        /// they keep null or their earlier values.
        /// </summary>
        string NewDate;
        string NewMccsver;
        string NewWebver;
        string NewMccsdb;
        string Newtelebookdb;
        string checkurl;
        protected override RalroRa.Model.BaseMessage ParseMessage(RalroRa.Model.MessageEvent msg)
        {
            RalroRa.Model.UpdateMessage result = new RalroRa.Model.UpdateMessage();

            result.szMsg = Application.Current.FindResource("strRemd52").ToString();
            result.UpdateCommand = new Command<RalroRa.Model.UpdateMessage>(OnClickUpdate, result);
            result.RejectCommand = new Command<RalroRa.Model.UpdateMessage>(OnClickReject, result);
            result.CheckCommand = new Command<RalroRa.Model.UpdateMessage>(OnClickCheck, result);
            // Marks the pending update as the service one; UpdateHandler sets this flag to false.
            App.IsMccsNew = true;
            if (IsVersionNew() == true)//新版更新
            {
                if (App.IsManCheckVer == true)//用户手动检查更新
                {
                    result.IsNeedHandle = false;
                    App.IsManCheckVer = false;
                }
                else
                {
                    // NewDate cannot be null here, since a null value never compares greater. A
                    // match with MCCSNewDate means the user already rejected this release.
                    if (NewDate.Equals(App.Config.MCCSNewDate))
                    {
                        result.IsNeedHandle = true;
                    }
                    else
                    {
                        result.IsNeedHandle = false;
                    }
                }
            }else//当前版本最新
            {
                result.IsNeedHandle = true;
                if (App.IsManCheckVer == true)//用户手动检查更新
                {
                    // Uses the same single-dialog guard as the client handler, but a different
                    // title resource.
                    if (!App.IsCheckVerOpenVmsgDlg)
                    {
                        App.IsCheckVerOpenVmsgDlg = true;
                        App.VmsgDlg = new MessageDlg(MessageBoxImage.Asterisk, MessageBoxButton.OK);
                        App.VmsgDlg.Title = Application.Current.FindResource("strRemd51").ToString();
                        App.VmsgDlg.Message = Application.Current.FindResource("strRalroRaNewest").ToString();
                        App.VmsgDlg.txtMessage.FontSize = 14.33;
                        App.VmsgDlg.ShowDialog();
                        App.VmsgDlg = null;
                        App.IsManCheckVer = false;
                        App.IsCheckVerOpenVmsgDlg = false;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// 判断是否有比本地更新的服务版
        /// true:有新版本
        /// </summary>
        private bool IsVersionNew()
        {
            string currentDate = null;
            // Without a local mccsver.xml, currentDate stays null, so any date in the Update
            // folder counts as newer.
            if (File.Exists(System.Windows.Forms.Application.StartupPath+@"\mccsver.xml"))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(System.Windows.Forms.Application.StartupPath + @"\mccsver.xml");
                XmlNode node = xmlDocument.SelectSingleNode("/update");
                currentDate = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("date"), "value", "");
            }
            if (System.IO.Directory.Exists(System.Windows.Forms.Application.StartupPath + @"\Update") == false)
            {
                System.IO.Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + @"\Update");
            }
            if (File.Exists(System.Windows.Forms.Application.StartupPath+@"\Update\mccsver.xml"))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(System.Windows.Forms.Application.StartupPath+@"\Update\mccsver.xml");
                XmlNode node = xmlDocument.SelectSingleNode("/update");
                NewDate = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("date"), "value", "");
                // Component versions come from the version attribute, while date and checkurl use
                // value; each read passes an empty default.
                NewMccsver = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("mccsver"), "version", "");
                NewWebver = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("webver"), "version", "");
                NewMccsdb = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("mccsdb"), "version", "");
                Newtelebookdb = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("telebookdb"), "version", "");
                checkurl = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("checkurl"), "value", "");
                
            }
            LoggingService.Fatal(string.Format("CurrentDate{0},NewDate {1}", currentDate, NewDate));
            // This is a culture-aware, case-insensitive text comparison; equal dates, including
            // both null, return false.
            if (String.Compare(NewDate, currentDate, true) > 0)//新的服务版日期大于当前的日期
            {
                return true;
            }
            return false;
        }
        private void OnClickUpdate(RalroRa.Model.UpdateMessage msg)
        {
            Services.IAgentService service = App.GetService<IAgentService>();
            // The four versions read by IsVersionNew are handed to the agent service before the
            // popup closes.
            service.UpgradeMccs(NewMccsver, NewWebver, NewMccsdb, Newtelebookdb);
            PopupService.Close();
        }

        private void OnClickReject(RalroRa.Model.UpdateMessage msg)
        {
            //点击"暂时不"按钮取消升级时,记录本次新版本的日期
            //如果更新成功,本地版本号更改，本界面不会出现
            App.Config.MCCSNewDate = NewDate;
            this.PopupService.Close();
        }
        private void OnClickCheck(RalroRa.Model.UpdateMessage msg)
        {
            // Opens the address read from Update\mccsver.xml through the shell.
            System.Diagnostics.Process.Start(checkurl);
        }

        protected override Control PopupControl
        {
            get { return new PopupUpdate(); }
        }
    }
}
