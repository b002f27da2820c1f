/*
 * Popup for sharing a contact. The constructor may play an alert sound, keeps the ids and name it
 * is given, and fills the account and title texts. The OK handler turns the selection state of
 * ShareContactItems into a flag string and sends it, with the ids and name, as an XML fragment
 * through IAgentService.EnjoyContact; then it closes the popup. The other buttons only close the
 * popup, and one of them also restores the main window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RalroRa.Model;
using RalroRa.Services;
using System.Windows.Media;
using Hex.Common;

namespace RalroRa
{
    /// <summary>
    /// 主界面的分享联系人
    /// </summary>
    public partial class PopupEnjoyContact : UserControl
    {
        /// <summary>
        /// Button_Click_OK reads this list in order, one flag per item, so the order of the items
        /// is the order of the flags sent.
        /// </summary>
        public List<ShareContact> ShareContactItems { get; private set; }
        CollectionViewSource ListView = new CollectionViewSource();
        public String Share_Ids;
        public String Share_Names;
        public String Share_enjoyname;
        public PopupEnjoyContact(String Ids,String Names,String enjoyname)
        {
            InitializeComponent();
            // Sound plays when EnMusic is null, empty or exactly "true"; any other value, such as
            // "false", keeps the popup silent.
            if (string.IsNullOrEmpty(App.User.EnMusic) || (App.User.EnMusic.Equals("true")))
            {
                // popping message box should play sound as possible.
                LoggingService.Debug(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav");
                MediaPlayer mediaPlayer = new MediaPlayer();
                // The path is built from the application base directory, so the sound file is
                // found whatever the current working directory is.
                mediaPlayer.Open(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav", UriKind.Absolute));
                mediaPlayer.Play();
            }  
            this.Share_Ids = Ids;
            this.Share_Names = Names;
            this.Share_enjoyname = enjoyname;
            textBlock_Account.Text = enjoyname;

            // FindResource throws when the key is missing, so the resource strRemd17 must exist in
            // the application resources.
            this.textEnjoyName.Text = Application.Current.FindResource("strRemd17").ToString();
        }
        /// <summary>
        /// 实现分享联系人的功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            // Flags are joined by "|" with no trailing separator: selected, not selected, selected
            // gives "1|0|1"; a single unselected item gives "0"; an empty list leaves "".
            String Share_IsSelect = "";
            for (int i = 0; i < ShareContactItems.Count; i++)
            {
                ShareContact m = ShareContactItems[i];

                if (i < ShareContactItems.Count - 1)
                {
                    if (m.Share_IsSelect)
                    {
                        Share_IsSelect += "1|";
                            
                    }
                    else
                    {
                        Share_IsSelect += "0|";
                    }
                }
                else
                {
                    if (m.Share_IsSelect)
                    {
                        Share_IsSelect += "1";
                    }
                    else
                    {
                        Share_IsSelect += "0";
                    }
                }

            }
            // Ids and name are escaped for XML; the flag string needs no escaping because it holds
            // only 0, 1 and |.
            String param = String.Format("<id>{0}</id><type>{1}</type><enjoyname>{2}</enjoyname>",System.Security.SecurityElement.Escape(this.Share_Ids),Share_IsSelect,System.Security.SecurityElement.Escape(this.Share_enjoyname));
            App.GetService<IAgentService>().EnjoyContact(param);
            // The popup closes only after EnjoyContact returns, so an exception from the send
            // leaves it open.
            App.GetService<IPopupService>().Close();
        }
        /// <summary>
        /// 实现返回上一级页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_OK1(object sender, RoutedEventArgs e)
        {

            App.GetService<IPopupService>().Close();
            App.GetService<IPopupService>().RestoreMainWindow();
        }
        /// <summary>
        /// 实现取消操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            App.GetService<IPopupService>().Close();
        }
        /// <summary>
        /// 关闭弹出页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            App.GetService<IPopupService>().Close();
        }
    }
}
