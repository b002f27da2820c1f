/*
 * Handles the client update notice. ParseMessage builds an UpdateMessage whose update, reject and
 * check commands are bound back to this handler. It then calls IsVersionNew, which compares the
 * local version.xml with the one in the Update folder and fills the NewDate field that
 * ParseMessage and OnClickReject read afterwards. The result, the App manual-check flag and the
 * date last rejected in App.Config together decide IsNeedHandle. When nothing is newer, a manual
 * check shows a modal notice instead.
 */
using Hex.Common;
using System;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Controls.Primitives;
using System.Xml.XPath;
using System.Globalization;

namespace RalroRa.Services.MsgHandler
{
    class UpdateHandler : PopupMessageHandler
    {
        /// <summary>
        /// Created on the first check click and reactivated on later clicks while
        /// App.IsOpenCheckVerDlg is set.
        /// </summary>
        public CheckVerDlg m_CheckVerDlg;
        /// <summary>
        /// Date read from Update\version.xml by IsVersionNew; it keeps any earlier value when that
        /// file is missing.
        /// </summary>
        string NewDate;
        protected override RalroRa.Model.BaseMessage ParseMessage(RalroRa.Model.MessageEvent msg)
        {
            RalroRa.Model.UpdateMessage result = new RalroRa.Model.UpdateMessage();

            result.szMsg = Application.Current.FindResource("strRemd28").ToString();
            // Each command carries this same message, so the click handlers receive it back.
            result.UpdateCommand = new Command<RalroRa.Model.UpdateMessage>(OnClickUpdate, result);
            result.RejectCommand = new Command<RalroRa.Model.UpdateMessage>(OnClickReject, result);
            result.CheckCommand = new Command<RalroRa.Model.UpdateMessage>(OnClickCheck, result);

            // Marks the pending update as the client one; UpdateMccsHandler sets this flag to
            // true.
            App.IsMccsNew = false;
            if (IsVersionNew() == true)//新版更新
            {
                if (App.IsManCheckVer == true)//用户手动检查更新
                {
                    // A manual check that finds an update gives false and clears the flag, so the
                    // next automatic message is judged by the stored rejected date.
                    result.IsNeedHandle = false;
                    App.IsManCheckVer = false;
                }
                else
                {
                    // NewDate is non-null here, because IsVersionNew only returns true when it
                    // compared greater and null sorts below every string. A match means this exact
                    // release was already rejected.
                    if (NewDate.Equals(App.Config.NewDate))
                    {
                        result.IsNeedHandle = true;
                    }
                    else
                    {
                        result.IsNeedHandle = false;
                    }
                }
            }
            else//当前版本最新
            {
                result.IsNeedHandle = true;
                if (App.IsManCheckVer == true)//用户手动检查更新
                {
                    // Prevents a second modal notice while one is open; ShowDialog blocks until it
                    // closes, and only then are the flags reset.
                    if (!App.IsCheckVerOpenVmsgDlg)
                    {
                        App.IsCheckVerOpenVmsgDlg = true;
                        App.VmsgDlg = new MessageDlg(MessageBoxImage.Asterisk, MessageBoxButton.OK);
                        App.VmsgDlg.Title = Application.Current.FindResource("strCheckUpdate").ToString();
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
        /// 判断是否有比本地客户端更新的版本
        /// true:有新版本
        /// </summary>
        private bool IsVersionNew()
        {
            string currentDate = null;
            string NewUpdateVer = null;
            string CurrentVer = null;

            // Without a local file, CurrentVer and currentDate stay null, so any value read from
            // the Update folder compares greater.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\version.xml"))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(System.Windows.Forms.Application.StartupPath + @"\version.xml");
                XmlNode node = xmlDocument.SelectSingleNode("/update");
                currentDate = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("date"), "value", "");
                CurrentVer = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("updatever"), "value", "");
            }
            LoggingService.Fatal(string.Format("CurrentUpdateVer {0},CurrentDate {1}", CurrentVer, currentDate));
            if (System.IO.Directory.Exists(System.Windows.Forms.Application.StartupPath + @"\Update") == false)
            {
                System.IO.Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + @"\Update");
            }
            if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\Update\version.xml"))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(System.Windows.Forms.Application.StartupPath + @"\Update\version.xml");
                XmlNode node = xmlDocument.SelectSingleNode("/update");
                NewDate = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("date"), "value", "");
                NewUpdateVer = Utils.XmlExtend.GetAttribute(node.SelectSingleNode("updatever"), "value", "");
            }
            LoggingService.Fatal(string.Format("NewUpdateVer {0},NewDate {1}", NewUpdateVer, NewDate));
            // ignoreCase true gives a culture-aware text comparison, not a numeric one. A newer
            // update version only triggers the updater download; it does not decide the return
            // value.
            if (string.Compare(NewUpdateVer, CurrentVer, true) > 0)//新的版本号大于当前版本号，下载更新程序
            {
                Utils.httpdownload.DeownloadFile(System.Windows.Forms.Application.StartupPath + @"\Update.exe", "Update.exe");
            }
            // Only the dates decide the result: true when the Update folder's date sorts after the
            // local one, false when it is equal, older, or both are missing.
            if (string.Compare(NewDate, currentDate, true) > 0)
            {
                return true;
            }
            return false;
        }
        private void OnClickUpdate(RalroRa.Model.UpdateMessage msg)
        {
            PopupService.Close();
            // The updater is started before Shutdown so that it keeps running after this
            // application exits.
            System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + @"\Update.exe");
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// ParseMessage compares this stored date with NewDate on the next automatic check.
        /// </summary>
        private void OnClickReject(RalroRa.Model.UpdateMessage msg)
        {
            //点击"暂时不"按钮取消升级时,记录本次新版本的日期
            //如果更新成功,本地版本号更改，本界面不会出现
            App.Config.NewDate = NewDate;
            this.PopupService.Close();
        }
        private void OnClickCheck(RalroRa.Model.UpdateMessage msg)
        {
            // The check dialog is used only when the installed UI culture is zh-CN; otherwise the
            // click does nothing.
            if (CultureInfo.InstalledUICulture.Name.Equals("zh-CN"))
            {
                if (App.IsOpenCheckVerDlg)
                {
                    m_CheckVerDlg.Activate();
                }
                else
                {
                    m_CheckVerDlg = new CheckVerDlg();
                    App.IsOpenCheckVerDlg = true;
                }
            }
        }

        protected override Control PopupControl
        {
            // Every read returns a new PopupUpdate instance.
            get { return new PopupUpdate(); }
        }
    }
}
