/*
 * Downloads web.tar.gz from a server as soon as the dialog is constructed, shows the progress, and
 * installs the archive when the download succeeds. The constructor builds the URL and starts the
 * async download into the Update folder. The progress handler fills the bar and byte counter. The
 * completion handler copies the archive to the startup folder and sets App.Config.UpgradeWeb, or
 * warns on failure; either way it sets DialogResult and closes. The close button cancels the
 * download, and the completion handler then returns early.
 */
using Hex.Common;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;

namespace RalroRa
{
	public class UpgradeWebDlg : Window, IComponentConnector
	{
		private string address;

		private string SavePath;

		private WebClient webClient;

		internal Grid LayoutRoot;

		internal TextBlock txttitle;

		internal System.Windows.Controls.Button btnClose;

		internal TextBlock txtfilename;

		internal Grid gridProgress;

		internal TextBlock txtTotalBytes;

		internal System.Windows.Controls.ProgressBar ProgressDownload;

		internal TextBlock txtStatus;

		private bool _contentLoaded;

		public UpgradeWebDlg(string addr)
		{
			this.InitializeComponent();
			base.Owner = System.Windows.Application.Current.MainWindow;
			if (addr.Contains("http"))
			{
				this.address = string.Format("{0}/mccdb/web.tar.gz", addr);
			}
			else
			{
				this.address = string.Format("http://{0}/mccdb/web.tar.gz", addr);
			}
			this.SavePath = System.Windows.Forms.Application.StartupPath + "\\Update\\web.tar.gz";
			// Removes any earlier download so that the later File.Exists check reflects only this
			// download.
			System.IO.File.Delete(this.SavePath);
			this.webClient = new WebClient();
			webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.Client_DownloadProgressChanged);
			webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(this.Client_DownloadFileCompleted);
			// Returns at once; the handlers run later on the context this call was made from, so
			// they can update controls directly.
			webClient.DownloadFileAsync(new System.Uri(this.address), this.SavePath);
			LoggingService.DebugFormatted("UpgradeWebDlg, address:{0}, Filename:{1}", this.address, this.SavePath);
		}

		private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			LoggingService.DebugFormatted("DownloadFileCompleted,Cancelled:{0},Error:{1}", e.Cancelled, e.Error);
			this.webClient.Dispose();
			// A cancel comes from btnClose_Click, which has already set DialogResult and closed
			// the window.
			if (e.Cancelled)
			{
				return;
			}
			// Success needs both the saved file and no reported error.
			if (System.IO.File.Exists(this.SavePath) && e.Error == null)
			{
				string text = System.Windows.Forms.Application.StartupPath + "\\web.tar.gz";
				// File.Copy without overwrite fails on an existing target, so the old copy is
				// removed first.
				System.IO.File.Delete(text);
				System.IO.File.Copy(this.SavePath, text);
				App.Config.UpgradeWeb = "true";
				base.DialogResult = true;
			}
			else
			{
				App.ShowWarnning(System.Windows.Application.Current.FindResource("strRemd67").ToString());
				base.DialogResult = false;
			}
			base.Close();
		}

		private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			this.ProgressDownload.Value = e.ProgressPercentage;
			// Both byte counts go through FileOperate.GetAutoSizeString and are shown as
			// received/total.
			this.txtTotalBytes.Text = string.Format("{0}/{1}", FileOperate.GetAutoSizeString(System.Convert.ToDouble(e.BytesReceived), 2), FileOperate.GetAutoSizeString(System.Convert.ToDouble(e.TotalBytesToReceive), 2));
		}

		private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Makes the completion handler run with Cancelled set to true.
			this.webClient.CancelAsync();
			this.DialogResult = false;
			base.Close();
		}

		private void txttitle_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove works only while the left button is down, so other buttons are ignored.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				base.DragMove();
			}
		}

		/// <summary>
		/// The _contentLoaded flag ensures the XAML is loaded only once; LoadComponent calls
		/// Connect for each named element.
		/// </summary>
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			System.Uri resourceLocator = new System.Uri("/RalroRa;component/upgradewebdlg.xaml", System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.LayoutRoot = (Grid)target;
				return;
			case 2:
				this.txttitle = (TextBlock)target;
				this.txttitle.MouseDown += new MouseButtonEventHandler(this.txttitle_MouseDown);
				return;
			case 3:
				this.btnClose = (System.Windows.Controls.Button)target;
				this.btnClose.Click += new System.Windows.RoutedEventHandler(this.btnClose_Click);
				return;
			case 4:
				this.txtfilename = (TextBlock)target;
				return;
			case 5:
				this.gridProgress = (Grid)target;
				return;
			case 6:
				this.txtTotalBytes = (TextBlock)target;
				return;
			case 7:
				this.ProgressDownload = (System.Windows.Controls.ProgressBar)target;
				return;
			case 8:
				this.txtStatus = (TextBlock)target;
				return;
			default:
				this._contentLoaded = true;
				return;
			}
		}
	}
}
