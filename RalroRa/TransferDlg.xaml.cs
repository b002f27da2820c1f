/*
 * Shows a borderless window listing other agents, lets the user pick one, and transfers the
 * current call to that agent's extension. The list is built by the search handler, which rebuilds
 * App.Accounts from App.AccountListMsg on each text change, and the list box shows it through a
 * CollectionViewSource. A selection opens a TransferListEnable confirmation, and a confirmed pick
 * calls IAgentService.Transfer and then closes this window and the popup service. A shared counter
 * decides which selection changes reach the confirmation step, and a static cache maps status
 * strings to icons.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RalroRa.Services;

namespace RalroRa
{
    /// <summary>
    /// Lets the user pick another agent to transfer the current call to.
    /// </summary>
    public partial class TransferDlg
    {
        /// <summary>
        /// Status-to-icon cache shared by every dialog instance; GetStatusImage fills it on first
        /// use.
        /// </summary>
        static Dictionary<string, ImageSource> m_Status = new Dictionary<string, ImageSource>();
        public TransferListEnable tledlg;

        /// <summary>
        /// Counts selection changes; the first real pick only moves it from 0 to 1 and is cleared,
        /// so later picks are the ones that reach the confirmation.
        /// </summary>
        int enSelectionChanged = 0;
        private CollectionViewSource AccountListView = new CollectionViewSource();

        string AccountName = "";
        string AccountExt = "";

        string CallType;
        string CallId;
        string PhoneNO;
        string PhoneName;
        /// <summary>
        /// The opening position, kept so each search can put the window back there.
        /// </summary>
        double PopupControl_X;
        double PopupControl_Y;

        /// <summary>
        /// Initializes a new instance of the TransferDlg class.
        /// </summary>
        public TransferDlg(double X, double Y, string strCallType, string strCallId, string strPhoneNO, string strPhoneName)
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.Manual;

            this.Loaded += Dlg_Loaded;

            CallType=strCallType;
            CallId=strCallId;
            PhoneNO=strPhoneNO;
            PhoneName=strPhoneName;

            // Lists every agent (the search with the empty text) before the list binds them.
            searchTxetBox_TextChanged(searchTxetBox, null);
            LoadAccountList();

            PopupControl_X = X;
            PopupControl_Y = Y;

            this.Left = X;
            this.Top = Y;
        }

        /// <summary>
        /// Binds the list box to App.Accounts through the view and sizes it at 27 per row, capped
        /// at 108 (four rows), e.g. 3 accounts give 81 and 6 give 108.
        /// </summary>
        private void LoadAccountList()
        {
                // Add data binding.
                this.AccountListView.Source = App.Accounts;
                this.AccountListView.Filter += new FilterEventHandler(view_Filter);
                this.AccountListBox.DataContext = this.AccountListView;

                this.AccountListBox.Height = 27 * App.Accounts.Count;
                if (this.AccountListBox.Height >= 108){
                    this.AccountListBox.Height = 108;
                }
        }

        void Dlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Remove the window title and borders.
            this.WindowStyle = WindowStyle.None;

            // Setup window bindings.
            this.DataContext = this;
        }

        /// <summary>
        /// Accepts every item; the search handler has already done the filtering.
        /// </summary>
        private void view_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = true;
        }

        /// <summary>
        /// Only called from the selection handler, where the counter is already at least 2, so the
        /// post-increment test passes and the transfer runs.
        /// </summary>
        void btntransferOk_Click()
        {
            // 用户没有选择account;
            if (this.AccountListBox.SelectedIndex == -1)
                return;

            if (enSelectionChanged++ > 0)
            {
                // Transfers to the chosen extension with the literal target type "ext"; the
                // counter is then reset to 0, so the check below also clears the selection.
                App.GetService<RalroRa.Services.IAgentService>().Transfer(CallType,CallId,"ext",AccountExt);
                enSelectionChanged = 0;

                this.Close();

                App.GetService<RalroRa.Services.PopupService>().Close();
            }

            if (enSelectionChanged <= 1)
            {
                this.AccountListBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Setting SelectedIndex to -1 here fires this handler again, and that nested call returns
        /// at once on the -1 check.
        /// </summary>
        private void AccountListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 用户没有选择account;
            if (AccountListBox.SelectedIndex == -1)
                return;

            // On the first pick the counter goes 0 to 1, so this block is skipped and the pick is
            // cleared below; from then on each pick enters the block.
            if (enSelectionChanged++ > 0)
            {
                try
                {
                    // An item that is not an Account makes the cast null, and the exception is
                    // rethrown unchanged.
                    this.AccountName = (e.AddedItems[0] as Account).AccountName;
                    this.AccountExt = (e.AddedItems[0] as Account).AccountExt;
                }
                catch (Exception)
                {
                    throw;
                }

                string strMessage = String.Format(Application.Current.FindResource("strEnableTransfer").ToString(), AccountExt);

                tledlg = new TransferListEnable(strMessage);
                tledlg.Owner = this;

                // Uses whatever okret holds once the TransferListEnable constructor has returned;
                // if it is false, the selection is cleared and the counter stays above 1 for the
                // next pick.
                if (tledlg.okret)
                {
                    btntransferOk_Click();
                }
                else
                {
                    this.AccountListBox.SelectedIndex = -1;
                }
            }

            // True after the first pick (counter 1) or after a transfer (counter 0); a declined
            // confirmation leaves the counter at 2 or more.
            if (enSelectionChanged <= 1)
            {
                this.AccountListBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Also called by the constructor with null event args. Walks the list once from its start,
        /// copying each matching agent into App.Accounts.
        /// </summary>
        private void searchTxetBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            App.Accounts.Clear();

            // 索引移动到最开始
            App.AccountListMsg.ValueList.MoveFrist();
            string txt = searchTxetBox.Text.Trim();
            for (int i = 0; i < App.AccountListMsg.ValueList.ListCount; i++)
            {
                string AccountId = App.AccountListMsg.ValueList.GetCurrentValue().AccountId;
                string AccountName = App.AccountListMsg.ValueList.GetCurrentValue().AccountName;
                string AccountExt = App.AccountListMsg.ValueList.GetCurrentValue().AccountExt;
                string AccountStatus = App.AccountListMsg.ValueList.GetCurrentValue().AccountStatus;

                // 如果用户名为空，则取电话号码
                if (String.IsNullOrEmpty(AccountName))
                {
                    AccountName = AccountExt;
                }

                // Looked up for every entry before the match test, so any unknown status throws
                // and stops the rebuild, even for agents the search would skip.
                var img = RalroRa.TransferDlg.GetStatusImage(AccountStatus);

                // Matches on id or extension only, not name; an empty search matches everything
                // because IndexOf("") returns 0.
                if (AccountId.IndexOf(txt) >= 0 || AccountExt.IndexOf(txt) >= 0)
                {
                    // 跳过自己和要转接的坐席
                    if (AccountExt != App.User.UserId && AccountExt != this.PhoneNO)
                    {
                        App.Accounts.Add(new Account
                                {
                                    AccountId = AccountId,
                                    AccountName = AccountName,
                                    AccountExt = AccountExt,
                                    AccountStatus = AccountStatus,
                                    StatusPng = img
                                });
                    }
                }

                // Advances the cursor; the loop count comes from ListCount, not from the cursor.
                App.AccountListMsg.ValueList.MoveNext();
            }
            // Restores the original position and then resizes the list with the same 27-per-row,
            // 108-cap rule as LoadAccountList.
            this.Left = PopupControl_X;
            this.Top = PopupControl_Y;

            this.AccountListBox.Height = 27 * App.Accounts.Count;
            if (this.AccountListBox.Height >= 108)
            {
                this.AccountListBox.Height = 108;
            }
        }

       // 关闭事件
        private void Button_Close_Click( object sender, RoutedEventArgs e )
        {
            this.Close();
        }

        /// <summary>
        /// Loads the icons on first call, when the cache is empty, and throws ApplicationException
        /// for any status without an icon.
        /// </summary>
        public static ImageSource GetStatusImage(string status)
        {
            if (m_Status.Count == 0)
            {
                LoadStatusImage();
            }

            // 是否有已经存在的图标
            if (m_Status.ContainsKey(status))
            {
                return m_Status[status];
            }
            else
            {
                throw new ApplicationException("can not found the icon of status:" + status);
            }
        }

        /// <summary>
        /// Registers five status icons loaded as pack URIs from the application's resources folder.
        /// </summary>
        private static void LoadStatusImage()
        {
            m_Status[SeatStatus.Online] =  new BitmapImage(
                    new Uri(
                        "pack://application:,,,/RalroRa;component/resources/sw_online.png",
                        UriKind.RelativeOrAbsolute));

            m_Status[SeatStatus.Busy] = new BitmapImage(
                    new Uri(
                        "pack://application:,,,/RalroRa;component/resources/sw_busy.png",
                        UriKind.RelativeOrAbsolute));

            m_Status[SeatStatus.Offline] = new BitmapImage(
                    new Uri(
                        "pack://application:,,,/RalroRa;component/resources/sw_offline.png",
                        UriKind.RelativeOrAbsolute));

            m_Status[SeatStatus.Not_register] = new BitmapImage(
                    new Uri(
                        "pack://application:,,,/RalroRa;component/resources/sw_not_register.png",
                        UriKind.RelativeOrAbsolute));

            m_Status[SeatStatus.No_Disturb] = new BitmapImage(
                    new Uri(
                        "pack://application:,,,/RalroRa;component/resources/sw_no_disturb.png",
                        UriKind.RelativeOrAbsolute));
        }
    }
}
