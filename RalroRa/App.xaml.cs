using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Hex.Common;
using RalroRa.Model;
using Xilium.CefGlue;

namespace RalroRa
{
    /// <summary>
    /// The application: global state shared by the windows, services and message handlers.
    /// </summary>
    public partial class App : Application
    {
        private static readonly List<object> m_Services = new List<object>();

        internal static AppConfig Config { get; set; }

        /// <summary>
        /// 当前登录用户
        /// </summary>
        public static User User { get; set; }

        public static ServerIpAddr ServerIpAddr { get; set; }

        /// <summary>
        /// 可转接的坐席列表
        /// </summary>
        public static AccountListMessage AccountListMsg { get; set; }

        public static ObservableCollection<Account> Accounts { get; set; }

        /// <summary>
        /// 多通路弹屏的来电
        /// </summary>
        public static ObservableCollection<GroupPopMessage> GroupList { get; set; }

        public static GroupPop groupPop { get; set; }

        /// <summary>
        /// The message box open at the moment, or null.
        /// </summary>
        public static MessageDlg VmsgDlg { get; set; }

        public static DownloadItem downargs { get; set; }

        public static CefDownloadItemCallback callback { get; set; }

        /// <summary>
        /// The server's "lang" from LoginDone; AppConfig.HomeUrl2 picks the login page by it.
        /// </summary>
        public static int mccslang;

        public static string CallBackFlag { get; set; }
        public static string rtcServer { get; set; }
        public static string swver { get; set; }
        public static string dbver { get; set; }
        public static string telebookver { get; set; }
        public static string webversion { get; set; }
        public static string operatornum { get; set; }
        public static string LoginIP { get; set; }
        public static string DialRule { get; set; }

        public static bool IsMainWindowOpen { get; set; }
        public static bool IsManCheckVer { get; set; }
        public static bool IsMccsNew { get; set; }
        public static bool IsCheckVerOpenVmsgDlg { get; set; }
        public static bool isuseWebrtc { get; set; }
        public static bool isFlickerIcon { get; set; }
        public static bool IsReConnect { get; set; }
        public static bool bshow { get; set; }
        public static bool Isjsexe { get; set; }
        public static bool IsOpenUSB { get; set; }
        public static bool IsAlarmEnv { get; set; }
        public static bool bloginopen { get; set; }
        public static bool NeedBackupDB { get; set; }
        public static bool Isweblogindone { get; set; }
        public static bool IsOperatort { get; set; }
        public static bool IsOpenCheckVerDlg { get; set; }
        public static bool ShowmccsHistory { get; set; }

        /// <summary>
        /// Runs before the StartupUri window (MainWindow) is built, which reads all of this.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            User = new User();
            ServerIpAddr = new ServerIpAddr();
            Config = new AppConfig();
            Config.LoadUserList();
            AccountListMsg = new AccountListMessage();
            Accounts = new ObservableCollection<Account>();
            GroupList = new ObservableCollection<GroupPopMessage>();

            string lang = Config.Culture.Equals("zh-CN") ? "zh-CN" : "en-US";
            if (string.IsNullOrEmpty(Config.Culture))
            {
                // First start: keep the language in use, which every Culture test reads.
                Config.Culture = lang;
            }
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri(string.Format("pack://application:,,,/RalroRa;component/Lang/{0}.xaml", lang), UriKind.RelativeOrAbsolute)
            });
            LoggingService.DebugFormatted("Culture:{0}", lang);

            swver = FindResource("strUnknow").ToString();
            dbver = swver;
            telebookver = swver;
            webversion = swver;

            base.OnStartup(e);
        }

        public static void AddService(object service)
        {
            m_Services.Add(service);
        }

        /// <summary>
        /// The first registered service that is a T, whether T is an interface or a class; default(T)
        /// when there is none.
        /// </summary>
        public static T GetService<T>()
        {
            foreach (object service in m_Services)
            {
                if (service is T)
                    return (T)service;
            }
            return default(T);
        }

        public static void ShowWarnning(string message)
        {
            new MessageDlg(MessageBoxImage.Warning)
            {
                Title = Current.FindResource("strAppName").ToString(),
                Message = message
            }.ShowDialog();
        }
    }
}
