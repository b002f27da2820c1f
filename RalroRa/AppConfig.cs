/*
 * Keeps the client's settings in conf.ini next to the executable. Simple values are read from and
 * written to an IniFile on every property access. Saved accounts are stored as numbered User1,
 * User2, … keys in the UserSettigns section, reached through a ConfigObject. LoadUserList decrypts
 * those keys into the observable UserList, builds a ServerIpAddr list keyed by host, and copies
 * the LastUser entry into the global App.User and App.ServerIpAddr. The save, arrange, notice and
 * delete methods write back by list position, so UserList[i] pairs with the key prefix User{i+1}.
 * HomeUrl, HomeUrl2 and WebSocketUrl build addresses from App.User, so App.User must be filled
 * before they are read.
 */
using Hex.Common;
using Hex.Common.Config;
using Hex.Resource;
using RalroRa.Model;
using RalroRa.Services;
using RalroRa.Utils;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace RalroRa
{
    /// <summary>
    /// State is split between this object and the globals App.User and App.ServerIpAddr. Most
    /// methods copy values between the two in one direction or the other, so the order of calls
    /// decides which side holds the current values.
    /// </summary>
    class AppConfig
    {
        /// <summary>
        /// ConfigObject over the UserSettigns section of the same IniFile. All numbered account
        /// keys such as User1.Id and the UserCount counter go through it.
        /// </summary>
        private IConfigObject m_UserConfig;
        /// <summary>
        /// Set once in the constructor and never replaced. Every ini-backed property reads and
        /// writes through it on each access, so nothing is cached between calls.
        /// </summary>
        private IniFile IniConfig { get; set; }

        /// <summary>
        /// This collection instance is never replaced. LoadUserList only clears and refills it, so
        /// anything watching its change notifications stays attached across reloads. Its order
        /// matches the saved User{n} slots the loader read.
        /// </summary>
        private ObservableCollection<User> m_Users = new ObservableCollection<User>();
        /// <summary>
        /// 用户列表
        /// </summary>
        public ObservableCollection<User> UserList
        {
            get { return m_Users; }
        }

        /// <summary>
        /// Holds one entry per distinct host among the saved accounts. It is cleared and rebuilt by
        /// LoadUserList, and FindServer and SwitchCurrentSipInfo search it.
        /// </summary>
        private ObservableCollection<ServerIpAddr> m_ServerIpAddr = new ObservableCollection<ServerIpAddr>();
        /// <summary>
        /// 服务器地址列表
        /// </summary>
        public ObservableCollection<ServerIpAddr> ServerIpAddrList
        {
            get { return m_ServerIpAddr; }
        }

        /// <summary>
        /// Returns the first account whose UserId equals userId under ordinal, case-sensitive
        /// comparison, or null if none matches. Several methods rely on a null result to detect an
        /// unknown user.
        /// </summary>
        public User FindUser(string userId)
        {
            return m_Users.FirstOrDefault(x => x.UserId.Equals(userId));
        }

        /// <summary>
        /// Matches only on ServerIp, which holds the host part without any ":port". A caller with a
        /// full address must strip the port first, as SwitchCurrentSipInfo and LoadUserList do.
        /// </summary>
        public ServerIpAddr FindServer(string sip)
        {
            return m_ServerIpAddr.FirstOrDefault(x => x.ServerIp.Equals(sip));
        }

        public string ServerAddr { get; set; }
        public string ServerAddr2 { get; set; }

        public int ServerPort { get; set; }
        /// <summary>
        /// Stored in [Login] LastUser as DES ciphertext made by Encrypt with the same fixed key
        /// string used for account ids and passwords. The getter decrypts and trims, and the setter
        /// trims before encrypting, so surrounding spaces never reach the file.
        /// </summary>
        public string LastUser
        {
            get
            {
                // An absent key yields an empty ciphertext that is passed to DecryptDES as it is.
                // UpdataCurrentUserInfo then looks this value up with FindUser.
                return Encrypt.DecryptDES(IniConfig.GetString("Login", "LastUser", ""), "CHANGEME").Trim();
            }
            set
            {
                IniConfig.WriteValue("Login", "LastUser", Encrypt.EncryptDES(value.Trim(), "CHANGEME"));
            }
        }

        /// <summary>
        /// A plain string in [Login] that is not encrypted. An empty string is returned when the
        /// key is missing.
        /// </summary>
        public string AutoRun
        {
            get
            {
                return IniConfig.GetString("Login", "AutoRun", "");
            }
            set
            {
                IniConfig.WriteValue("Login", "AutoRun", value);
            }
        }
        /// <summary>
        /// Like AutoRun, a raw [Login] string. The value is written back immediately on assignment,
        /// with no validation of its form.
        /// </summary>
        public string RecordSite
        {
            get
            {
                return IniConfig.GetString("Login", "RecordSite", "");
            }
            set
            {
                IniConfig.WriteValue("Login", "RecordSite", value);
            }
        }
        public string PbxRecordSite
        {
            get
            {
                return IniConfig.GetString("Login", "PbxRecordSite", "");
            }
            set
            {
                IniConfig.WriteValue("Login", "PbxRecordSite", value);
            }
        }

        public string VoiceConvertTextSite
        {
            get
            {
                return IniConfig.GetString("Login", "VoiceConvertTextSite", "");
            }
            set
            {
                IniConfig.WriteValue("Login", "VoiceConvertTextSite", value);
            }
        }
        /// <summary>
        /// This property and the next few Version properties are raw strings in the [Version]
        /// section. Each read returns the empty string when its key is missing.
        /// </summary>
        public string NewDate
        {
            get
            {
                return IniConfig.GetString("Version", " NewDate", "");
            }
            set
            {
                IniConfig.WriteValue("Version", " NewDate", value);
            }
        }
        public string MCCSNewDate
        {
            get
            {
                return IniConfig.GetString("Version", " MCCSNewDate", "");
            }
            set
            {
                IniConfig.WriteValue("Version", " MCCSNewDate", value);
            }
        }
        public string LastVersionDate
        {
            get
            {
                return IniConfig.GetString("Version", " LastVersionDate", "");
            }
            set
            {
                IniConfig.WriteValue("Version", " LastVersionDate", value);
            }
        }
        public string UpgradeWeb
        {
            get
            {
                return IniConfig.GetString("Version", " UpgradeWeb", "");
            }
            set
            {
                IniConfig.WriteValue("Version", "UpgradeWeb", value);
            }
        }
        public string CurrentDate
        {
            get
            {
                return IniConfig.GetString("Version", " CurrentDate", "");
            }
            set
            {
                IniConfig.WriteValue("Version", " CurrentDate", value);
            }
        }

        /// <summary>
        /// Read from [Server] WSPort through GetInt16, falling back to 8787 when the key is absent.
        /// The value is therefore read as a 16-bit number before it is widened to int.
        /// </summary>
        public int WSPort
        {
            get
            {
                return IniConfig.GetInt16("Server", "WSPort", 8787);
            }
            set
            {
                IniConfig.WriteValue("Server", "WSPort", value);
            }
        }
        /// <summary>
        /// HomeUrl and HomeUrl2 compare this value with "zh-CN" exactly. Any other value, including
        /// the empty default, takes their non-Chinese branch.
        /// </summary>
        public string Culture
        {
            get
            {
                return IniConfig.GetString("Version", " Culture", "");
            }
            set
            {
                IniConfig.WriteValue("Version", " Culture", value);
            }
        }


        public string HomeUrl
        {
            get
            {
                if (App.User.ServerAddr.IndexOf(':') > 0)
                {
                    // Only when IsMccsNew is set does the getter probe the server with
                    // httpdownload.GetFile on the /mcc/en/ page. That means reading HomeUrl can
                    // make a network call each time.
                    if (App.IsMccsNew)
                    {
                        var url1 = "http" + "://" + App.User.ServerAddr + "/mcc/en/webLogin.html";
                        // Under zh-CN, a true probe result leads to the root webLogin.html, and a
                        // false one to the /mcc/ch/ page. Under other cultures, a true result
                        // returns the probed /mcc/en/ URL itself, and a false one returns the root
                        // page.
                        if (App.Config.Culture.Equals("zh-CN"))
                        {
                            var enPageFound = RalroRa.Utils.httpdownload.GetFile(url1);
                            if (enPageFound)
                                return "http" + "://" + App.User.ServerAddr + "/mcc/webLogin.html";
                            else
                                return "http" + "://" + App.User.ServerAddr + "/mcc/ch/webLogin.html";
                        }
                        else
                        {
                            var enPageFound = RalroRa.Utils.httpdownload.GetFile(url1);
                            if (enPageFound)
                                return url1;
                            else
                                return "http" + "://" + App.User.ServerAddr + "/mcc/webLogin.html";
                        }
                    }
                    else
                        return "http" + "://" + App.User.ServerAddr + "/mcc/webLogin.html";
                }
                else
                {
                    // Same decision tree as the branch above, but here the address has no port of
                    // its own. Each URL appends ":ServerPort" unless it is 80, so the probe and
                    // the returned page share the same host and port.
                    if (App.IsMccsNew)
                    {
                        var url1 = "http" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/en/webLogin.html";
                        if (App.Config.Culture.Equals("zh-CN"))
                        {
                            var enPageFound = RalroRa.Utils.httpdownload.GetFile(url1);
                            if (enPageFound)
                                return "http" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/webLogin.html";
                            else
                                return "http" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/ch/webLogin.html";
                        }
                        else
                        {
                            var enPageFound = RalroRa.Utils.httpdownload.GetFile(url1);
                            if (enPageFound)
                                return url1;
                            else
                                return "http" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/webLogin.html";
                        }
                    }
                    else
                        return "http" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/webLogin.html";
                }
            }
        }

        /// <summary>
        /// The https counterpart of HomeUrl, which also branches on App.mccslang before any
        /// probing. Values 0 and 1 always give the root page. Value 2 picks the root page for zh-CN
        /// and /mcc/en/ otherwise, with no network call. Any other value falls through to the same
        /// GetFile probe as HomeUrl.
        /// </summary>
        public string HomeUrl2
        {
            get
            {
                if (App.User.ServerAddr.IndexOf(':') > 0)
                {
                    if (App.mccslang == 0 || App.mccslang == 1)
                    {
                        return "https://" + App.User.ServerAddr + "/mcc/webLogin.html";
                    }
                    else if (App.mccslang == 2)
                    {
                        if (App.Config.Culture.Equals("zh-CN"))
                        {
                            return "https://" + App.User.ServerAddr + "/mcc/webLogin.html";
                        }
                        else
                        {
                            return "https://" + App.User.ServerAddr + "/mcc/en/webLogin.html";
                        }
                    }
                    else
                        if (App.IsMccsNew)
                    {
                        var url1 = "https" + "://" + App.User.ServerAddr + "/mcc/en/webLogin.html";
                        if (App.Config.Culture.Equals("zh-CN"))
                        {
                            var enPageFound = RalroRa.Utils.httpdownload.GetFile(url1);
                            if (enPageFound)
                                return "https" + "://" + App.User.ServerAddr + "/mcc/webLogin.html";
                            else
                                return "https" + "://" + App.User.ServerAddr + "/mcc/ch/webLogin.html";
                        }
                        else
                        {
                            var enPageFound = RalroRa.Utils.httpdownload.GetFile(url1);
                            if (enPageFound)
                                return url1;
                            else
                                return "https" + "://" + App.User.ServerAddr + "/mcc/webLogin.html";
                        }
                    }
                    else
                        return "https" + "://" + App.User.ServerAddr + "/mcc/webLogin.html";
                }
                else
                {

                    if (App.mccslang == 0 || App.mccslang == 1)
                    {
                        return "https://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/webLogin.html";
                    }
                    else if (App.mccslang == 2)
                    {
                        if (App.Config.Culture.Equals("zh-CN"))
                        {
                            return "https://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/webLogin.html";
                        }
                        else
                        {
                            return "https://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/en/webLogin.html";
                        }
                    }
                    else
                        if (App.IsMccsNew)
                    {
                        var url1 = "https" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/en/webLogin.html";
                        if (App.Config.Culture.Equals("zh-CN"))
                        {
                            var enPageFound = RalroRa.Utils.httpdownload.GetFile(url1);
                            if (enPageFound)
                                return "https" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/webLogin.html";
                            else
                                return "https" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/ch/webLogin.html";
                        }
                        else
                        {
                            var enPageFound = RalroRa.Utils.httpdownload.GetFile(url1);
                            if (enPageFound)
                                return url1;
                            else
                                return "https" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/webLogin.html";
                        }
                    }
                    else
                        return "https" + "://" + App.User.ServerAddr + (App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort) + "/mcc/webLogin.html";
                }
            }
        }

        public string WebSocketUrl
        {
            get
            {
                var idx = App.User.ServerAddr.IndexOf(':');
                string ip = "";
                if (idx > 0)
                {
                    ip = App.User.ServerAddr.Substring(0, idx);
                }
                else
                {
                    ip = App.User.ServerAddr;
                }

                // The logged value is the one before the default below is applied, so a logged 0
                // shows that the fallback was used.
                LoggingService.Debug("App.User.WSPort:" + App.User.WSPort);
                // Reading this property has a side effect: a WSPort of 0 is written back into
                // App.User as 8787. Later readers of App.User.WSPort see 8787, even if
                // SaveUserList is never called.
                App.User.WSPort = App.User.WSPort == 0 ? 8787 : App.User.WSPort;

                return string.Format("ws://{0}:{1}/", ip, App.User.WSPort);
            }
        }

        /// <summary>
        /// IniConfig must be assigned before GetConfig runs, because GetConfig wraps the current
        /// IniConfig. Swapping these two lines would give the ConfigObject a null file.
        /// </summary>
        public AppConfig()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf.ini");
            IniConfig = new IniFile(file);
            m_UserConfig = GetConfig("UserSettigns");
        }

        /// <summary>
        /// Copies the saved account named by LastUser into App.User and App.ServerIpAddr. If
        /// LastUser matches no loaded account, nothing changes and App.User keeps whatever it held.
        /// LoadUserList calls this at its end.
        /// </summary>
        public void UpdataCurrentUserInfo()
        {
            var user = App.Config.FindUser(LastUser);
            if (user != null)
            {
                App.User.UserId = user.UserId;
                App.User.Accounter = user.Accounter;
                App.User.Password = user.Password;
                App.User.ServerProtocol = user.ServerProtocol;
                App.User.ServerAddr = user.ServerAddr;
                App.User.ServerPort = user.ServerPort;
                App.User.WSPort = user.WSPort;
                App.User.ServerMac = user.ServerMac;
                App.ServerIpAddr.ServerMac = user.ServerMac;
                App.ServerIpAddr.ServerPort = user.ServerPort;
                App.ServerIpAddr.ServerProtocol = user.ServerProtocol;
                if (user.ServerPort == 80)
                {
                    App.ServerIpAddr.ServerIp = user.ServerAddr;
                    App.ServerIpAddr.ServerAddr = user.ServerAddr;
                }
                else
                {
                    // Uses LastIndexOf, while LoadUserList and SwitchCurrentSipInfo cut at the
                    // first ':'. For a plain "host:port" string both give the same host.
                    var idx = user.ServerAddr.LastIndexOf(':');
                    string sip;
                    if (idx > 0)
                    {
                        sip = user.ServerAddr.Substring(0, idx);
                    }
                    else
                    {
                        sip = user.ServerAddr;
                    }

                    App.ServerIpAddr.ServerIp = sip;
                    App.ServerIpAddr.ServerAddr = string.Format("{0}:{1}", sip, user.ServerPort);
                }
                App.User.IsRemberPwd = user.IsRemberPwd;
                App.User.AutoLogin = user.AutoLogin;
                App.User.LoginStatus = user.LoginStatus;
                App.User.Close_Mode = user.Close_Mode;
                App.User.Close_Remember = user.Close_Remember;
                App.User.Close_ClickOK = user.Close_ClickOK;
                App.User.AccountExitId = user.AccountExitId;
                App.User.AccountOffline = user.AccountOffline;
                App.User.WebSocketClosedId = user.WebSocketClosedId;

                App.User.EnMusic = user.EnMusic;
                App.User.GroupAdd = user.GroupAdd;
                App.User.UsbAlarm = user.UsbAlarm;
                App.User.ContactInfo = user.ContactInfo;
                App.User.MissCallStatus = user.MissCallStatus;
                App.User.MissOrderStatus = user.MissOrderStatus;
                App.User.OrderStatusChange = user.OrderStatusChange;
            }
        }
        /// <summary>
        /// Same copy as the parameterless overload, but for an explicit id. An unknown id is not an
        /// error: App.User gets that id with blank strings and defaults, and its server fields are
        /// left as they were.
        /// </summary>
        public void UpdataCurrentUserInfo(string UserId)
        {
            var user = App.Config.FindUser(UserId);
            if (user != null)
            {
                App.User.UserId = user.UserId;
                App.User.Accounter = user.Accounter;
                App.User.Password = user.Password;
                App.User.ServerProtocol = user.ServerProtocol;
                App.User.ServerAddr = user.ServerAddr;
                App.User.ServerPort = user.ServerPort;
                App.User.WSPort = user.WSPort;
                App.User.ServerMac = user.ServerMac;
                App.ServerIpAddr.ServerMac = user.ServerMac;
                App.ServerIpAddr.ServerPort = user.ServerPort;
                App.ServerIpAddr.ServerProtocol = user.ServerProtocol;
                if (user.ServerPort == 80)
                {
                    App.ServerIpAddr.ServerIp = user.ServerAddr;
                    App.ServerIpAddr.ServerAddr = user.ServerAddr;
                }
                else
                {
                    var idx = user.ServerAddr.LastIndexOf(':');
                    string sip;
                    if (idx > 0)
                    {
                        sip = user.ServerAddr.Substring(0, idx);
                    }
                    else
                    {
                        sip = user.ServerAddr;
                    }

                    App.ServerIpAddr.ServerIp = sip;
                    App.ServerIpAddr.ServerAddr = string.Format("{0}:{1}", sip, user.ServerPort);
                }
                App.User.IsRemberPwd = user.IsRemberPwd;
                App.User.AutoLogin = user.AutoLogin;
                App.User.LoginStatus = user.LoginStatus;
                App.User.Close_Mode = user.Close_Mode;
                App.User.Close_Remember = user.Close_Remember;
                App.User.Close_ClickOK = user.Close_ClickOK;
                App.User.AccountExitId = user.AccountExitId;
                App.User.AccountOffline = user.AccountOffline;
                App.User.WebSocketClosedId = user.WebSocketClosedId;
                App.User.EnMusic = user.EnMusic;
                App.User.GroupAdd = user.GroupAdd;
                App.User.UsbAlarm = user.UsbAlarm;
                App.User.ContactInfo = user.ContactInfo;
                App.User.MissCallStatus = user.MissCallStatus;
                App.User.MissOrderStatus = user.MissOrderStatus;
                App.User.OrderStatusChange = user.OrderStatusChange;
            }
            else
            {
                // The defaults here differ from those LoadUserList gives a missing key. For
                // example, IsRemberPwd becomes true and the notice flags become "" instead of "1".
                // ReadNoticeEnabledSetting treats "" the same as "1".
                App.User.UserId = UserId;
                App.User.Accounter = "";
                App.User.Password = "";
                App.User.IsRemberPwd = true;
                App.User.AutoLogin = false;
                App.User.LoginStatus = "";
                App.User.Close_Mode = "";
                App.User.Close_Remember = "";
                App.User.Close_ClickOK = "";
                App.User.AccountExitId = "";
                App.User.AccountOffline = "";
                App.User.WebSocketClosedId = "";
                App.User.EnMusic = "";
                App.User.GroupAdd = "";
                App.User.UsbAlarm = "";
                App.User.ContactInfo = "";
                App.User.MissCallStatus = "";
                App.User.MissOrderStatus = "";
                App.User.OrderStatusChange = "";
            }
        }

        /// <summary>
        /// Moves App.ServerIpAddr onto a known server, chosen by the host part of sipaddr before
        /// its first ':'. When no entry in ServerIpAddrList has that host, App.ServerIpAddr is left
        /// untouched, so the caller cannot tell from this method whether the switch happened.
        /// </summary>
        public void SwitchCurrentSipInfo(string sipaddr)
        {
            string ip = "";
            var idx = sipaddr.IndexOf(':');
            if (idx > 0)
            {
                ip = sipaddr.Substring(0, idx);
            }
            else
            {
                ip = sipaddr;
            }
            var server = App.Config.FindServer(ip);
            if (server != null)
            {

                App.ServerIpAddr.ServerIp = server.ServerIp;
                App.ServerIpAddr.ServerPort = server.ServerPort;
                App.ServerIpAddr.ServerAddr = server.ServerAddr;
                App.ServerIpAddr.ServerMac = server.ServerMac;
                App.ServerIpAddr.ServerProtocol = server.ServerProtocol;
            }
        }

        /// <summary>
        /// Rebuilds UserList and ServerIpAddrList from the UserSettigns keys, then applies LastUser
        /// to App.User through UpdataCurrentUserInfo. Both lists are cleared first, so calling it
        /// twice does not duplicate entries.
        /// </summary>
        public void LoadUserList()
        {
            UserList.Clear();
            ServerIpAddrList.Clear();
            // UserCount is the upper bound of the User{n} slots scanned. Slots beyond it are never
            // read, even if their keys still exist in the file.
            int _UserCount = m_UserConfig.GetInt32("UserCount", 0);
            // With no counted accounts, the Login section is wiped, which also removes LastUser
            // and the other [Login] values. UserSettigns is wiped as well, so stray slot keys do
            // not survive.
            if (_UserCount == 0)
            {
                //清除错误配置数据
                IniConfig.DeleteSection("Login");
                IniConfig.DeleteSection("UserSettigns");
            }
            for (int i = 0; i < _UserCount; i++)
            {
                // Slots are numbered from 1 while i starts at 0, so i = 0 reads "User1.Id".
                string root1 = string.Format("User{0}", i + 1);
                string _usersid = m_UserConfig.GetString(root1 + ".Id", "");
                // A slot whose Id is empty or missing is skipped without adding anything. Later
                // slots are still read, so the list can end up shorter than UserCount.
                if (!string.IsNullOrEmpty(_usersid))
                {
                    string _userspwd = m_UserConfig.GetString(root1 + ".Pwd", "");
                    User user = new User();
                    // Id and Pwd are stored DES-encrypted and decrypted here. Only the id is
                    // trimmed, so a password keeps any spaces it had.
                    user.UserId = Encrypt.DecryptDES(_usersid, "CHANGEME").Trim();
                    user.Accounter = m_UserConfig.GetString(root1 + ".Accounter", "");
                    user.Password = Encrypt.DecryptDES(_userspwd, "CHANGEME");
                    user.ServerProtocol = m_UserConfig.GetString(root1 + ".ServerProtocol", "http");
                    user.ServerAddr = m_UserConfig.GetString(root1 + ".ServerAddr", "");
                    user.ServerMac = m_UserConfig.GetString(root1 + ".ServerMac", "");
                    // Missing keys fall back to protocol "http", port 80 and WebSocket port 8787.
                    user.ServerPort = m_UserConfig.GetInt32(root1 + ".ServerPort", 80);
                    user.WSPort = m_UserConfig.GetInt32(root1 + ".WSPort", 8787);
                    // The i == 0 branch adds a server entry without checking for duplicates,
                    // because the list was just cleared and is still empty at that point. It
                    // depends on the loop index, not on whether an entry was already added.
                    if (i == 0)
                    {
                        ServerIpAddr serverip = new ServerIpAddr();
                        serverip.ServerMac = user.ServerMac;
                        serverip.ServerPort = user.ServerPort;
                        serverip.ServerProtocol = user.ServerProtocol;
                        if (user.ServerPort == 80)
                        {
                            serverip.ServerIp = user.ServerAddr;
                            serverip.ServerAddr = user.ServerAddr;
                        }
                        else
                        {
                            var idx = user.ServerAddr.IndexOf(':');
                            string sip;
                            if (idx > 0)
                            {
                                sip = user.ServerAddr.Substring(0, idx);
                            }
                            else
                            {
                                sip = user.ServerAddr;
                            }

                            serverip.ServerIp = sip;
                            serverip.ServerAddr = string.Format("{0}:{1}", sip, user.ServerPort);
                        }
                        m_ServerIpAddr.Add(serverip);
                    }
                    else
                    {
                        ServerIpAddr serverip = App.Config.FindServer(user.ServerAddr.Split(':')[0]);
                        if (serverip == null)
                        {
                            serverip = new ServerIpAddr();
                            serverip.ServerMac = user.ServerMac;
                            serverip.ServerPort = user.ServerPort;
                            serverip.ServerProtocol = user.ServerProtocol;
                            if (user.ServerPort == 80)
                            {
                                serverip.ServerIp = user.ServerAddr;
                                serverip.ServerAddr = user.ServerAddr;
                            }
                            else
                            {
                                var idx = user.ServerAddr.IndexOf(':');
                                string sip;
                                if (idx > 0)
                                {
                                    sip = user.ServerAddr.Substring(0, idx);
                                }
                                else
                                {
                                    sip = user.ServerAddr;
                                }

                                serverip.ServerIp = sip;
                                serverip.ServerAddr = string.Format("{0}:{1}", sip, user.ServerPort);
                            }
                            m_ServerIpAddr.Add(serverip);
                        }

                    }

                    // GetBoolean is called without an explicit default here, unlike the string
                    // keys below.
                    user.IsRemberPwd = m_UserConfig.GetBoolean(root1 + ".RemberPwd");
                    user.AutoLogin = m_UserConfig.GetBoolean(root1 + ".AutoLogin");
                    user.LoginStatus = m_UserConfig.GetString(root1 + ".LoginStatus", "0");
                    user.Close_Mode = m_UserConfig.GetString(root1 + ".CloseMode", "");
                    user.Close_Remember = m_UserConfig.GetString(root1 + ".CloseRemember", "");
                    user.Close_ClickOK = m_UserConfig.GetString(root1 + ".CloseClickOK", "");
                    user.AccountExitId = m_UserConfig.GetString(root1 + ".AccountExitId", "");
                    user.AccountOffline = m_UserConfig.GetString(root1 + ".AccountOffline", "");
                    user.WebSocketClosedId = m_UserConfig.GetString(root1 + ".WebSocketClosedId", "");
                    // The notice flags default to "1" and EnMusic to "true" when absent. An
                    // account written before these keys existed therefore has every notice
                    // enabled.
                    user.EnMusic = m_UserConfig.GetString(root1 + ".EnMusic", "true");
                    user.GroupAdd = m_UserConfig.GetString(root1 + ".GroupAdd", "1");
                    user.UsbAlarm = m_UserConfig.GetString(root1 + ".UsbAlarm", "1");
                    user.ContactInfo = m_UserConfig.GetString(root1 + ".ContactInfo", "1");
                    user.MissCallStatus = m_UserConfig.GetString(root1 + ".MissCallStatus", "1");
                    user.MissOrderStatus = m_UserConfig.GetString(root1 + ".MissOrderStatus", "1");
                    user.OrderStatusChange = m_UserConfig.GetString(root1 + ".OrderStatusChange", "1");
                    m_Users.Add(user);
                }
            }
            // Runs after every account is loaded, because FindUser on LastUser needs the full
            // list.
            UpdataCurrentUserInfo();
        }

        /// <summary>
        /// Keeps UserCount at the larger of the stored value and the in-memory count, so it never
        /// shrinks here. It then blanks the three exit/offline/socket-closed keys for the slot of
        /// the current App.User. The slot for UserList[i] is User{i+1}.
        /// </summary>
        public void ArrangeUserList()
        {
            int _UserCount = m_UserConfig.GetInt32("UserCount", 0);
            if (_UserCount >= m_Users.Count)
            {
                m_UserConfig.SetInt32("UserCount", _UserCount);
            }
            else
            {
                m_UserConfig.SetInt32("UserCount", m_Users.Count);
            }

            // Every list entry whose UserId equals App.User.UserId is cleared. Only the ini keys
            // change here; the matching User object in memory keeps its values.
            for (int i = 0; i < m_Users.Count; i++)
            {
                if (m_Users[i].UserId == App.User.UserId)
                {
                    string root = string.Format("User{0}", i + 1);
                    m_UserConfig.SetString(root + ".AccountExitId", "");
                    m_UserConfig.SetString(root + ".AccountOffline", "");
                    m_UserConfig.SetString(root + ".WebSocketClosedId", "");
                }
            }
        }

        /// <summary>
        /// Copies App.User into its entry in UserList and writes that entry's slot back to the ini.
        /// If App.User.UserId is not in the list, no slot is written, and only UserCount may be
        /// updated.
        /// </summary>
        public void SaveUserList()
        {
            var user = App.Config.FindUser(App.User.UserId);
            if (user != null)
            {
                user.UserId = App.User.UserId;
                user.Accounter = App.User.Accounter;
                user.Password = App.User.Password;
                user.ServerProtocol = App.User.ServerProtocol;
                user.ServerAddr = App.User.ServerAddr;
                user.ServerPort = App.User.ServerPort;
                user.WSPort = App.User.WSPort;
                user.ServerMac = App.User.ServerMac;
                user.IsRemberPwd = App.User.IsRemberPwd;
                user.AutoLogin = App.User.AutoLogin;
                user.LoginStatus = App.User.LoginStatus;
                user.Close_Mode = App.User.Close_Mode;
                user.Close_Remember = App.User.Close_Remember;
                user.Close_ClickOK = App.User.Close_ClickOK;
                user.AccountExitId = App.User.AccountExitId;
                user.AccountOffline = App.User.AccountOffline;
                user.WebSocketClosedId = App.User.WebSocketClosedId;
                user.EnMusic = App.User.EnMusic;
                user.GroupAdd = App.User.GroupAdd;
                user.UsbAlarm = App.User.UsbAlarm;
                user.ContactInfo = App.User.ContactInfo;
                user.MissCallStatus = App.User.MissCallStatus;
                user.MissOrderStatus = App.User.MissOrderStatus;
                user.OrderStatusChange = App.User.OrderStatusChange;
            }

            int _UserCount = m_UserConfig.GetInt32("UserCount", 0);
            // The wipe has to come before UserCount is written below. Deleting UserSettigns
            // afterwards would erase the count that was just set.
            if (_UserCount == 0)
            {
                //清除错误配置数据
                IniConfig.DeleteSection("Login");
                IniConfig.DeleteSection("UserSettigns");
            }
            // Takes the larger of the stored count and the list size. For example, a stored count
            // of 3 with 2 accounts in memory stays 3, so a slot that failed to load is still
            // counted.
            if (_UserCount >= m_Users.Count)
            {
                m_UserConfig.SetInt32("UserCount", _UserCount);
            }
            else
            {
                m_UserConfig.SetInt32("UserCount", m_Users.Count);
            }

            // Each position is written only when its id matches the current user. After the copy
            // above, that is the refreshed entry, and other accounts' slots keep their existing
            // keys.
            for (int i = 0; i < m_Users.Count; i++)
            {
                user = m_Users[i];
                if (user.UserId == App.User.UserId)
                {
                    string root = string.Format("User{0}", i + 1);
                    // Id and password are encrypted the same way LoadUserList decrypts them, with
                    // the same fixed key string, so a round trip returns the same values.
                    m_UserConfig.SetString(root + ".Id", Encrypt.EncryptDES(user.UserId, "CHANGEME"));
                    m_UserConfig.SetString(root + ".Accounter", user.Accounter);
                    m_UserConfig.SetString(root + ".Pwd", Encrypt.EncryptDES(user.Password, "CHANGEME"));
                    m_UserConfig.SetString(root + ".ServerProtocol", user.ServerProtocol);
                    m_UserConfig.SetString(root + ".ServerAddr", user.ServerAddr);
                    m_UserConfig.SetInt32(root + ".ServerPort", user.ServerPort);
                    m_UserConfig.SetInt32(root + ".WSPort", user.WSPort);
                    m_UserConfig.SetString(root + ".ServerMac", user.ServerMac);
                    m_UserConfig.SetBoolean(root + ".RemberPwd", user.IsRemberPwd);
                    m_UserConfig.SetBoolean(root + ".AutoLogin", user.AutoLogin);
                    m_UserConfig.SetString(root + ".LoginStatus", user.LoginStatus);
                    m_UserConfig.SetString(root + ".CloseMode", user.Close_Mode);
                    m_UserConfig.SetString(root + ".CloseRemember", user.Close_Remember);
                    m_UserConfig.SetString(root + ".CloseClickOK", user.Close_ClickOK);
                    m_UserConfig.SetString(root + ".AccountExitId", user.AccountExitId);
                    m_UserConfig.SetString(root + ".AccountOffline", user.AccountOffline);
                    m_UserConfig.SetString(root + ".WebSocketClosedId", user.WebSocketClosedId);
                    m_UserConfig.SetString(root + ".EnMusic", user.EnMusic);
                    m_UserConfig.SetString(root + ".GroupAdd", user.GroupAdd);
                    m_UserConfig.SetString(root + ".UsbAlarm", user.UsbAlarm);
                    m_UserConfig.SetString(root + ".ContactInfo", user.ContactInfo);
                    m_UserConfig.SetString(root + ".MissCallStatus", user.MissCallStatus);
                    m_UserConfig.SetString(root + ".MissOrderStatus", user.MissOrderStatus);
                    m_UserConfig.SetString(root + ".OrderStatusChange", user.OrderStatusChange);
                }
            }
        }

        /// <summary>
        /// Takes a 0-based position and removes slot User{i+1} from the UserSettigns section
        /// through IniConfig directly, key by key.
        /// </summary>
        public void DeleteUsers(int i)
        {
            string root = string.Format("User{0}", i + 1);
            IniConfig.DeleteKey("UserSettigns", root + ".Id");
            IniConfig.DeleteKey("UserSettigns", root + ".Accounter");
            IniConfig.DeleteKey("UserSettigns", root + ".Pwd");
            IniConfig.DeleteKey("UserSettigns", root + ".ServerProtocol");
            IniConfig.DeleteKey("UserSettigns", root + ".ServerAddr");
            IniConfig.DeleteKey("UserSettigns", root + ".ServerPort");
            IniConfig.DeleteKey("UserSettigns", root + ".WSPort");
            IniConfig.DeleteKey("UserSettigns", root + ".ServerMac");
            IniConfig.DeleteKey("UserSettigns", root + ".RemberPwd");
            IniConfig.DeleteKey("UserSettigns", root + ".AutoLogin");
            IniConfig.DeleteKey("UserSettigns", root + ".LoginStatus");
            IniConfig.DeleteKey("UserSettigns", root + ".CloseMode");
            IniConfig.DeleteKey("UserSettigns", root + ".CloseRemember");
            IniConfig.DeleteKey("UserSettigns", root + ".CloseClickOK");
            IniConfig.DeleteKey("UserSettigns", root + ".AccountExitId");
            IniConfig.DeleteKey("UserSettigns", root + ".AccountOffline");
            IniConfig.DeleteKey("UserSettigns", root + ".WebSocketClosedId");
            IniConfig.DeleteKey("UserSettigns", root + ".EnMusic");
            IniConfig.DeleteKey("UserSettigns", root + ".GroupAdd");
            IniConfig.DeleteKey("UserSettigns", root + ".UsbAlarm");
            IniConfig.DeleteKey("UserSettigns", root + ".ContactInfo");
            IniConfig.DeleteKey("UserSettigns", root + ".MissCallStatus");
            IniConfig.DeleteKey("UserSettigns", root + ".MissOrderStatus");
            IniConfig.DeleteKey("UserSettigns", root + ".OrderStatusChange");
            // Later users move down one place, as LoadUserList reads User1 to UserCount; a key a
            // user lacks is deleted from the place it moves to.
            string[] keys = { ".Id", ".Accounter", ".Pwd", ".ServerProtocol", ".ServerAddr", ".ServerPort", ".WSPort",
                ".ServerMac", ".RemberPwd", ".AutoLogin", ".LoginStatus", ".CloseMode", ".CloseRemember", ".CloseClickOK",
                ".AccountExitId", ".AccountOffline", ".WebSocketClosedId", ".EnMusic", ".GroupAdd", ".UsbAlarm",
                ".ContactInfo", ".MissCallStatus", ".MissOrderStatus", ".OrderStatusChange" };
            // The shift runs up to the stored UserCount, not the list size. With a count of 3 and
            // i = 0, User2 moves to User1 and User3 moves to User2, and the old User2 and User3
            // keys are deleted after each copy.
            int count = m_UserConfig.GetInt32("UserCount", 0);
            for (int n = i + 1; n < count; n++)
            {
                foreach (string key in keys)
                {
                    m_UserConfig.SetString(string.Format("User{0}{1}", n, key), m_UserConfig.GetString(string.Format("User{0}{1}", n + 1, key), null));
                    IniConfig.DeleteKey("UserSettigns", string.Format("User{0}{1}", n + 1, key));
                }
            }
            // The new count comes from the in-memory list minus one, not from the stored count.
            // The result is only consistent when UserList still holds the removed account at the
            // time of the call.
            m_UserConfig.SetInt32("UserCount", m_Users.Count - 1);
        }

        /// <summary>
        /// Returns a new ConfigObject over the shared IniFile, scoped to the given section name.
        /// Reads and writes through it reach the same conf.ini as the direct IniConfig calls.
        /// </summary>
        public IConfigObject GetConfig(string name)
        {
            return new ConfigObject(IniConfig, name);
        }


        /// <summary>
        /// Looks up the current App.User in UserList and reads the flag for the first event name
        /// that evtId contains, in the order listed. An empty flag or "1" means enabled, any other
        /// value such as "0" means disabled, and an evtId that matches none of the names is treated
        /// as enabled.
        /// </summary>
        public bool ReadNoticeEnabledSetting(string evtId)
        {
            var user = FindUser(App.User.UserId);
            // Matching uses Contains, so an evtId that embeds more than one of these names is
            // decided by whichever comes first in this chain.
            if (evtId.Contains(RecvEvents.GroupAdd))
            {
                if (string.IsNullOrEmpty(user.GroupAdd) || user.GroupAdd.Equals("1"))
                {
                    return true;
                }
                else
                    return false;
            }
            else if (evtId.Contains(RecvEvents.UsbAlarm))
            {
                if (string.IsNullOrEmpty(user.UsbAlarm) || user.UsbAlarm.Equals("1"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (evtId.Contains(RecvEvents.ContactInfo))
            {
                if (string.IsNullOrEmpty(user.ContactInfo) || user.ContactInfo.Equals("1"))
                {
                    return true;
                }
                else
                    return false;
            }
            else if (evtId.Contains(RecvEvents.MissCallStatus))
            {
                if (string.IsNullOrEmpty(user.MissCallStatus) || user.MissCallStatus.Equals("1"))
                {
                    return true;
                }
                else
                    return false;
            }
            else if (evtId.Contains(RecvEvents.MissOrderStatus))
            {
                if (string.IsNullOrEmpty(user.MissOrderStatus) || user.MissOrderStatus.Equals("1"))
                {
                    return true;
                }
                else
                    return false;
            }
            else if (evtId.Contains(RecvEvents.OrderStatusChange))
            {
                if (string.IsNullOrEmpty(user.OrderStatusChange) || user.OrderStatusChange.Equals("1"))
                {
                    return true;
                }
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Sets one notice flag on App.User to "1" or "0", using the same first-match order as
        /// ReadNoticeEnabledSetting, and then persists it.
        /// </summary>
        public void SetNoticeSetting(string evtId, bool enabled)
        {
            // Resets UserCount to the list size before anything else. The max rule in SaveUserList
            // then keeps it at that value.
            m_UserConfig.SetInt32("UserCount", m_Users.Count);
            if (evtId.Contains(RecvEvents.GroupAdd))
            {
                App.User.GroupAdd = enabled ? "1" : "0";
            }
            else if (evtId.Contains(RecvEvents.UsbAlarm))
            {
                App.User.UsbAlarm = enabled ? "1" : "0";
            }
            else if (evtId.Contains(RecvEvents.ContactInfo))
            {
                App.User.ContactInfo = enabled ? "1" : "0";
            }
            else if (evtId.Contains(RecvEvents.MissCallStatus))
            {
                App.User.MissCallStatus = enabled ? "1" : "0";
            }
            else if (evtId.Contains(RecvEvents.MissOrderStatus))
            {
                App.User.MissOrderStatus = enabled ? "1" : "0";
            }
            else if (evtId.Contains(RecvEvents.OrderStatusChange))
            {
                App.User.OrderStatusChange = enabled ? "1" : "0";
            }
            // Rewrites the six notice keys for every slot from the User objects in memory. The
            // current user's list entry still holds its old flags at this point.
            for (int i = 0; i < m_Users.Count; i++)
            {
                var user = m_Users[i];
                string root = string.Format("User{0}", i + 1);
                m_UserConfig.SetString(root + ".GroupAdd", user.GroupAdd);
                m_UserConfig.SetString(root + ".UsbAlarm", user.UsbAlarm);
                m_UserConfig.SetString(root + ".ContactInfo", user.ContactInfo);
                m_UserConfig.SetString(root + ".MissCallStatus", user.MissCallStatus);
                m_UserConfig.SetString(root + ".MissOrderStatus", user.MissOrderStatus);
                m_UserConfig.SetString(root + ".OrderStatusChange", user.OrderStatusChange);
            }
            // SaveUserList then copies App.User, with the new flag, into its list entry and
            // rewrites that slot. The old value written by the loop above is replaced, so the two
            // steps must stay in this order.
            SaveUserList();
        }
    }
}
