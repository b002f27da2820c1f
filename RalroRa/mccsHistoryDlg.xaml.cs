using System;
using System.IO;
using System.Windows;
using System.Xml;
using RalroRa.Utils;

namespace RalroRa
{
    /// <summary>
    /// 服务版版本信息
    /// </summary>
    public partial class mccsHistoryDlg : Window
    {
        /// <summary>
        /// Shows Update\mccsver.xml as UpdateMccsHandler reads it. App.ShowmccsHistory stays true
        /// while the window is open, so a second MccsHistory event opens no second window.
        /// </summary>
        public mccsHistoryDlg()
        {
            InitializeComponent();

            string file = AppDomain.CurrentDomain.BaseDirectory + @"Update\mccsver.xml";
            if (File.Exists(file))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(file);
                XmlNode node = xmlDocument.SelectSingleNode("/update");
                txtDate.Text = XmlExtend.GetAttribute(node.SelectSingleNode("date"), "value", "");
                txtMccsver.Text = XmlExtend.GetAttribute(node.SelectSingleNode("mccsver"), "version", "");
                txtWebver.Text = XmlExtend.GetAttribute(node.SelectSingleNode("webver"), "version", "");
                txtMccsdb.Text = XmlExtend.GetAttribute(node.SelectSingleNode("mccsdb"), "version", "");
                txtTelebookdb.Text = XmlExtend.GetAttribute(node.SelectSingleNode("telebookdb"), "version", "");
                txtCheckurl.Text = XmlExtend.GetAttribute(node.SelectSingleNode("checkurl"), "value", "");
            }
            App.ShowmccsHistory = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            App.ShowmccsHistory = false;
        }
    }
}
