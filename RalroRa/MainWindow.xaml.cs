using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using RalroRa.Model;
using RalroRa.Services;
using RalroRa.Services.MsgHandler;
using System.Windows;
using RalroRa.Utils;
using System.Xml;
using Hex.Common;
using Xilium.CefGlue.WPF;
using Xilium.CefGlue;
using System.Reflection;
using System.Windows.Threading;
using System.Text;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;

namespace RalroRa
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 interop: shows a window by its handle and brings a window to the foreground.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Refers to the XAML cefWebBrowser once the constructor assigns it. Every handler that
        /// uses m_WebView.Browser depends on that assignment.
        /// </summary>
        private WpfCefBrowser m_WebView;

        private NoticeConfigDlg m_ConfigDlg;

        private MusicPlayerDlg mPlayerDlg;

        /// <summary>
        /// Set only while the notice configuration dialog is open modally. A second menu click then
        /// activates the open dialog and does not create another one.
        /// </summary>
        private bool IsOpenNoticeConfigDlg = false;

        /// <summary>
        /// Loop condition for CheckUpdateThread and UDPReceiveData. App_Exit clears it so both
        /// loops can end.
        /// </summary>
        private bool IsCheckUpdate = true;

        /// <summary>
        /// Set by OnMenuExit so that a Closing event raised during the menu exit returns at once,
        /// with no close-mode prompt.
        /// </summary>
        private bool IsMenuExit = false;

        /// <summary>
        /// Set when the seat is switched offline. The next Closing event lets the window close,
        /// marks it as not open and clears the flag again.
        /// </summary>
        private bool IsSwichAccout = false;

        private const string BLANK_URL = "about:blank";

        /// <summary>
        /// Wait animation taken from the window resources. ShowLoadWebView limits it to 30 repeats,
        /// so its Completed event acts as the page-load timeout.
        /// </summary>
        private Storyboard m_WaitLoadStoryboard;

        /// <summary>
        /// Drives timer_Tick once per second for the clock and the new-day prompts.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Set when the user restores the window from the tray. During a reconnect, OnLoadCompleted
        /// consumes it so the window is not restored a second time.
        /// </summary>
        private bool bmainopen = false;

        /// <summary>
        /// True while the wait overlay is running. ShowLoadWebView sets it; SetWaitLoadVisibility2
        /// and the storyboard timeout clear it.
        /// </summary>
        private bool bwaitclear = false;

        /// <summary>
        /// Counts CheckUpdateThread iterations (100 ms each) while App.bshow is set. At 20 (about
        /// two seconds) it resets and clears App.bshow.
        /// </summary>
        private int nwait = 0;

        /// <summary>
        /// Iteration counter of CheckUpdateThread that schedules the automatic version checks.
        /// </summary>
        private int nverup = 0;

        /// <summary>
        /// Counts clock ticks while today's date is later than the stored App.Config.CurrentDate.
        /// It is never reset, so it keeps growing across days.
        /// </summary>
        private int intwarm = 0;

        public delegate void SetWaitVisibility();

        /// <summary>
        /// Lets SetWaitLoadVisibility2 be queued through Dispatcher.BeginInvoke from the polling
        /// thread and from browser load-end callbacks.
        /// </summary>
        private SetWaitVisibility setWaitVisibility2;

        /// <summary>
        /// Serves as both the HTTP port of the local start page and the UDP port for the multicast
        /// receiver and sender.
        /// </summary>
        private int UdpPort = 8686;

        private UdpClient udpClient;

        private VersionDlg verDlg;

        private DownloadDlg downloadDlg;

        private bool isWebrtcdone = false;

        /// <summary>
        /// Suggested file names of downloads already seen in progress. The download dialog is
        /// opened only on the first progress update for each name.
        /// </summary>
        private List<string> downloadList = new List<string>();

        /// <summary>
        /// True once login script has run in the page (OnLoadCompleted) or the agent reported the
        /// operator (OnShowOp). While true, later loads do not inject login or auto-login script
        /// again. A refresh or the load timeout resets it.
        /// </summary>
        private bool m_LoginOnWeb = false;

        /// <summary>
        /// Login script template from application settings. OnLoadCompleted replaces its {uid},
        /// {pwd}, {cflag} and other placeholders before running it.
        /// </summary>
        private string m_LoginScript = RalroRa.Properties.Settings.Default.AutoLoginJS;

        private void closenotifyiconEvent()
        {
            notifyIcon.Dispose();
        }

        public MainWindow()
        {
            InitializeComponent();
            
            // Sizes the window against the primary screen's work area before the rest of the
            // setup. It also leaves Top/Left at 0, which Window_Activated later uses as its cue to
            // recentre.
            resetWindowSize();
            
            WindowBehaviorHelper helper = new WindowBehaviorHelper(this);
            helper.RepairBehavior();
            // Clock timer: one tick per second updates the time text and checks for a new day.
            timer.Tick += new System.EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();

            setWaitVisibility2 = new SetWaitVisibility(SetWaitLoadVisibility2);

            // Seat status menu entries stay hidden until a login has happened in the page.
            ChangeSwitchSeatMenuVisible(System.Windows.Visibility.Collapsed);

            // With no saved users, the notice configuration menu is hidden until login makes it
            // visible.
            if (App.Config.UserList.Count <= 0)
                mnuNoticeConfig.Visibility = System.Windows.Visibility.Collapsed;

            Application.Current.Exit += new ExitEventHandler(App_Exit);

            // The services must be registered before the GetService lookups below, which subscribe
            // to their events.
            App.AddService(new Services.PopupService(notifyIcon));
            App.AddService(new Services.MsgEventService());
            App.AddService(new Services.AgentService());
            try
            {

                App.GetService<IAgentService>().MessageEventReceived += new EventHandler<MessageEventArgs>(MainWindow_MessageEventReceived);
                App.GetService<IPopupService>().MainWindowRestored += new EventHandler(MainWindow_MainWindowRestored);
                App.GetService<IPopupService>().StatusChanged += new EventHandler(OnStatusChanged);
                App.GetService<IPopupService>().CallAnswer += new EventHandler(MainWindow_CallAnswer);
                // Agent service callbacks can arrive on other threads. Each lambda calls
                // Dispatcher.Invoke, which runs the handler on the UI thread and blocks the caller
                // until it finishes.
                App.GetService<IAgentService>().Shutdown = msg =>
                {                   
                    Dispatcher.Invoke(new Action<string>(OnShutdown), msg);
                };
                App.GetService<IAgentService>().ShowAbout = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(OnShowAbout), msg);
                };
                App.GetService<IAgentService>().ShowPlayer = (flag,msg) =>
                {
                    Dispatcher.Invoke(new Action<int,string>(OnShowPlayer), flag, msg);
                };
                App.GetService<IAgentService>().Closenotifyicon = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(this.Closenotifyicon), msg);
                };
                App.GetService<IAgentService>().WebBrowserClose = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(this.CloseWebBrowser), msg);
                };
                App.GetService<IAgentService>().ShowOp = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(OnShowOp), msg);
                };
                App.GetService<IAgentService>().Send2Mccs = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(OnSend2Mccs), msg);
                };
                App.GetService<IAgentService>().DoScript = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(OnDoScript), msg);
                };
                App.GetService<IAgentService>().UpgradeWeb = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(OnUpgradeWeb), msg);
                };
            }
            catch (Exception ex)
            {
                MsgBoxService.ShowError(ex.Message);
                LoggingService.Error(ex);
            }

            contextMenu.DataContext = this;
            contextMenu.MouseDown += new MouseButtonEventHandler(contextMenu_MouseDown);
            contextMenu.ContextMenuOpening += new ContextMenuEventHandler(OnContextMenuOpening);
            mnuExit.Click += new RoutedEventHandler(OnMenuExit);
            mnuAbout.Click += new RoutedEventHandler(OnMenuAbout);
            mnuNoticeConfig.Click += new RoutedEventHandler(mnuNoticeConfig_Click);
            notifyIcon.TrayLeftMouseUp += new RoutedEventHandler(notifyIcon_TrayLeftMouseUp);
            notifyIcon.ToolTipText = Application.Current.FindResource("strLogin").ToString();
            Loaded += new RoutedEventHandler(MainWindow_Loaded);
            Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

            // The storyboard has to be fetched and its timeout handler attached before
            // ShowLoadWebView calls Begin on it.
            m_WaitLoadStoryboard = (Storyboard)this.Resources["StoryWaitLoad"];
            m_WaitLoadStoryboard.Completed += new EventHandler(m_WaitLoadStoryboard_Completed);
            ShowLoadWebView();

            m_WebView = cefWebBrowser;

            if (App.Config.Culture.Equals("zh-CN"))
            {
                btnLangSet.Content = "EN";
                m_WebView.StartUrl = string.Format("http://127.0.0.1:{0}", UdpPort);
            }
            else
            {
                btnLangSet.Content = "中";
                m_WebView.StartUrl = string.Format("http://127.0.0.1:{0}/en", UdpPort);
            }

            m_WebView.LoadEnd += new LoadEndEventHandler(m_WebView_LoadEnd);
            m_WebView.LoadStart += new LoadStartEventHandler(M_WebView_LoadStart);
            m_WebView.LoadError += new LoadErrorEventHandler(M_WebView_LoadError);

            m_WebView.DownloadUpdated += new DownloadUpdatedEventHandler(M_WebView_DownloadUpdated);
            m_WebView.ConsoleMessage += new EventHandler<ConsoleMessageEventArgs>(M_WebView_ConsoleMessage);
            m_WebView.CefProcessMessage += new CefProcessMessageEventHandler(M_WebView_CefProcessMessage);

            // Background thread, so it does not keep the process alive. It loops until
            // IsCheckUpdate is cleared.
            Thread t = new Thread(this.CheckUpdateThread) { IsBackground = true };
            // CALL ON ANOTHER THREAD
            t.Start();
            App.IsMainWindowOpen = true;
        }

        /// <summary>
        /// Logs every screen, then aims for 80% of the primary work area. For example, 1920x1040
        /// gives 1536x832, since the multiply happens before the integer divide. That size is
        /// applied only if both dimensions exceed the current size. Otherwise the window is clamped
        /// to the work area when it is larger.
        /// </summary>
        private void resetWindowSize()
        {
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                LoggingService.DebugFormatted("screen Name {0}, bound {1}, work area {2}, primary {3}", screen.DeviceName, screen.Bounds.ToString(),screen.WorkingArea.ToString(),screen.Primary.ToString());
            }
            var scrheight = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            var scrwidth = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;

            LoggingService.DebugFormatted("current workarea height:{0}, width:{1}, windows {2},{3}", scrheight, scrwidth, this.Height, this.Width);
            var coverheight = scrheight * 80 / 100;
            var coverwidth = scrwidth * 80 / 100;

            if (coverheight > this.Height && coverwidth > this.Width)
            {
                this.Height = coverheight;
                this.Width = coverwidth;
                LoggingService.DebugFormatted("set window height {0}, width {1}", coverheight, coverwidth);

            } else
            {
                if (this.Height > scrheight || this.Width > scrwidth)
                {
                    this.Height = scrheight;
                    this.Width = scrwidth;
                    LoggingService.DebugFormatted("workarea small, set window height {0}, width {1}", scrheight, scrwidth);
                }
            }

            // Top and Left are set to 0 under Manual placement before CenterScreen is restored.
            // Window_Activated treats Top or Left at or below 0 as a window it has not yet
            // positioned.
            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = 0;
            Left = 0;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            LoggingService.DebugFormatted("after set current window height {0}, width {1}, top {2}, left {3}", this.Height, this.Width, this.Top,this.Left);
        }

        /// <summary>
        /// The page sends process messages whose first argument is a string. It is passed unchanged
        /// to the agent service, which makes this the page-to-host message channel.
        /// </summary>
        private void M_WebView_CefProcessMessage(object sender, CefProcessMessage e)
        {
            CefListValue list = e.Arguments;

            string msg = list.GetString(0);

            App.GetService<IAgentService>().OnRecvMsg(msg);
        }

        private void M_WebView_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            LoggingService.DebugFormatted("ConsoleMessage-line:{0}#source:{1}#message:{2}###", e.Line, e.Source, e.Message);
        }

        /// <summary>
        /// On a reconnect, this sets App.bshow for CheckUpdateThread to count down instead of
        /// restarting the wait overlay. The home page loads on a worker thread because LoadHomeUrl
        /// can wait up to 40 seconds.
        /// </summary>
        private void M_LoginDlg_LoginDoneEvent()
        {
            LoggingService.Debug("M_LoginDlg_LoginDoneEvent");
            if (App.IsReConnect)
                App.bshow = true;
            else
                ShowLoadWebView();

            this.Show();

            new Thread(LoadHomeUrl) { IsBackground = true }.Start();

            SetAddress(HomeUrl);
            App.User.IsLogin = true;

            if (App.User.UserId.Equals("admin"))
            {
                Title = string.Format(Application.Current.FindResource("strAppName").ToString());
                notifyIcon.ToolTipText = string.Format(Application.Current.FindResource("strAppName").ToString());
                mnuCheckMccsUpdate.Visibility = System.Windows.Visibility.Collapsed;

                txtAdmintitle.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Title = string.Format(Application.Current.FindResource("strAppName").ToString() + "- {0}", App.User.Accounter);
                notifyIcon.ToolTipText = string.Format(Application.Current.FindResource("strAppName").ToString() + "- {0}", App.User.Accounter);
            }

            App.IsMainWindowOpen = true;
            try
            {
                // Subscribes the same service events and callbacks as the constructor, after
                // login.
                App.GetService<IAgentService>().MessageEventReceived += new EventHandler<MessageEventArgs>(MainWindow_MessageEventReceived);
                App.GetService<IPopupService>().MainWindowRestored += new EventHandler(MainWindow_MainWindowRestored);
                App.GetService<IPopupService>().StatusChanged += new EventHandler(OnStatusChanged);
                App.GetService<IPopupService>().CallAnswer += new EventHandler(MainWindow_CallAnswer);
                App.GetService<IAgentService>().Shutdown = msg =>
                {
                    this.Dispatcher.Invoke(new Action<string>(OnShutdown), msg);
                };
                App.GetService<IAgentService>().ShowAbout = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(OnShowAbout), msg);
                };
                App.GetService<IAgentService>().ShowPlayer = (flag,msg) =>
                {
                    Dispatcher.Invoke(new Action<int,string>(OnShowPlayer), flag, msg);
                };
                App.GetService<IAgentService>().Closenotifyicon = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(this.Closenotifyicon), msg);
                };
                App.GetService<IAgentService>().WebBrowserClose = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(this.CloseWebBrowser), msg);
                };
                App.GetService<IAgentService>().ShowOp = msg =>
                {
                    Dispatcher.Invoke(new Action<string>(OnShowOp), msg);
                };
            }
            catch (Exception ex)
            {
                MsgBoxService.ShowError(ex.Message);
                LoggingService.Error(ex);
            }

            // The auto-login menu item shows a mark image only while auto-login is enabled.
            if (App.User.AutoLogin)
                mnuAutoLoginImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RalroRa;component/resources/autologin_mark.png", UriKind.RelativeOrAbsolute));
            else
                mnuAutoLoginImage.Source = null;

            // On a reconnect the window is shown and then hidden again, so the page keeps loading
            // in the background while the window stays hidden.
            if (App.IsReConnect)
            {
                this.Hide();
                App.IsMainWindowOpen = false;
            }

            App.GetService<IAgentService>().ReadOP();
            App.GetService<IAgentService>().ReadDialRule();

            // Attaches timer_Tick to the clock timer and starts it, as the constructor also does.
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();
        }

        private void MainWindow_CallAnswer(object sender, EventArgs e)
        {
            // Runs a call in the page that takes answerInfo, a variable that must already exist in
            // the page's script.
            string script = "clientAnswer(answerInfo);";
            LoggingService.Debug(script);
            m_WebView.Browser.GetMainFrame().ExecuteJavaScript(script, "", 1);
        }

        /// <summary>
        /// Runs on a worker thread. When WebRTC is in use, it first loads the RTC server over https
        /// on port 8189, then polls isWebrtcdone every 100 ms up to 400 times (40 seconds).
        /// m_WebView_LoadEnd sets that flag. If the wait runs out, the home URL is not loaded.
        /// </summary>
        private void LoadHomeUrl()
        {
            if (App.isuseWebrtc)
            {
                string rtcserver = string.Format("https://{0}:8189", App.rtcServer);
                LoggingService.DebugFormatted("rtcserver:{0}", rtcserver);
                m_WebView.StartUrl = rtcserver;
                m_WebView.Browser.GetMainFrame().LoadUrl(rtcserver);
                for (var i=0; i<400; ++i)
                {
                    if (isWebrtcdone)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }
            }
            if (App.isuseWebrtc == false || isWebrtcdone)
            {
                m_WebView.StartUrl = HomeUrl;
                m_WebView.Browser.GetMainFrame().LoadUrl(HomeUrl);
            }
            
        }

        private void M_WebView_DownloadUpdated(object sender, DownloadUpdatedEventArgs e)
        {
            LoggingService.DebugFormatted("SuggestedFileName {0},OriginalUrl {1},Url {2},Id {3},FullPath {4}", e.DownloadItem.SuggestedFileName, e.DownloadItem.OriginalUrl, e.DownloadItem.Url, e.DownloadItem.Id, e.DownloadItem.FullPath);
            LoggingService.DebugFormatted("ContentDisposition {0},ReceivedBytes {1},PercentComplete {2},CurrentSpeed {3},TotalBytes {4}", e.DownloadItem.ContentDisposition, e.DownloadItem.ReceivedBytes, e.DownloadItem.PercentComplete, e.DownloadItem.CurrentSpeed, e.DownloadItem.TotalBytes);

            // A download whose original URL ends in ".db" is kept as the pending item for the
            // download dialog. Each update flips the button glyph between two values and shows the
            // button.
            if (e.DownloadItem.OriginalUrl.EndsWith(".db"))
            {
                App.downargs = new RalroRa.Model.DownloadItem(e.DownloadItem);
                App.callback = e.Callback;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if(fiocndownload.Text.Equals("\xE694"))
                    {
                        fiocndownload.Text = "\xE73F";
                    } else
                    {
                        fiocndownload.Text = "\xE694";
                    }
                    btnShowDownload.Visibility = System.Windows.Visibility.Visible;
                }));
            }

            // Updates without a full path stop here, so the completion, cancel and progress
            // handling below only sees downloads that have a target file.
            if (string.IsNullOrEmpty(e.DownloadItem.FullPath))
            {
                LoggingService.DebugFormatted("download fullpath is null, skip");
                return;
            }
                

            // When the download completes, the item becomes the pending one and the modal dialog
            // opens on the UI thread, unless one is already open. downloadDlg stays non-null while
            // ShowDialog blocks, which keeps a second dialog from opening.
            if (e.DownloadItem.IsComplete)
            {
                App.downargs = new RalroRa.Model.DownloadItem(e.DownloadItem);
                App.callback = e.Callback;
                this.Dispatcher.BeginInvoke(new Action(() => {
                    btnShowDownload.Visibility = System.Windows.Visibility.Collapsed;
                    if (App.downargs != null && downloadDlg == null)
                    {
                        downloadDlg = new DownloadDlg();
                        downloadDlg.ShowDialog();
                        downloadDlg = null;
                    }
                }));

                // Removing the name means that a later download with the same suggested name opens
                // the dialog again.
                downloadList.RemoveAll(s => { if (s == e.DownloadItem.SuggestedFileName) { return true; } return false; });
            } else if (e.DownloadItem.IsCanceled)
            {
                downloadList.RemoveAll(s => { if (s == e.DownloadItem.SuggestedFileName) { return true; } return false; });
                this.Dispatcher.BeginInvoke(new Action(() => {
                    btnShowDownload.Visibility = System.Windows.Visibility.Collapsed;
                }));
            } else if (e.DownloadItem.IsInProgress)
            {
                // The first progress update for a file name records it and opens the dialog once.
                // Later progress updates for the same name find it in the list and do nothing.
                string fileName = e.DownloadItem.SuggestedFileName;
                var list = downloadList.FindAll(s => { if (s == fileName) { return true; } return false; });
                if (list.Count == 0)
                {
                    downloadList.Add(fileName);
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        if (App.downargs != null && downloadDlg == null)
                        {
                            downloadDlg = new DownloadDlg();
                            downloadDlg.ShowDialog();
                            downloadDlg = null;
                        }
                    }
                    ));
                }
            }
        }

        private void M_WebView_LoadError(object sender, LoadErrorEventArgs e)
        {
            LoggingService.DebugFormatted("M_WebView_LoadError-ErrorCode:{0},ErrorText:{1},FailedUrl:{2}", e.ErrorCode, e.ErrorText, e.FailedUrl);
            if (e.ErrorCode.ToString().Equals("Aborted") && e.FailedUrl.Equals(string.Format("http://127.0.0.1:{0}/", UdpPort)))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    ButtonRefresh_Click(null, null);
                }));
            }
        }

        private void M_WebView_LoadStart(object sender, LoadStartEventArgs e)
        {
            LoggingService.DebugFormatted("M_WebView_LoadStart:{0}",m_WebView.Browser.GetMainFrame().Url);
        }

       
        /// <summary>
        /// Reloads the page when the browser reports it was created while not loading.
        /// </summary>
        void m_WebView_BrowserCreated(object sender, EventArgs e)
        {
            string url = m_WebView.Browser.GetMainFrame().Url;
            LoggingService.Debug(string.Format("BrowserCreated:{0},{1}", m_WebView.Browser.IsLoading, url));
            if (!m_WebView.Browser.IsLoading)
            {
                m_WebView.Browser.Reload();
            }
        }

        /// <summary>
        /// Runs OnLoadCompleted on the UI thread once loading has stopped, the page is not
        /// about:blank and no login script has run yet. OnLoadCompleted sets m_LoginOnWeb, so later
        /// state changes skip it.
        /// </summary>
        private void M_WebView_LoadingStateChange(object sender, LoadingStateChangeEventArgs e)
        {
            string url = m_WebView.Browser.GetMainFrame().Url;
            LoggingService.Debug(string.Format("LoadingStateChange:{0},{1},{2}", m_LoginOnWeb, m_WebView.Browser.IsLoading, url));
            try
            {
                if (!m_LoginOnWeb && !m_WebView.Browser.IsLoading && !BLANK_URL.Equals(url))
                {
                    Dispatcher.Invoke(new Action(this.OnLoadCompleted));
                }
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex);
            }
        }

        /// <summary>
        /// Counts processes with this process's name but a different Id. The count goes up only
        /// when the path comparison inside the loop matches.
        /// </summary>
        private static int RunningIntance()
        {
            int count = 0;
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                if (process.Id != current.Id)
                {   //Ensure that the intance found isn't the current process
                    if (Assembly.GetExecutingAssembly().Location.Replace("/", "//") == current.MainModule.FileName)
                    {
                        //There is another instance of this project running!
                        count++;
                    }
                }
            }
            return count;
        }

        private void m_WebView_TitleChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(SetUIStatus));
        }

        void contextMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetUIStatus();
        }
        /// <summary>
        /// The checks run in order: an account switch or a menu exit lets the close go ahead; an
        /// open voice-message dialog is brought forward; otherwise the user's close mode decides
        /// whether to hide or exit. Any case that falls through cancels the close.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LoggingService.Debug("into MainWindow_Closing");
            if (IsSwichAccout)
            {
                App.IsMainWindowOpen = false;
                IsSwichAccout = false;
                return;
            }
            if (IsMenuExit)
            {
                return;
            }
            try
            {
                if (App.VmsgDlg != null)
                {
                    App.VmsgDlg.Activate();
                    return;
                }
            } catch (Exception ex)
            {
                LoggingService.Debug(ex);
            }
            // An empty Close_Remember means no choice has been remembered, so the close dialog
            // asks the user and leaves its answer in the user's Close_* fields.
            if (App.User.Close_Remember.Equals(""))
            {
                CloseDlg form = new CloseDlg();
                form.ShowDialog();
                if (App.User.Close_ClickOK.Equals("Y") && App.User.Close_Mode.Equals("Min"))
                {
                    // Close_ClickOK is reset so the next close reads a fresh answer from the
                    // dialog.
                    App.User.Close_ClickOK = "N";
                    e.Cancel = true;
                    this.Hide();
                    App.IsMainWindowOpen = false;
                    return;
                } else if (App.User.Close_ClickOK.Equals("Y") && App.User.Close_Mode.Equals("Exit"))
                {
                    App.User.Close_ClickOK = "";
                    // When the user did not ask for the choice to be remembered, the mode is
                    // cleared so the next close asks again.
                    if (!App.User.Close_Remember.Equals("Y"))
                        App.User.Close_Mode = "";
                    App.Config.SaveUserList();

                    Thread.Sleep(10);
                    LoggingService.Debug("Shutdown: 4444444444444444444444444444444");
                    notifyIcon.Dispose();
                    // Runs the page teardown script, hides the window and waits 500 ms. Then every
                    // process with this process's name is killed, the current one included, which
                    // ends the application without a normal WPF shutdown.
                    ExecuteJavaScript();
                    Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                    foreach (Process process in processes)
                    {
                        LoggingService.Debug(string.Format("exit mainwindow process {0} killed!", process.Id));
                        process.Kill();
                    }
                    return;
                }
            } else if (App.User.Close_Remember.Equals("Y"))
            {
                LoggingService.Debug("MainWindow_Closing");
                // A remembered choice is applied with no dialog: "Min" hides to the tray, "Exit"
                // saves the user list and kills the processes.
                if (App.User.Close_Mode.Equals("Min"))
                {
                    e.Cancel = true;
                    this.Hide();
                    App.IsMainWindowOpen = false;
                    return;
                } else if (App.User.Close_Mode.Equals("Exit"))
                {
                    App.Config.SaveUserList();
                    Thread.Sleep(10);
                    LoggingService.Debug("Shutdown: 33333333333333333333333");
                    notifyIcon.Dispose();
                    ExecuteJavaScript();
                    Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                    foreach (Process process in processes)
                    {
                        LoggingService.Debug(string.Format("record exit mainwindow process {0} killed!", process.Id));
                        process.Kill();
                    }
                    return;
                }
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Stops the polling loops, closes the notice dialog, disposes the tray icon, runs the
        /// teardown script and disposes the browser. It also activates the voice-message dialog if
        /// one is open.
        /// </summary>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            LoggingService.Debug("App_Exit");
            IsCheckUpdate = false;

          
            if(m_ConfigDlg != null)
            {
                m_ConfigDlg.Close();
            }
            notifyIcon.Dispose();
            ExecuteJavaScript();
            if (m_WebView != null)
                m_WebView.Dispose();
            try
            {
                if (App.VmsgDlg != null)
                {
                    App.VmsgDlg.Activate();
                }
            }
            catch (Exception ex)
            {
                LoggingService.Debug(ex);
            }
        }

        /// <summary>
        /// Runs the teardown script, asks WPF to shut down and then forces the process to exit with
        /// code 0.
        /// </summary>
        private void OnShutdown(string msg)
        {
            Thread.Sleep(10);
            LoggingService.Debug("Shutdown: 11111111111");
            notifyIcon.Dispose();
            ExecuteJavaScript();
            Application.Current.Shutdown();
            Environment.Exit(0);
        }
        /// <summary>
        /// Only one player dialog is kept: any previous one is closed before a new one is built
        /// from the flag and message.
        /// </summary>
        private void OnShowPlayer(int flag,string msg)
        {
            if (mPlayerDlg != null)
                mPlayerDlg.Close();
            mPlayerDlg = new MusicPlayerDlg(flag,msg);
            mPlayerDlg.Show();
        }

        private void OnShowAbout(string msg)
        {
            ShowAboutDlg();
        }

        /// <summary>
        /// Called when the agent reports the operator. It puts the message into the strRemd61 text
        /// and moves the UI into its logged-in state, as OnLoadCompleted does, but without
        /// injecting the login script. Setting m_LoginOnWeb stops a later load from injecting it.
        /// </summary>
        private void OnShowOp(string msg)
        {
            txtphone.Text = string.Format(Application.Current.FindResource("strRemd61").ToString(), msg);
            txtdialMethod.Text = App.DialRule;
            // The language switch is hidden once a login has happened, because switching restarts
            // the application.
            btnLangSet.Visibility = System.Windows.Visibility.Collapsed;
            SwitchAccountHandler.First_ChangeStatusIcon(SeatStatus.Online);
            App.User.IsLogin = true;
            App.Isjsexe = true;
            m_LoginOnWeb = true;
            mnuNoticeConfig.Visibility = System.Windows.Visibility.Visible;
            if (!App.User.UserId.Equals("admin"))
                ChangeSwitchSeatMenuVisible(System.Windows.Visibility.Visible);
            else
                mnuSwitchSeatOffline.Visibility = System.Windows.Visibility.Visible;

            if (App.isFlickerIcon)
                App.GetService<IAgentService>().ReadOrderMsg();


            if (App.User.UserId.Equals("admin"))
            {
                Title = string.Format(Application.Current.FindResource("strAppName").ToString());
                notifyIcon.ToolTipText = string.Format(Application.Current.FindResource("strAppName").ToString());
                mnuCheckMccsUpdate.Visibility = System.Windows.Visibility.Collapsed;
                txtAdmintitle.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Title = string.Format(Application.Current.FindResource("strAppName").ToString() + "- {0}", App.User.Accounter);
                notifyIcon.ToolTipText = string.Format(Application.Current.FindResource("strAppName").ToString() + "- {0}", App.User.Accounter);
            }
        }

        /// <summary>
        /// The message is run as script in the page's main frame exactly as received.
        /// </summary>
        private void OnDoScript(string msg)
        {
            string script = msg;
            LoggingService.Debug(script);
            m_WebView.Browser.GetMainFrame().ExecuteJavaScript(script, "", 1);
        }

        private void OnSend2Mccs(string msg)
        {
            // The message is escaped so it stays a single-quoted JavaScript literal. For example,
            // it's becomes send('it\'s');.
            string script = string.Format("send('{0}');",EscapeJs(msg));
            LoggingService.Debug(script);
            m_WebView.Browser.GetMainFrame().ExecuteJavaScript(script, "", 1);
        }

        /// <summary>
        /// Backslashes are doubled first, so the escapes added for quotes and line breaks are not
        /// escaped again. For example, a\b'c plus a newline becomes a\\b\'c\n. Null or empty input
        /// is returned unchanged.
        /// </summary>
        internal static string EscapeJs(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// If the upgrade dialog returns true, the tray icon is disposed and a new instance is
        /// started before the current process is killed.
        /// </summary>
        private void OnUpgradeWeb(string msg)
        {
            UpgradeWebDlg upgradeWebDlg = new UpgradeWebDlg(msg);
            bool res = upgradeWebDlg.ShowDialog().GetValueOrDefault();
            if (res)
            {
                notifyIcon.Dispose();
                System.Windows.Forms.Application.Restart();
                Process.GetCurrentProcess().Kill();
            }
        }

        private void clientAutoLogin()
        {
            // Server address, account and password are escaped into single-quoted arguments. The
            // remember-password flag is sent as "1" or "0". The log line below masks the password
            // as ***.
            string script = string.Format("clientAutoLogin('{0}','{1}','{2}','{3}');", EscapeJs(App.User.ServerAddr), EscapeJs(App.User.Accounter), EscapeJs(App.User.Password), App.User.IsRemberPwd?"1":"0");
            LoggingService.Debug(string.Format("clientAutoLogin('{0}','{1}','***','{2}');", App.User.ServerAddr, App.User.Accounter, App.User.IsRemberPwd?"1":"0"));
            m_WebView.Browser.GetMainFrame().ExecuteJavaScript(script, "", 1);
        }

        void MainWindow_MessageEventReceived(object sender, MessageEventArgs e)
        {
            // BeginInvoke queues ProcessMessage on the UI thread without waiting for it, so the
            // raising service thread is never blocked.
            this.Dispatcher.BeginInvoke(new Action<MessageEvent>(App.GetService<IMsgEventService>().ProcessMessage), e.MessageEvent);
        }

        /// <summary>
        /// An open voice-message dialog aborts the exit and is brought forward instead. Otherwise
        /// the user list is saved, IsMenuExit is set so any Closing event returns early, and every
        /// process with this name is killed after the teardown script.
        /// </summary>
        void OnMenuExit(object s, RoutedEventArgs e)
        {
            try
            {
                if (App.VmsgDlg != null)
                {
                    App.VmsgDlg.Activate();
                    return;
                }
            }
            catch (Exception ex)
            {
                LoggingService.Debug(ex);
            }
            if (m_ConfigDlg !=null)
            {
                m_ConfigDlg.Close();
            }
            App.Config.SaveUserList();
            Thread.Sleep(10);
            IsMenuExit = true;
            LoggingService.Debug("Shutdown: 11111111111111111111111111111");
            notifyIcon.Dispose();
            ExecuteJavaScript();
            Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            foreach (Process process in processes)
            {
                LoggingService.Debug(string.Format("menu exit mainwindow process {0} killed!", process.Id));
                process.Kill();
            }
        }

        void OnMenuAbout(object s, RoutedEventArgs e)
        {
            ShowAboutDlg();
        }

        /// <summary>
        /// IsOpenAboutDlg blocks a second About dialog while one is open. If the software version
        /// is still unknown after login, it requests the version and waits 1 second on this thread,
        /// then up to 2 more. That gives the agent's reply time to update App.swver.
        /// </summary>
        private void ShowAboutDlg()
        {
            if (IsOpenAboutDlg)
                return;

            verDlg = new VersionDlg();
            verDlg.Title = Application.Current.FindResource("strAbout").ToString();
            if (App.User.IsLogin)
            {
                if (App.swver == Application.Current.FindResource("strUnknow").ToString())
                {
                    App.GetService<IAgentService>().ReadVersion();
                    System.Threading.Thread.Sleep(1000);
                    if (App.swver == Application.Current.FindResource("strUnknow").ToString())
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                }

                // The left column holds five labels from resources. Message2 below holds the
                // matching values: the hard-coded client version, then the software, database,
                // phone book and web versions.
                verDlg.Message = string.Format("{0}\n{1}\n{2}\n{3}\n{4}",
                    Application.Current.FindResource("strVersion0").ToString(),
                    Application.Current.FindResource("strVersion1").ToString(),
                    Application.Current.FindResource("strVersion2").ToString(),
                    Application.Current.FindResource("strVersion3").ToString(),
                    Application.Current.FindResource("strVersion4").ToString()
                    );
                if (App.Config.Culture.Equals("en-US"))
                {
                    // The en-US layout puts an extra blank line before the fourth value, which the
                    // other culture's layout does not.
                    verDlg.Message2 = string.Format("{0}\n{1}\n{2}\n\n{3}\n{4}",
                    "2.0.0.25",
                    App.swver,
                    App.dbver,
                    App.telebookver,
                    App.webversion);

                } else
                {
                    verDlg.Message2 = string.Format("{0}\n{1}\n{2}\n{3}\n{4}",
                    "2.0.0.25",
                    App.swver,
                    App.dbver,
                    App.telebookver,
                    App.webversion);
                }
                
            }
            else
            {
                // Before login, only the client version line is shown.
                verDlg.Message = string.Format(Application.Current.FindResource("strVersion0").ToString());
                verDlg.Message2 = "2.0.0.25";
            }
            IsOpenAboutDlg = true;
            verDlg.ShowDialog();
            IsOpenAboutDlg = false;
            verDlg = null;
        }

        private void SetUIStatus()
        {

            Title = string.Format(Application.Current.FindResource("strAppName").ToString() + "- {0}", App.User.Accounter);
        }

        void OnContextMenuOpening(object s, ContextMenuEventArgs e)
        {
            SetUIStatus();
        }

        void mnuShowHide_Click(object sender, RoutedEventArgs e)
        {
            SwitchWindowVisible();
        }

        /// <summary>
        /// Admin users do not get the missed-call option. Both admin and other users get the USB
        /// alarm option.
        /// </summary>
        void mnuNoticeConfig_Click(object sender, RoutedEventArgs e)
        {
            if (IsOpenNoticeConfigDlg)
            {
                m_ConfigDlg.Activate();
                return;
            }
            m_ConfigDlg = new NoticeConfigDlg();

            if (App.User.UserId.Equals("admin"))
            {
                m_ConfigDlg.checkCallMiss.Visibility = System.Windows.Visibility.Collapsed;
                m_ConfigDlg.checkUSBAlarm.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                m_ConfigDlg.checkCallMiss.Visibility = System.Windows.Visibility.Visible;
                m_ConfigDlg.checkUSBAlarm.Visibility = System.Windows.Visibility.Visible;
            }
            IsOpenNoticeConfigDlg = true;
            m_ConfigDlg.ShowDialog();
            IsOpenNoticeConfigDlg = false;
        }

        /// <summary>
        /// Toggles the window between hidden and restored through the popup service.
        /// App.IsMainWindowOpen is set only on restore.
        /// </summary>
        private void SwitchWindowVisible()
        {
            if (this.IsVisible)
            {
                this.Hide();
            }
            else
            {
                App.GetService<IPopupService>().RestoreMainWindow();
                App.IsMainWindowOpen = true;
            }
            SetUIStatus();
        }

        /// <summary>
        /// A tray left-click always restores the window. bmainopen tells a reconnect's
        /// OnLoadCompleted that the user has already restored it.
        /// </summary>
        void notifyIcon_TrayLeftMouseUp(object sender, RoutedEventArgs e)
        {
            if (!bwaitclear && !this.IsVisible)
            {
                LoggingService.Debug("recovery");
            }

            App.GetService<IPopupService>().RestoreMainWindow();
            App.IsMainWindowOpen = true;
            bmainopen = true;
        }

        /// <summary>
        /// Shows the wait overlay and starts the animation with 30 repeats. If nothing stops it
        /// before then, m_WaitLoadStoryboard_Completed treats the load as failed.
        /// </summary>
        private void ShowLoadWebView()
        {
            LoggingService.Debug("WaitLoadStoryboard.start");
            WaitLoadHtml.Visibility = System.Windows.Visibility.Visible;
            m_WaitLoadStoryboard.RepeatBehavior = new RepeatBehavior(30);
            m_WaitLoadStoryboard.Begin();
            bwaitclear = true;
        }

        /// <summary>
        /// Collapsing and then showing the seat menu recomputes which entries are visible under the
        /// current seat status.
        /// </summary>
        void OnStatusChanged(object sender, EventArgs e)
        {
            ChangeSwitchSeatMenuVisible(System.Windows.Visibility.Collapsed);
            ChangeSwitchSeatMenuVisible(System.Windows.Visibility.Visible);
        }
        private void Closenotifyicon(string str)
        {
            notifyIcon.Dispose();
        }
        /// <summary>
        /// "0" enables the browser control; any other value disables it.
        /// </summary>
        private void CloseWebBrowser(string str)
        {
            LoggingService.Debug(" CloseWebBrowser");
            if(str.Equals("0"))
            {
                this.cefWebBrowser.IsEnabled = true;

            } else
            {
                this.cefWebBrowser.IsEnabled = false;
            }
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoggingService.Debug("MainWindow_Loaded");

            Activate();
        }

        void MainWindow_MainWindowRestored(object sender, EventArgs e)
        {
            App.IsMainWindowOpen = true;
        }

        private void setVersion()
        {
            // Replaces the vvv placeholder with the hard-coded client version and writes it as a
            // clientVer attribute on the page body, using the page's $ function.
            string script = "$('body').attr(\"clientVer\",'vvv');";
            script = script.Replace("vvv", "2.0.0.25");
            m_WebView.Browser.GetMainFrame().ExecuteJavaScript(script, "", 1);
        }

        /// <summary>
        /// Runs on every load end. It stamps the version, queues hiding of the wait overlay, and
        /// marks WebRTC as loaded when the URL contains the RTC server, which ends LoadHomeUrl's
        /// wait.
        /// </summary>
        private void m_WebView_LoadEnd(object sender, LoadEndEventArgs e)
        {
            string url = m_WebView.Browser.GetMainFrame().Url;
            LoggingService.Debug(string.Format("m_WebView_LoadEnd:{0},{1},{2}", m_LoginOnWeb, m_WebView.Browser.IsLoading, url));

            setVersion();

            this.Dispatcher.BeginInvoke(setWaitVisibility2);

            try
            {
                if (!string.IsNullOrWhiteSpace(App.rtcServer) && url.Contains(App.rtcServer))
                {
                    isWebrtcdone = true;
                }
                // Applies only to local start-page loads before login. The /en page also matches,
                // because its URL contains the root URL with its trailing slash.
                if (!m_LoginOnWeb && !BLANK_URL.Equals(url) && !url.Contains("text/html,chromewebdata") && !url.Equals(BLANK_URL) && url.Contains(string.Format("http://127.0.0.1:{0}/",UdpPort)))
                {
                         // Auto-login runs once: the flag is cleared before the call, so later
                         // loads skip it.
                         if (App.User.AutoLogin)
                            {
                                Thread.Sleep(500);
                                App.User.AutoLogin = false;
                                clientAutoLogin();
                            }
                            else if (String.Compare("(2019-10-29)", App.Config.LastVersionDate, true) > 0)
                            {
                                Thread.Sleep(500);
                                
                                App.Config.LastVersionDate = "(2019-10-29)";
                                string script2 = "loginHelpShow();";
                                LoggingService.Debug(script2);
                                m_WebView.Browser.GetMainFrame().ExecuteJavaScript(script2, "", 1);
                            }
                        
                    }
                }
            catch (Exception ex)
            {
                LoggingService.Error(ex);
            }

        }

        /// <summary>
        /// Every exit and restart path calls this before disposing or killing. It runs the page's
        /// teardown call, hides the window and blocks for 500 ms so the page has time to react.
        /// </summary>
        private void ExecuteJavaScript()
        {
            string script = "janus.destroy(); ";
            LoggingService.Debug(script);
            m_WebView.Browser.GetMainFrame().ExecuteJavaScript(script, "", 1);
            Hide();
            Thread.Sleep(500);
        }


        /// <summary>
        /// On a reconnect, it restores the window only when the login window was open and the user
        /// has not already restored it from the tray. bmainopen is consumed either way.
        /// </summary>
        private void OnLoadCompleted()
        {
            if (App.IsReConnect)
            {
                if (App.bloginopen)
                {
                    if (!bwaitclear)
                        LoggingService.Debug("reconnect");
                    if (bmainopen)
                    {
                        bmainopen = false;
                    }
                    else
                    {
                        LoggingService.Debug("recon-restore");
                        App.GetService<IPopupService>().RestoreMainWindow();
                        App.IsMainWindowOpen = true;
                    }
                    App.bloginopen = false;
                }
                App.IsReConnect = false;
            }

            LoggingService.Debug(string.Format("js,IsLoading:{0}", m_WebView.Browser.IsLoading));
            // User id, passwords and SIP account are escaped. Callback flag, ports and the RTC
            // server go in as they are, and {webrtc} becomes lowercase "true" or "false". The
            // unfilled template is logged so the filled-in password never reaches the log.
            string script = m_LoginScript.Replace("{uid}", EscapeJs(App.User.UserId)).
                            Replace("{pwd}", EscapeJs(App.User.Password)).
                            Replace("{cflag}", App.CallBackFlag).
                            Replace("{wsport}", App.User.WSPort.ToString()).
                            Replace("{sipAcc}", EscapeJs(App.User.Accounter)).
                            Replace("{sipPass}", EscapeJs(App.User.sipPass)).
                            Replace("{sipPort}", App.User.sipPort).
                            Replace("{webrtc}", App.isuseWebrtc.ToString().ToLower()).
                            Replace("{rtcServer}", App.rtcServer);
            LoggingService.Debug(m_LoginScript);
            m_WebView.Browser.GetMainFrame().ExecuteJavaScript(script, "", 1);
            App.Isjsexe = true;
            m_LoginOnWeb = true;
            // The callback flag is reset to "0" once it has been sent, so later injections send
            // "0".
            App.CallBackFlag = "0";
            mnuNoticeConfig.Visibility = System.Windows.Visibility.Visible;
            App.Config.LoadUserList();
            if (!App.User.UserId.Equals("admin"))
                ChangeSwitchSeatMenuVisible(System.Windows.Visibility.Visible);
            else
                mnuSwitchSeatOffline.Visibility = System.Windows.Visibility.Visible;

            if (App.isFlickerIcon)
                App.GetService<IAgentService>().ReadOrderMsg();
        }

        /// <summary>
        /// Before login, all four seat entries follow the requested visibility. After login,
        /// Offline is always visible. Online and No-Disturb are hidden while the seat is not
        /// registered or busy; otherwise they follow the request, and No-Disturb is shown only to
        /// non-operators and only when NoDiscurbAllow is not "0".
        /// </summary>
        private void ChangeSwitchSeatMenuVisible(Visibility Switch)
        {
            if (m_LoginOnWeb)
            {
                mnuSwitchSeatOffline.Visibility = System.Windows.Visibility.Visible;
                if (App.GetService<IAgentService>().SeatStatus.Equals(SeatStatus.Not_register) || App.GetService<IAgentService>().SeatStatus.Equals(SeatStatus.Busy))
                {
                    mnuSwitchSeatOnline.Visibility = System.Windows.Visibility.Collapsed;
                    mnuSwitchSeatNoDisturb.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    mnuSwitchSeatOnline.Visibility = Switch;
                    if(!App.IsOperatort)
                        mnuSwitchSeatNoDisturb.Visibility = Switch;

                    if (App.GetService<IAgentService>().NoDiscurbAllow.Equals("0"))
                        mnuSwitchSeatNoDisturb.Visibility = System.Windows.Visibility.Collapsed;
                }
                Separator.Visibility = Switch;
            }
            else
            {
                mnuSwitchSeatOffline.Visibility = Switch;
                mnuSwitchSeatOnline.Visibility = Switch;
                mnuSwitchSeatNoDisturb.Visibility = Switch;
                Separator.Visibility = Switch;
            }
        }

        public string HomeUrl
        {
            get { return App.Config.HomeUrl2; }
        }

        /// <summary>
        /// Writes the same "app name- title" text to both the window title and the custom title
        /// bar.
        /// </summary>
        public void SetTitle(string title)
        {
            this.Title = string.Format(Application.Current.FindResource("strAppName").ToString() + "- {0}", title);
            this.TextBlockTitle.Text = string.Format(Application.Current.FindResource("strAppName").ToString() + "- {0}", title);
        }

        public void SetAddress(string address)
        {
            txtAddress.Text = address;
        }

        /// <summary>
        /// Hides the failure panel, restarts the wait animation and its timeout, and clears
        /// m_LoginOnWeb before reloading. The next completed load then injects the login script
        /// again.
        /// </summary>
        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadWebFail.Visibility = System.Windows.Visibility.Collapsed;
                ShowLoadWebView();
                m_WebView.Browser.StopLoad();
                m_LoginOnWeb = false;
                m_WebView.Browser.Reload();
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex);
            }

        }

        /// <summary>
        /// The menu item's Tag holds the target seat status string. Going offline runs the teardown
        /// script first. After the status change, it writes "1" to logs\wsclose.txt and sets
        /// IsSwichAccout so the following close is allowed.
        /// </summary>
        private void mnuSwitchSeat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string val = ((MenuItem)sender).Tag.ToString();
                if (val.Equals(SeatStatus.Offline))
                {
                    notifyIcon.Dispose();
                    ExecuteJavaScript();
                }
                SwitchAccountHandler.ChangeStatusIcon(val);
                App.GetService<IAgentService>().ChangeSeatStatus(val);
                LoggingService.Debug(val);
                if (val.Equals(SeatStatus.Offline))
                {
                    IsSwichAccout = true;
                    LoggingService.Debug("switch seat, app restart!");
                    StreamWriter writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "\\logs\\wsclose.txt");
                    writer.Write("1");
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                MsgBoxService.ShowWarning(ex.Message);
                LoggingService.Error(ex);
            }
        }

        /// <summary>
        /// Pressing Enter loads the trimmed address bar text in the main frame.
        /// </summary>
        private void txtAddress_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string address = txtAddress.Text.Trim();
                m_WebView.Browser.GetMainFrame().LoadUrl(address);
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
                LoggingService.DebugFormatted("after dragMove current window height {0}, width {1}, top {2}, left {3}", this.Height, this.Width, this.Top, this.Left);
                // Once the user has dragged the window, Window_Activated no longer repositions it.
                isDragMoved = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnMinDlg_Click(object sender, RoutedEventArgs e)
        {
            // Minimising counts as the main window not being open.
            this.WindowState = System.Windows.WindowState.Minimized;
            App.IsMainWindowOpen = false;
        }

       
        bool isDragMoved = false;
        /// <summary>
        /// The first activation with the window at the screen's top or left edge, before any drag,
        /// shrinks it to 80% if that stays above 1024x768. The window is then offset by half the
        /// size change. For example, 1600x1000 becomes 1280x800 with Top 100 and Left 160. If it
        /// does not shrink, it stays at 0,0.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            LoggingService.DebugFormatted("Window_Activated current window height {0}, width {1}, top {2}, left {3}, isDragMoved {4}", this.Height, this.Width, this.Top, this.Left,isDragMoved);
            if (Top <= 0 || Left <= 0)
            {
                if (!isDragMoved)
                {
                    double height = this.Height;
                    double width = this.Width;
                    double coverheight = height * 80 / 100;
                    double coverwidth = width * 80 / 100;
                    if (coverheight > 768 && coverwidth > 1024)
                    {
                        this.Height = coverheight;
                        this.Width = coverwidth;
                        LoggingService.DebugFormatted("Window_Activated set window height {0}, width {1}", coverheight, coverwidth);
                    }
                    
                    WindowStartupLocation = WindowStartupLocation.Manual;
                    Top = (height - this.Height) / 2;
                    Left = (width - this.Width) / 2;
                    isDragMoved = true;
                }
            }
            // Gives keyboard focus to the browser and keeps the voice-message dialog above the
            // main window.
            this.cefWebBrowser.Focus();
            App.IsMainWindowOpen = true;
            try {
                if (App.VmsgDlg != null)
                {
                    App.VmsgDlg.Activate();
                }
            } catch (Exception ex)
            {
                LoggingService.Debug(ex);
            }
        }

        /// <summary>
        /// Runs on its own thread. Downloads version.xml and version.txt into the Update folder on
        /// a second thread and joins it, then posts a built-in Event message (attribute
        /// RecvEvents.Updata) to the UI thread. The same message handler as for server events then
        /// processes the update.
        /// </summary>
        private void UpdateTextRight()
        {
            try
            {
                if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + @"\Update"))
                {
                    Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + @"\Update");
                }

                Thread t = new Thread(new ThreadStart(() =>
                {
                    httpdownload.DeownloadFile(System.Windows.Forms.Application.StartupPath + "\\Update\\version.xml", "version.xml");
                    httpdownload.DeownloadFile(System.Windows.Forms.Application.StartupPath + "\\Update\\version.txt", "version.txt");
                })) { IsBackground = true };
                // CALL ON ANOTHER THREAD
                t.Start();//开始
                t.Join();//等待t1结束即版本文件下载完。再进行以下操作

                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<Event attribute=\"" + RecvEvents.Updata + "\">" + "</Event>");
                XmlNode root = doc.SelectSingleNode("/Event");
                if (root == null || root.Attributes == null) return;
                XmlAttribute familyAttr = root.Attributes["attribute"];
                MessageEvent evt = new MessageEvent((familyAttr == null) ? "" : familyAttr.Value, root);
                this.Dispatcher.BeginInvoke(new Action<MessageEvent>(App.GetService<IMsgEventService>().ProcessMessage), evt);
            }
            catch (Exception e)
            {
                LoggingService.Error(e);
            }
        }

        /// <summary>
        /// Follows the same download-then-dispatch pattern as UpdateTextRight, with mccsver.xml and
        /// the RecvEvents.UpgradeMccs event attribute.
        /// </summary>
        private void UpgradeMccsText()
        {
            try
            {
                if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + @"\Update"))
                {
                    Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + @"\Update");
                }

                Thread t = new Thread(new ThreadStart(() =>
                {
                    httpdownload.DeownloadFile(System.Windows.Forms.Application.StartupPath + "\\Update\\mccsver.xml", "mccsver.xml");
                })) { IsBackground = true };
                // CALL ON ANOTHER THREAD
                t.Start();//开始
                t.Join();//等待t1结束即版本文件下载完。再进行以下操作

                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<Event attribute=\"" + RecvEvents.UpgradeMccs + "\">" + "</Event>");
                XmlNode root = doc.SelectSingleNode("/Event");
                if (root == null || root.Attributes == null) return;
                XmlAttribute familyAttr = root.Attributes["attribute"];
                MessageEvent evt = new MessageEvent((familyAttr == null) ? "" : familyAttr.Value, root);
                this.Dispatcher.BeginInvoke(new Action<MessageEvent>(App.GetService<IMsgEventService>().ProcessMessage), evt);
            }
            catch (Exception e)
            {
                LoggingService.Error(e);
            }
        }

        private bool IsOpenAboutDlg = false;
        public void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (App.Config.Culture.Equals("zh-CN"))
                {
                    TextBlockTime.Text = DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss");
                } else
                {
                    TextBlockTime.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                
                // Fixed-width, zero-padded yyyy-MM-dd strings sort in date order, so a comparison
                // greater than zero means a new day has started since the stored date.
                string currDate = DateTime.Now.ToString("yyyy-MM-dd");
                if (String.Compare(currDate, App.Config.CurrentDate, true) > 0)
                {
                    intwarm++;
                    // About 20 seconds into a new day, the first prompt shows and today's date is
                    // stored, which stops the count until the next day. The counter is never
                    // reset, so this fires once per process. After that, a later day shows the
                    // second prompt each time the count reaches a multiple of 7500 ticks (125
                    // minutes).
                    if (intwarm == 20)
                    {
                        LoggingService.Debug(string.Format("CurrentDate:{0},{1}", App.Config.CurrentDate, currDate));
                        var warmDlg = new WarmPromptDlg(Application.Current.FindResource("strRemd40").ToString(), Application.Current.FindResource("strRemd41").ToString());
                        warmDlg.Show();
                        App.Config.CurrentDate = currDate;
                    } else
                    {
                        if (intwarm % 7500 == 0)
                        {
                            var warmDlg2 = new WarmPromptDlg(Application.Current.FindResource("strRemd42").ToString(), Application.Current.FindResource("strRemd43").ToString());
                            warmDlg2.Show();
                        }
                    }
                    
                }
            } catch (Exception ex)
            {
                LoggingService.Error(ex);
            }
              
        }
        /// <summary>
        /// Stops the wait animation before its 30 repeats end, hides the overlay and failure panel,
        /// and clears App.Isweblogindone so CheckUpdateThread stops queueing this.
        /// </summary>
        private void SetWaitLoadVisibility2()
        {
            m_WaitLoadStoryboard.Stop();
            WaitLoadHtml.Visibility = System.Windows.Visibility.Collapsed;
            LoadWebFail.Visibility = System.Windows.Visibility.Collapsed;
            bwaitclear = false;
            App.Isweblogindone = false;
        }
        /// <summary>
        /// Load timeout: stops loading, shows the failure panel and resets the login flags, so a
        /// refresh starts a clean login.
        /// </summary>
        private void m_WaitLoadStoryboard_Completed(object sender, EventArgs e)
        {
            LoggingService.Debug("timeout,WaitLoadStoryboard.stop");
            m_WaitLoadStoryboard.Stop();
            m_WebView.Browser.StopLoad();
            WaitLoadHtml.Visibility = System.Windows.Visibility.Collapsed;
            LoadWebFail.Visibility = System.Windows.Visibility.Visible;
            m_LoginOnWeb = false;
            bwaitclear = false;
            App.Isjsexe = false;
        }

        /// <summary>
        /// Each pass sleeps 100 ms. The first version check starts at pass 600 (about one minute).
        /// The counter is then set to 601, and later checks run whenever it reaches a multiple of
        /// 144000 (about four hours).
        /// </summary>
        private void CheckUpdateThread()
        {
            LoggingService.Debug("Into CheckUpdateThread");
            while (IsCheckUpdate)
            {
                nverup++;
                if (nverup == 600 || nverup % 144000 ==0)
                {
                    new Thread(UpdateTextRight) { IsBackground = true }.Start();
                    nverup = 601;
                }

                // While App.bshow is set, the wait overlay is left alone and 20 passes (about two
                // seconds) are counted before the flag is cleared.
                if (App.bshow)
                {
                    
                    nwait++;
                    if (nwait == 20)
                    {
                        nwait = 0;
                        App.bshow = false;
                    }
                }
                else
                {
                    // Once the page reports a finished web login while the overlay is still up,
                    // hiding it is queued on the UI thread.
                    if (bwaitclear && App.Isweblogindone)
                    {
                        LoggingService.Debug("weblogindone,WaitLoadStoryboard.stop");
                        this.Dispatcher.BeginInvoke(setWaitVisibility2);
                    }
                }
                System.Threading.Thread.Sleep(100);
            }
            LoggingService.Debug("out CheckUpdateThread");
        }

        private void mnuCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            // IsManCheckVer marks the check as started by the user for the code that handles the
            // update event.
            App.IsManCheckVer = true;
            new Thread(UpdateTextRight) { IsBackground = true }.Start();
        }

        private void mnuCheckMccsUpdate_Click(object sender, RoutedEventArgs e)
        {
            App.IsManCheckVer = true;
            new Thread(UpgradeMccsText) { IsBackground = true }.Start();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpDlg helpDlg = new HelpDlg();
            helpDlg.Show();
        }

        /// <summary>
        /// Binds UdpPort and joins the multicast group. Receive blocks, so a cleared IsCheckUpdate
        /// is only noticed after the next datagram. Only UTF-8 text that starts with the
        /// 14-character "CaldeTro-mccs:" prefix is shown, minus the prefix, in a prompt window.
        /// </summary>
        private void UDPReceiveData()
        {
            try
            {
                udpClient = new UdpClient(UdpPort);
                udpClient.JoinMulticastGroup(IPAddress.Parse("224.0.1.76"));

                udpClient.Ttl = 50;
                udpClient.EnableBroadcast = true;
                udpClient.MulticastLoopback = true;
                IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                LoggingService.Debug("into UDPReceiveData");
                while (IsCheckUpdate)
                {
                    //IPEndPoint object will allow us to read datagrams sent from any source.
                    byte[] receiveBytes = udpClient.Receive(ref remoteIpEndPoint);
                    string returnData = Encoding.UTF8.GetString(receiveBytes, 0, receiveBytes.Length);
                    LoggingService.Debug(string.Format("From[{0}]:{1}", remoteIpEndPoint, returnData));
                    if (!returnData.StartsWith("CaldeTro-mccs:"))
                    {
                        LoggingService.Debug("Message is ignored");
                        continue;
                    }
                    string sendMsg = returnData.Substring(14);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var warmDlg = new WarmPromptDlg("", sendMsg);
                        warmDlg.Show();
                    }));
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a failed bind or join, end the receiver. They are logged
                // on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoggingService.Error(ex);
                }));
            }
        }

        /// <summary>
        /// Sends the string as UTF-8 to the multicast group on UdpPort. The client is closed
        /// whether or not the send fails.
        /// </summary>
        private void SendToAll(string sendString)
        {
            UdpClient send_client = new UdpClient();
            send_client.EnableBroadcast = true;
            send_client.MulticastLoopback = true;
            send_client.Ttl = 50;
            IPEndPoint send_point = new IPEndPoint(IPAddress.Parse("224.0.1.76"), UdpPort);
            byte[] sendBuffer = Encoding.UTF8.GetBytes(sendString);
            try
            {
                send_client.Send(sendBuffer, sendBuffer.Length, send_point);
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex);
            }
            finally
            {
                send_client.Close();
            }
        }

        /// <summary>
        /// Returns the first non-empty physical address found among the network interfaces, as hex
        /// digits with no separators. Returns an empty string if no interface has one.
        /// </summary>
        public string GetMacAddress()
        {
            string macAddress = string.Empty;

            foreach(NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                macAddress = ni.GetPhysicalAddress().ToString();
                if (!string.IsNullOrEmpty(macAddress))
                    break;
            }

            return macAddress;
        }

        /// <summary>
        /// Writes a one-line CSV named from the server MAC, local MAC and today's date, with colons
        /// removed. The line holds a timestamp, the version strings, the current account and every
        /// saved account. The file is uploaded into a folder named by the date. After 5 seconds the
        /// local file is deleted, and delete errors are ignored.
        /// </summary>
        public void FtpUpFile()
        {
            string destFileName = "";
            try
            {
                string macAddress = GetMacAddress();
                string curDate = DateTime.Now.ToString("yyyyMMdd");
                destFileName = string.Format("{0}_{1}_{2}.csv", App.User.ServerMac, macAddress, curDate);
                destFileName = destFileName.Replace(":", "");
                var stringBulder = new StringBuilder();
                stringBulder.AppendFormat("{0},{1},{2},{3},{4},{5},{6}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "2.0.0.25", App.swver, App.webversion, App.dbver, App.telebookver, App.User.Accounter);
                foreach (RalroRa.Model.User item in App.Config.UserList)
                {
                    stringBulder.AppendFormat(",{0}",item.Accounter);
                }

                var destFStream = new System.IO.StreamWriter(AppDomain.CurrentDomain.BaseDirectory + destFileName, false, Encoding.UTF8);
                destFStream.WriteLine(stringBulder);
                destFStream.Close();
                Thread.Sleep(100);
                string host = "ftp.upload.example:21";
                string pathOnFtp = "RalroRa/Client";
                string user = "<FTP_USER>";
                string pass = "<FTP_PASSWORD>";

                FTPHelper ftpHelper = new FTPHelper(host, pathOnFtp, user, pass);
                ftpHelper.MakeDir(curDate);
                ftpHelper.GotoDirectory(curDate, false);

                ftpHelper.Upload(AppDomain.CurrentDomain.BaseDirectory + destFileName);

            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoggingService.Error(ex);
                }));
            }
            Thread.Sleep(5000);
            try
            {
                System.IO.File.Delete(AppDomain.CurrentDomain.BaseDirectory + destFileName);
            }
            catch { }
        }

        private void test1_Click(object sender, RoutedEventArgs e)
        {
            // Builds an MccsHistory event and feeds it to OnRecvMsg as if it had come from the
            // page.
            string sendMsg = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n" +
                           "<Event attribute=\"MccsHistory\">\n" +
                           "</Event>";
            App.GetService<IAgentService>().OnRecvMsg(sendMsg);
        }

        /// <summary>
        /// Touch manipulation is limited to scaling and handled here, so pinch gestures reach
        /// Window_ManipulationDelta.
        /// </summary>
        private void Window_ManipulationStarting(object sender, System.Windows.Input.ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = this;
            e.Mode = System.Windows.Input.ManipulationModes.Scale;
            e.Handled = true;
        }

        private void Window_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            double fzoom;
            // The X and Y scale factors sum to 2 when there is no change. The zoom level grows by
            // (sum-2)*10+1: a pinch of 1.05 on both axes adds 2, and no change adds 1. The result
            // is kept within -5 to 5; exactly 5 or -5 matches no branch and leaves the zoom as it
            // was.
            double ndvalue = e.DeltaManipulation.Scale.X + e.DeltaManipulation.Scale.Y;
            LoggingService.Debug(string.Format("Scale:{0},{1}", e.DeltaManipulation.Scale.X, e.DeltaManipulation.Scale.Y));
            fzoom = cefWebBrowser.Browser.GetHost().GetZoomLevel();
            fzoom += (ndvalue - 2) * 10+1;
            LoggingService.Debug(string.Format("ndsize:{0}", fzoom));
            if (fzoom < 5 && fzoom > -5)
            {
                cefWebBrowser.Browser.GetHost().SetZoomLevel(fzoom);
            } else if (fzoom > 5)
            {
                fzoom = 5;
                cefWebBrowser.Browser.GetHost().SetZoomLevel(fzoom);
            } else if (fzoom < -5)
            {
                fzoom = -5;
                cefWebBrowser.Browser.GetHost().SetZoomLevel(fzoom);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Always switches to Offline. It runs the same steps as the offline case of the seat menu,
        /// with the teardown before the status change and the wsclose.txt marker after it.
        /// </summary>
        private void SwitchSeat_Click(object sender, RoutedEventArgs e)
        {
            string val = SeatStatus.Offline;
            notifyIcon.Dispose();
            ExecuteJavaScript();
            SwitchAccountHandler.ChangeStatusIcon(val);
            App.GetService<IAgentService>().ChangeSeatStatus(val);
            LoggingService.Debug(val);
            if (val.Equals(SeatStatus.Offline))
            {
                IsSwichAccout = true;
                LoggingService.Debug("switch seat, app restart!");
                StreamWriter writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "\\logs\\wsclose.txt");
                writer.Write("1");
                writer.Flush();
                writer.Close();
            }
        }

        private void btnShowDownload_Click(object sender, RoutedEventArgs e)
        {
            // Opens the download dialog only when there is a pending item and no dialog is already
            // open, then hides the button.
            if (App.downargs != null && downloadDlg == null)
            {
                downloadDlg = new DownloadDlg();
                downloadDlg.ShowDialog();
                downloadDlg = null;
            }
            btnShowDownload.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btnLangSet_Click(object sender, RoutedEventArgs e)
        {
            // Switches the culture to the other language, then restarts the application so the new
            // start page and resources are used.
            if (!App.Config.Culture.Equals("zh-CN"))
            {
                btnLangSet.Content = "EN";
                App.Config.Culture = "zh-CN";
            }
            else
            {
                btnLangSet.Content = "中";
                App.Config.Culture = "en-US";
            }
            notifyIcon.Dispose();
            ExecuteJavaScript();
            Thread.Sleep(20);
            System.Windows.Forms.Application.Restart();
            Process.GetCurrentProcess().Kill();
        }

        private void btnMaxDlg_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between maximised and normal, updating the button glyph and tooltip to match
            // the new state.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
                this.imageMax.Text = "\xE62B";
                this.btnMaxDlg.ToolTip = Application.Current.FindResource("strMaximize").ToString();
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Maximized;
                this.imageMax.Text = "\xE690";
                this.btnMaxDlg.ToolTip = Application.Current.FindResource("strRestore").ToString();
            }
        }
    }
}
