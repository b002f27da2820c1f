using System;
using System.Windows;

namespace RalroRa
{
    /// <summary>
    /// 多通路弹屏
    /// </summary>
    public partial class GroupPop : Window
    {
        /// <summary>
        /// Lists App.GroupList and follows it as GroupPopAddHandler and GroupPopDelHandler change it.
        /// </summary>
        public GroupPop()
        {
            InitializeComponent();
            GroupListView.ItemsSource = App.GroupList;
        }

        /// <summary>
        /// Closed by the user, the window is dropped so that the next add builds a new one.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            App.groupPop = null;
        }
    }
}
