/*
 * Turns agent commands into XML requests and turns incoming XML events into changes to shared
 * application state, callbacks and forwarded events. Each outgoing request is wrapped by
 * BuildRequest in a <Control attribute="..."> envelope and handed to the Send2Mccs delegate.
 * Incoming text goes through OnRecvMsg(string), which reads the attribute of the /Event root and
 * picks a branch. Some branches fill App.User, App.Config and other App fields, some drive the
 * paging counters for account and transfer lists, and some start background threads that download
 * call recordings. Events with no branch of their own are forwarded through MessageEventReceived.
 * The recording handlers read the Recordurl, Recordid and Recordcodec fields, which OnRecvMsg sets
 * just before it starts each thread.
 */
using System;
using System.IO;
using System.Xml;
using System.Web.Script.Serialization;
using System.Net.WebSockets;
using System.Threading;
using System.Text;
using System.Windows;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Text.RegularExpressions;
using Hex.Common;
using RalroRa.Model;
using RalroRa.Utils;
using WebSocket4Net;

namespace RalroRa.Services
{
    /// <summary>
    /// Talks to the server only through delegates and one event. Outgoing XML leaves through
    /// Send2Mccs, and results reach the UI through the Action properties and MessageEventReceived.
    /// </summary>
    class AgentService : IDisposable, IAgentService
	{
		/// <summary>
		/// Credentials stored by Login and read by SendLoginRequest, which XML-escapes them before
		/// inserting them into the request.
		/// </summary>
		private string m_UserId = null;
		private string m_Password = null;

		/// <summary>
		/// Raised for every event that OnRecvMsg does not consume itself, including the
		/// MissCallStatus, ConferenceUpdate and ConferenceClose events it renames. The login branch
		/// spins until a handler is attached.
		/// </summary>
		public event EventHandler<MessageEventArgs> MessageEventReceived;

		/// <summary>
		/// Called through OnLoginDone with a message and a status. A successful login passes an
		/// empty message and the text of the status node; a failure passes the event's inner text
		/// and Offline.
		/// </summary>
		public Action<string, string> LoginDone { get; set; }

		public Action<Exception> SocketError { get; set; }

		public Action<string> Shutdown { get; set; }

		public Action<string> ShowAbout { get; set; }

		public Action<string> WebBrowserClose { get; set; }

		/// <summary>
		/// Receives progress codes from HandleRecorder together with the local file path: 0 before
		/// a download or conversion, 1 when a playable wav is ready, and 2 after an exception.
		/// </summary>
		public Action<int, string> ShowPlayer { get; set; }

		public Action<string> Closenotifyicon { get; set; }

		/// <summary>
		/// Called with App.operatornum after operator and dial-rule events. The call has no null
		/// check, so this delegate must be assigned before those events arrive.
		/// </summary>
		public Action<string> ShowOp { get; set; }

		/// <summary>
		/// Transport for every outgoing request. Each sender checks it for null, so while it is
		/// unset requests are only logged by BuildRequest and then dropped.
		/// </summary>
		public Action<string> Send2Mccs { get; set; }

		/// <summary>
		/// Receives JavaScript call text built by HandleRecordConvertText. It is invoked without a
		/// null check.
		/// </summary>
		public Action<string> DoScript { get; set; }

		/// <summary>
		/// Invoked with the raw webport text when an UpgradeWeb event arrives.
		/// </summary>
		public Action<string> UpgradeWeb { get; set; }

		/// <summary>
		/// Set to true by the LoginDone event and to false by Logout and LoginFailure. Logout does
		/// nothing while it is false.
		/// </summary>
		public bool IsLogin { get; private set; }

		/// <summary>
		/// Starts as Online. Overwritten by Login, by SetSeatStatus and by the status node of the
		/// LoginDone event.
		/// </summary>
		private string m_SeatStatus = Services.SeatStatus.Online;
		/// <summary>
		/// Defaults to "1" and is replaced only by a non-empty nodiscurballow value from a
		/// ReadAccountDone event.
		/// </summary>
		private string m_nodiscurballow = "1";

		/// <summary>
		/// One-based paging window for ReadAccountList, in steps of 20. Each request sends the
		/// current window and then moves it forward, so the first call asks for 1..20 and the
		/// second for 21..40. AddAccountList resets it to 1..20 once the listing is finished.
		/// </summary>
		private int AccountList_Begin = 1;
		private int AccountList_To = 20;

		/// <summary>
		/// Same paging scheme as the account list, but with pages of 15, used by ReadTransrate and
		/// reset by AddTransrateList.
		/// </summary>
		private int TransferList_Begin = 1;
		private int TransferList_To = 15;

		private string m_RoleFlag = "0";

		/// <summary>
		/// Recording details written by the GetRecordUrlDone and RecordConvertText branches and
		/// read by the background recording threads. HandleRecorder and DownloadRecorder may
		/// rewrite Recordurl and Recordcodec while they work.
		/// </summary>
		private string Recordurl;
		private string Recordid;
		private string Recordcodec;

		public AgentService()
		{

		}

		/// <summary>
		/// Puts the content after an XML declaration inside a Control element whose attribute is
		/// the operation name. For example, oper "X" with content "&lt;a&gt;1&lt;/a&gt;" gives
		/// "&lt;?xml version="1.0" encoding="utf-8" ?&gt; &lt;Control attribute="X"&gt;
		/// &lt;a&gt;1&lt;/a&gt;&lt;/Control&gt;". The request is logged with its secrets masked
		/// before it is returned.
		/// </summary>
		private string BuildRequest(string content, string oper)
		{
			string command = "<Control attribute=\"" + oper + "\"> ";
			string strXml = "<?xml version=\"1.0\" encoding=\"utf-8\" ?> " + command + content + "</Control>";

			LoggingService.Debug(string.Format("send xml: {0}", MaskSecrets(strXml)));

			return strXml;
		}

		/// <summary>
		/// Replaces the text of password and extpwd elements with *** for logging. The \1
		/// backreference requires the closing tag to match the opening one, so
		/// "&lt;password&gt;abc&lt;/password&gt;" becomes "&lt;password&gt;***&lt;/password&gt;".
		/// Elements that carry attributes or nested tags are not matched. Null or empty input is
		/// returned unchanged.
		/// </summary>
		private static string MaskSecrets(string xml)
		{
			if (string.IsNullOrEmpty(xml))
				return xml;
			return Regex.Replace(xml, @"<(password|extpwd)>[^<]*</\1>", "<$1>***</$1>");
		}

		/// <summary>
		/// SecurityElement.Escape turns &amp;, &lt;, &gt;, quotes and apostrophes in the account
		/// and password into entities, so those characters cannot break the XML. roleFlag is
		/// inserted as given, and webflag is always 1.
		/// </summary>
		private void SendLoginRequest(string roleFlag)
		{

			string xmlData = string.Format(
@"<account>{0}</account>
    <password>{1}</password>	
    <roleflag>{2}</roleflag>
    <webflag>1</webflag>
",
SecurityElement.Escape(m_UserId), SecurityElement.Escape(m_Password), roleFlag);

			string xmlRequest = BuildRequest(xmlData, SendEvents.Login);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);

		}

		/// <summary>
		/// IsLogin is cleared as soon as the request has been handed to Send2Mccs, without waiting
		/// for a reply. The LogoutDone event is consumed by OnRecvMsg with no further action.
		/// </summary>
		public void Logout()
		{
			if (!IsLogin)
				return;

			string xmlData = "";

			string xmlRequest = BuildRequest(xmlData, SendEvents.Logout);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
			IsLogin = false;
		}

		/// <summary>
		/// With an empty or null id, flag is ignored and the clear request targets the user's own
		/// extension: type "ext" with App.User.Accounter. Otherwise the given type and id are sent.
		/// </summary>
		public void Hangup(string flag, string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				string xmlData = string.Format("<type>ext</type><id>{0}</id>", App.User.Accounter);
				string xmlRequest = BuildRequest(xmlData, SendEvents.Clear);
				if (Send2Mccs != null)
					Send2Mccs(xmlRequest);
			}
			else
			{
				string xmlData = string.Format("<type>{0}</type><id>{1}</id>", flag, id);
				string xmlRequest = BuildRequest(xmlData, SendEvents.Clear);
				if (Send2Mccs != null)
					Send2Mccs(xmlRequest);
			}
		}

		/// <summary>
		/// Offline is not sent as a status; it becomes a full Logout. Other values go out as a
		/// SwitchAccount request. m_SeatStatus is not changed here, and status must not be null
		/// because Equals is called on it.
		/// </summary>
		public void ChangeSeatStatus(string status)
		{
			if (status.Equals(Services.SeatStatus.Offline))
			{
				Logout();
				return;
			}

			string xmlData = string.Format(@"<status>{0}</status>", status);

			string xmlRequest = BuildRequest(xmlData, SendEvents.SwitchAccount);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
		}

		/// <summary>
		/// Source and target are sent as attributes of transfrom and transto elements, with the
		/// values inserted unescaped.
		/// </summary>
		public void Transfer(string TrandferType, string TransferId, string TranstoType, string TranstoId)
		{
			string xmlData = string.Format(@"<transfrom type=""{0}"" id=""{1}""/> <transto type=""{2}""  id=""{3}""/>",
				TrandferType, TransferId, TranstoType, TranstoId);
			string xmlRequest = BuildRequest(xmlData, SendEvents.Transfer);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
		}

		/// <summary>
		/// Sends the four version strings as sibling elements in one UpgradeMccs request.
		/// </summary>
		public void UpgradeMccs(string mccsver, string webver, string mccsdb, string telebookdb)
		{
			string xmlData = string.Format(@"<mccsver>{0}</mccsver> <webver>{1}</webver> <mccsdb>{2}</mccsdb> <telebookdb>{3}</telebookdb>",
	mccsver, webver, mccsdb, telebookdb);

			string xmlRequest = BuildRequest(xmlData, SendEvents.UpgradeMccs);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
		}

		/// <summary>
		/// int.Parse throws if the total node is missing or not numeric. A total of 0 marks the
		/// listing finished and resets the window. Otherwise every account node becomes a DataNode
		/// appended to the shared list. The listing is marked finished only when total is below 20.
		/// For a total of 20 or more, the flag and the window are left as they are so that the
		/// caller can request the next page.
		/// </summary>
		public void AddAccountList(MessageEvent msg)
		{

			int total = int.Parse(XmlExtend.GetSingleNodeText(msg.EventData, "total", ""));
			int i = 0;
			if (total == 0)
			{
				AccountList_Begin = 1;
				AccountList_To = 20;
				App.AccountListMsg.ReadAccountListFinish = true;
				return;
			}

			App.AccountListMsg.AccountMsg = msg.EventData.SelectNodes("account");
			// The XmlNodeList indexer returns null past the last item, so the loop stops after the
			// final account node.
			while (App.AccountListMsg.AccountMsg[i] != null)
			{
				System.Xml.XmlNode Account = App.AccountListMsg.AccountMsg[i++];
				string id = XmlExtend.GetAttribute(Account, "id", "");
				string name = XmlExtend.GetAttribute(Account, "staffname", "");
				string number = XmlExtend.GetAttribute(Account, "extid", "");
				string state = XmlExtend.GetAttribute(Account, "status", "");
				DataNode dataNode = new DataNode(id, name, number, state);
				App.AccountListMsg.ValueList.Append(dataNode);
			}

			if (total < 20)
			{
				AccountList_Begin = 1;
				AccountList_To = 20;
				App.AccountListMsg.ReadAccountListFinish = true;
				return;
			}
		}

		/// <summary>
		/// Sends the current window and then moves it forward by one page of 20, so the next call
		/// fetches the following page.
		/// </summary>
		public void ReadAccountList()
		{
			string xmlData = string.Format(@"<begin>{0}</begin> <to>{1}</to>", AccountList_Begin, AccountList_To);
			string xmlRequest = BuildRequest(xmlData, SendEvents.ReadAccountList);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
			AccountList_Begin += 20;
			AccountList_To += 20;
		}
		/// <summary>
		/// Fills the same App.AccountListMsg list and finish flag as AddAccountList, with pages of
		/// 15. The listing finishes when total is 15 or less, or when cur pages of 15 cover the
		/// total. With total 40, cur 1 gives 15 and cur 2 gives 30, so it continues; cur 3 gives
		/// 45, which is at least 40, so it finishes. Both numbers must parse, or int.Parse throws.
		/// </summary>
		public void AddTransrateList(MessageEvent msg)
		{
			string total = XmlExtend.GetSingleNodeText(msg.EventData, "total", "");
			string cur = XmlExtend.GetSingleNodeText(msg.EventData, "cur", "");

			int i_total = int.Parse(total);
			int i_cur = int.Parse(cur);
			int i = 0;
			if (i_total == 0)
			{
				TransferList_Begin = 1;
				TransferList_To = 15;
				App.AccountListMsg.ReadAccountListFinish = true;
				return;
			}

			App.AccountListMsg.AccountMsg = msg.EventData.SelectNodes("account");
			while (App.AccountListMsg.AccountMsg[i] != null)
			{
				System.Xml.XmlNode Account = App.AccountListMsg.AccountMsg[i++];
				string id = XmlExtend.GetAttribute(Account, "id", "");
				string name = XmlExtend.GetAttribute(Account, "staffname", "");
				string number = XmlExtend.GetAttribute(Account, "extid", "");
				string state = XmlExtend.GetAttribute(Account, "status", "");
				DataNode dataNode = new DataNode(id, name, number, state);
				App.AccountListMsg.ValueList.Append(dataNode);
			}

			if (i_total <= 15 || i_cur * 15 >= i_total)
			{
				TransferList_Begin = 1;
				TransferList_To = 15;
				App.AccountListMsg.ReadAccountListFinish = true;
				return;
			}
		}

		/// <summary>
		/// Sends the current transfer window and then moves it forward by 15. The ReadTransrateDone
		/// branch calls this again until the finish flag is set.
		/// </summary>
		public void ReadTransrate()
		{
			string xmlData = string.Format(@"<begin>{0}</begin> <to>{1}</to>", TransferList_Begin, TransferList_To);
			string xmlRequest = BuildRequest(xmlData, SendEvents.ReadTransrate);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
			TransferList_Begin += 15;
			TransferList_To += 15;
		}

		/// <summary>
		/// Changes only the local value. No request is sent.
		/// </summary>
		public void SetSeatStatus(string status)
		{
			m_SeatStatus = status;
		}

		/// <summary>
		/// The text is used as the request body exactly as given, with no wrapping or escaping.
		/// </summary>
		public void EnjoyContact(string msg)
		{
			string xmlRequest = BuildRequest(msg, SendEvents.EnjoyContact);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
		}

		/// <summary>
		/// The reply is handled by the ReadVersionDone branch, which fills the App version fields.
		/// </summary>
		public void ReadVersion()
		{
			string xmlData = "";
			string xmlRequest = BuildRequest(xmlData, SendEvents.ReadVersion);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
		}

		/// <summary>
		/// The reply is handled by the ReadOPDone branch, which stores App.operatornum and calls
		/// ShowOp.
		/// </summary>
		public void ReadOP()
		{
			string xmlData = "";
			string xmlRequest = BuildRequest(xmlData, SendEvents.ReadOP);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
		}
		/// <summary>
		/// The reply is handled by the ReadDialRuleDone branch, which builds App.DialRule.
		/// </summary>
		public void ReadDialRule()
		{
			string xmlData = "";
			string xmlRequest = BuildRequest(xmlData, SendEvents.ReadDialRule);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
		}

		/// <summary>
		/// Sends an empty-bodied ReadOrderMsg request.
		/// </summary>
		public void ReadOrderMsg()
		{
			string xmlData = "";
			string xmlRequest = BuildRequest(xmlData, SendEvents.ReadOrderMsg);
			if (Send2Mccs != null)
				Send2Mccs(xmlRequest);
		}

		public string SeatStatus
		{
			get
			{
				return m_SeatStatus;
			}
		}

		public string NoDiscurbAllow
		{
			get
			{
				return m_nodiscurballow;
			}
		}

		/// <summary>
		/// Has the WebSocket4Net MessageReceived signature. Any exception from OnRecvMsg is logged
		/// as a warning and not passed back to the caller.
		/// </summary>
		private void MessageReceived(object sender, MessageReceivedEventArgs e)
		{
			try
			{
				OnRecvMsg(e.Message);
			}
			catch (Exception err)
			{
				LoggingService.Warn(err);
			}

		}
		//---------------------------------------------------------------------------------
		private void OnRecvMsg(string evt, XmlNode xEvent)
		{
			// Wraps an event name and its XML root for listeners. It serves both events passed
			// through unchanged and events renamed by OnRecvMsg.
			var msgEvt = new MessageEvent(evt, xEvent);
			OnMessageEvent(msgEvt);
		}

		private void OnMessageEvent(MessageEvent msgEvt)
		{
			if (MessageEventReceived != null)
			{
				MessageEventReceived(this, new MessageEventArgs(msgEvt));
			}
		}
		//--------------------------------------------------------------------------------
		private void OnLoginDone(string msg, string LoginDoneStatus)
		{
			// Locking on this serialises LoginDone calls made from different threads.
			lock (this)
			{
				if (LoginDone != null)
				{
					LoginDone(msg, LoginDoneStatus);
				}
			}
		}

		/// <summary>
		/// Signals through LoginDone with two empty strings, under the same lock as OnLoginDone.
		/// </summary>
		private void OnShutdown()
		{
			lock (this)
			{
				if (LoginDone != null)
				{
					LoginDone("", "");
				}
			}
		}
		//--------------------------------------------------------------------------------
		public void Login(string user, string pwd, string status)
		{
			m_UserId = user;
			m_Password = pwd;
			m_SeatStatus = status;
		}


		/// <summary>
		/// Parses one incoming message and dispatches it on the attribute of the /Event root. A
		/// missing root or attribute list makes it return quietly. Parse errors and handler
		/// exceptions are logged by the catch at the end, so a bad message does not stop later
		/// ones.
		/// </summary>
		public void OnRecvMsg(string xml)
		{
			LoggingService.Debug(string.Format("resv xml : {0}", MaskSecrets(xml)));

			try
			{
				XmlDocument xmldoc = new XmlDocument();
				// With a null XmlResolver, XmlDocument does not fetch external DTDs or entities
				// while it loads the text.
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml(xml);

				XmlNode xRoot = xmldoc.SelectSingleNode("/Event");
				if (xRoot == null || xRoot.Attributes == null)
					return;

				XmlAttribute attr = xRoot.Attributes["attribute"];
				string evtName = attr == null ? "" : attr.Value;
				// On login success: mark the user logged in, record the account and extension,
				// work out the server port from webport, read the feature flags, notify LoginDone,
				// save the user list, forward any missed calls, and then request the operator list
				// and the version.
				if (evtName.Equals(RecvEvents.LoginDone))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					IsLogin = true;
					// The user is made current in the config before the lookup, and an unknown
					// account gets a new User entry added to the list.
					App.User.UserId = XmlExtend.GetSingleNodeText(msgEvent.EventData, "account", "").Trim();
					App.Config.UpdataCurrentUserInfo(App.User.UserId);
					User user = App.Config.FindUser(App.User.UserId);
					if (user == null)
					{
						user = new User();
						user.UserId = App.User.UserId;
						App.Config.UserList.Add(user);
					}
					// The extension id comes from the id attribute of the ext node. The admin
					// account always uses "admin" instead.
					App.User.Accounter = XmlExtend.GetAttribute(msgEvent.EventData.SelectSingleNode("ext"), "id", "");
					if (App.User.UserId.Equals("admin")) App.User.Accounter = "admin";
					App.User.sipPass = XmlExtend.GetSingleNodeText(msgEvent.EventData, "extpwd", "").Trim();
					App.User.sipPort = XmlExtend.GetSingleNodeText(msgEvent.EventData, "sipport", "").Trim();
					m_SeatStatus = XmlExtend.GetSingleNodeText(msgEvent.EventData, "status", "").Trim();
					// Any value other than "0" counts as operator, including an empty string from
					// a missing node.
					App.IsOperatort = !(XmlExtend.GetSingleNodeText(msgEvent.EventData, "operator", "").Trim().Equals("0"));
					// webport may hold several addresses separated by '|'. The first entry gives
					// the host; the port is chosen from the entries by one of three rules below.
					string Serverinfo = XmlExtend.GetSingleNodeText(msgEvent.EventData, "webport", "").Trim();
					LoggingService.Debug("ServerProtocol:" + App.User.ServerProtocol + "ServerPort:" + App.User.ServerPort);
					if (!string.IsNullOrEmpty(Serverinfo))
					{
						string[] ss = Serverinfo.Split('|');
						if (ss.Length > 0)
						{
							Match matchOne = Regex.Match(ss[0], @"^?(?<protocol>[^\d]*)://?(?<addr>[\d\.]*):?(?<port>\d+)?");
							if (matchOne.Success)
							{
								App.User.ServerAddr = matchOne.Groups["addr"].Value;
							}
							else
							{
								App.User.ServerAddr = "127.0.0.1";
							}

							// Keeps only the text before the first colon, if there is one, and
							// compares that host part below.
							int comindex = App.User.ServerAddr.IndexOf(':');
							string intranetaddr;
							if (comindex > 0)
							{
								intranetaddr = App.User.ServerAddr.Substring(0, comindex);
							}
							else
							{
								intranetaddr = App.User.ServerAddr;
							}

							// When the host part equals this fixed literal, only the port of the
							// first entry is taken, matched with a pattern that has no protocol
							// part.
							if (intranetaddr.CompareTo("w.com") == 0)
							{
								LoggingService.Debug("w.com");
								Match match = Regex.Match(ss[0], @"(?<addr>[\d\.]*):?(?<port>\d+)?");
								if (match.Success)
								{
									string port = match.Result("${port}");
									if (!string.IsNullOrEmpty(port))
									{
										App.User.ServerPort = Convert.ToInt32(port);
									}
								}
								else
								{
									LoggingService.Debug("addr parse failed");
								}

							}
							else if(IsIPAddress(intranetaddr))
							{
								LoggingService.Debug("IsIPAddress");
								for (int i = 0; i < ss.Length; i++)
								{
									string subss = "";
									Match matchSub = Regex.Match(ss[i], @"^?(?<protocol>[^\d]*)://?(?<addr>[\d\.]*):?(?<port>\d+)?");
									if (matchSub.Success)
									{
										subss = matchSub.Groups["addr"].Value;
										string port = matchSub.Result("${port}");
										if (!string.IsNullOrEmpty(port) && subss.CompareTo(intranetaddr) == 0 && matchSub.Groups["protocol"].Value.Equals("https"))
										{
											App.User.ServerPort = Convert.ToInt32(port);
											break;
										}
									}
									else
									{
										LoggingService.Debug("addr parse failed");
									}
								}
							}
							else
							{
								LoggingService.Debug("get extern ip addr");
								string addr;
								if (ss.Length == 1)
								{
									addr = ss[0];
								}
								else
								{
									addr = ss[1];
								}
								Match match = Regex.Match(addr, @"^?(?<protocol>[^\d]*)://?(?<addr>[\d\.]*):?(?<port>\d+)?");
								if (match.Success)
								{
									string port = match.Result("${port}");
									if (!string.IsNullOrEmpty(port))
									{
										App.User.ServerPort = Convert.ToInt32(port);
										App.User.ServerProtocol = match.Groups["protocol"].Value;
										App.Config.ServerAddr2 = match.Groups["addr"].Value;
									}

								}
								else
								{
									LoggingService.Debug("addr parse failed");
								}
							}
						}
					}
					// When no rule found a port, ServerPort is 443. The protocol is then forced to
					// https, which replaces any protocol set by the branch above.
					if (App.User.ServerPort == 0)
					{
						App.User.ServerPort = 443;
					}
					App.User.ServerProtocol = "https";
					LoggingService.Debug("ServerProtocol:" + App.User.ServerProtocol + "ServerPort:" + App.User.ServerPort);
					App.User.ServerMac = XmlExtend.GetSingleNodeText(msgEvent.EventData, "mac", "");
					App.IsMccsNew = !string.IsNullOrEmpty(XmlExtend.GetSingleNodeText(msgEvent.EventData, "mccsweb", ""));
					App.rtcServer = XmlExtend.GetSingleNodeText(msgEvent.EventData, "webrtcip", "");
					App.isuseWebrtc = !string.IsNullOrEmpty(App.rtcServer);
					// TryParse sets App.mccslang to 0 when lang is missing or not numeric.
					Int32.TryParse(XmlExtend.GetSingleNodeText(msgEvent.EventData, "lang", ""), out App.mccslang);
					LoggingService.DebugFormatted("rtcServer:{0},mcclang:{1}",App.rtcServer,App.mccslang);
					// LoginDone is raised before AutoLogin is cleared and the user list is saved.
					OnLoginDone("", XmlExtend.GetSingleNodeText(msgEvent.EventData, "status", ""));
					App.User.AutoLogin = false;
					App.Config.SaveUserList();
					App.Config.LastUser = App.User.UserId;
					// The event is renamed to MissCallStatus so that listeners receive the same
					// XML root as a missed-call event.
					evtName = evtName.Replace(RecvEvents.LoginDone, RecvEvents.MissCallStatus);
					/*同步问题可能导致未处理第一条未接来电背景灯闪烁*/
					while (MessageEventReceived == null) Thread.Sleep(10);
					// Forwarded only when missnum is present and not "0". The wait above has
					// already blocked this thread until a listener exists.
					if (!XmlExtend.GetSingleNodeText(msgEvent.EventData, "missnum", "").Equals("0") && !XmlExtend.GetSingleNodeText(msgEvent.EventData, "missnum", "").Equals(""))
					{
						OnRecvMsg(evtName, xRoot);
					}
					// The operator list and the version are requested only after the login state
					// has been recorded.
					ReadOP();
					ReadVersion();
				}
				else if (evtName.Equals(RecvEvents.ReadTransrateDone))
				{
					// Each reply appends its page and then requests the next page until
					// AddTransrateList sets the finish flag, so the replies themselves drive the
					// paging loop.
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					AddTransrateList(msgEvent);
					if (!App.AccountListMsg.ReadAccountListFinish)
						ReadTransrate();
				}
				else if (evtName.Equals(RecvEvents.ReadAccountDone))
				{
					// Only the nodiscurballow flag is taken from this event, and only when it is
					// non-empty. The event is not forwarded.
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					string nodisurballow = XmlExtend.GetSingleNodeText(msgEvent.EventData, "nodiscurballow", "").Trim();
					if (!string.IsNullOrEmpty(nodisurballow))
					{
						m_nodiscurballow = nodisurballow;
					}
				}
				else if (evtName.Equals(RecvEvents.LoginFailure))
				{
					// The inner text of the whole Event element becomes the failure message shown
					// through LoginDone.
					IsLogin = false;
					string Message = xRoot.InnerText;
					OnLoginDone(Message, Services.SeatStatus.Offline);
				}
				else if (evtName.Equals(RecvEvents.LogoutDone))
				{
				}
				else if (evtName.Equals(RecvEvents.AccountExit))
				{
					// Remembers the extension of the current account as AccountExitId and saves
					// the user list.
					App.User.AccountExitId = App.User.Accounter;
					App.Config.SaveUserList();
				}
				else if (evtName.Equals(RecvEvents.LoginIP))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					// The trimmed curl text is stored in App.LoginIP. The record-URL branch later
					// uses it as a replacement host.
					App.LoginIP = XmlExtend.GetSingleNodeText(msgEvent.EventData, "curl", "").Trim();
					LoggingService.DebugFormatted("get LoginIP {0}", App.LoginIP);
				}
				else if (evtName.Equals(RecvEvents.ReadVersionDone))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					// Missing nodes leave the version fields as empty strings.
					App.swver = XmlExtend.GetSingleNodeText(msgEvent.EventData, "swver", "");
					App.dbver = XmlExtend.GetSingleNodeText(msgEvent.EventData, "dbver", "");
					App.telebookver = XmlExtend.GetSingleNodeText(msgEvent.EventData, "telebookver", "");
					App.webversion = XmlExtend.GetSingleNodeText(msgEvent.EventData, "webver", "");
				}
				else if (evtName.Equals(RecvEvents.ReadOPDone) || evtName.Equals(RecvEvents.OPChange))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					// '|' separators become commas before the list is stored and shown. ShowOp is
					// called without a null check.
					App.operatornum = XmlExtend.GetSingleNodeText(msgEvent.EventData, "operator", "").Replace('|', ',');
					ShowOp(App.operatornum);
				}
				else if (evtName.Equals(RecvEvents.ReadDialRuleDone))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					// A dialMethod of "0" selects the second resource string after strRemd62, and
					// any other value, including a missing node, selects the first. numberheader
					// is always empty. The concatenated resources are used as the format string,
					// so braces in them are placeholders.
					string numbertype = XmlExtend.GetSingleNodeText(msgEvent.EventData, "dialMethod", "");
					string numberheader = "";
					if (!numbertype.Equals("0"))
					{
						App.DialRule = String.Format((string)Application.Current.FindResource("strRemd62") + (string)Application.Current.FindResource("strRemd63"));
					}
					else
					{
						App.DialRule = String.Format((string)Application.Current.FindResource("strRemd62") + (string)Application.Current.FindResource("strRemd64"), numberheader);
					}
					// The rule is shown together with the current operator list, and the list is
					// requested again when it is still empty.
					ShowOp(App.operatornum);
					if (String.IsNullOrEmpty(App.operatornum))
					{
						ReadOP();
					}
				}
				else if (evtName.Equals(RecvEvents.DialRuleChange))
				{
					// Builds the rule the same way as ReadDialRuleDone but does not request the
					// operator list again.
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					string numbertype = XmlExtend.GetSingleNodeText(msgEvent.EventData, "dialMethod", "");
					string numberheader = "";
					if (!numbertype.Equals("0"))
					{
						App.DialRule = String.Format((string)Application.Current.FindResource("strRemd62") + (string)Application.Current.FindResource("strRemd63"));
					}
					else
					{
						App.DialRule = String.Format((string)Application.Current.FindResource("strRemd62") + (string)Application.Current.FindResource("strRemd64"), numberheader);
					}
					ShowOp(App.operatornum);
				}
				else if (evtName.Equals(RecvEvents.QueryOldDBDone))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					// App.NeedBackupDB changes only when flag is "1": true when olddb is empty,
					// false otherwise. Any other flag leaves it unchanged.
					string flag = XmlExtend.GetSingleNodeText(msgEvent.EventData, "flag", "");
					string olddb = XmlExtend.GetSingleNodeText(msgEvent.EventData, "olddb", "");
					if (flag.Equals("1"))
					{
						if (String.IsNullOrEmpty(olddb))
						{
							App.NeedBackupDB = true;
						}
						else
						{
							App.NeedBackupDB = false;
						}
					}
					if (String.IsNullOrEmpty(App.operatornum))
					{
						ReadOP();
					}
				}
				else if (evtName.Equals(RecvEvents.ErrorReport))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					// ".zip" is appended first, so an empty name becomes exactly ".zip" and is
					// rejected, as is a name without '_'. "log_1" becomes "log_1.zip". The logs
					// are packed and posted only if packing returned a path.
					string filename = XmlExtend.GetSingleNodeText(msgEvent.EventData, "filename", "").Trim() + ".zip";
					if (filename.Equals(".zip") || !filename.Contains("_"))
					{
						LoggingService.WarnFormatted("invalid file name {0} for error report", filename);
						return;
					}
					string uploadurl = Utils.Upload.GetUmsUploadURL(filename);
					string localFile = Utils.Upload.PackLogsFiles(filename);
					if (!string.IsNullOrEmpty(localFile))
					{
						LoggingService.DebugFormatted("{0}, {1}", uploadurl, localFile);
						Utils.Upload.PostFileToServer(uploadurl, localFile);
					}
				}
				else if (evtName.Equals(RecvEvents.WriteConvertText))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					// The name is combined under the web folder beside the executable.
					// IsPathInside rejects names that resolve outside it, such as "..\x.txt" or an
					// absolute path, which Path.Combine returns unchanged.
					string fileName = XmlExtend.GetSingleNodeText(msgEvent.EventData, "fileName", "").Trim();
					string content = XmlExtend.GetSingleNodeText(msgEvent.EventData, "content", "");
					string encode = XmlExtend.GetSingleNodeText(msgEvent.EventData, "encode", "");
					string webDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web");
					string localFile = System.IO.Path.Combine(webDir, fileName);
					if (string.IsNullOrEmpty(fileName) || !IsPathInside(webDir, localFile))
					{
						LoggingService.WarnFormatted("invalid file name {0} for convert text", fileName);
						return;
					}
					Encoding encFrom = Encoding.UTF8;
					Encoding encTo = null;
					// Only the value "GBK" triggers conversion. Any other value writes the content
					// with File.WriteAllText, which uses UTF-8 without a byte-order mark.
					if (encode.Equals("GBK"))
					{
						try
						{
							// Encoding.GetEncoding throws for a name it does not know, and the
							// catch then falls back to gb2312.
							encTo = Encoding.GetEncoding("GB18030") ?? Encoding.GetEncoding("gb2312");
						}
						catch
						{
							encTo = Encoding.GetEncoding("gb2312");
						}
					}
					if (encTo != null)
					{
						// The content is encoded as UTF-8 and converted to the target encoding.
						// Encoding.Convert replaces characters the target cannot represent with
						// its fallback character.
						byte[] bytes = encFrom.GetBytes(content);
						byte[] bytesEncode = Encoding.Convert(encFrom, encTo, bytes);
						File.WriteAllBytes(localFile, bytesEncode);
					}
					else
					{
						File.WriteAllText(localFile, content);
					}
				}
				else if (evtName.Equals(RecvEvents.GetRecordUrlDone) || evtName.Equals(RecvEvents.RecordConvertText))
				{
					MessageEvent msgEvent = new MessageEvent(evtName, xRoot);
					Recordurl = XmlExtend.GetSingleNodeText(msgEvent.EventData, "url", "").Trim();
					Recordid = XmlExtend.GetSingleNodeText(msgEvent.EventData, "id", "").Trim();
					Recordcodec = XmlExtend.GetSingleNodeText(msgEvent.EventData, "codec", "").Trim();
					if (!string.IsNullOrEmpty(App.Config.RecordSite) && Recordurl.StartsWith("http") && Recordurl.Contains("/mcc/Recorder/"))
					{
						if(App.Config.RecordSite.StartsWith("http"))
						Recordurl = App.Config.RecordSite + Recordurl.Substring(Recordurl.IndexOf("/mcc"));
						else
							Recordurl = "http://" + App.Config.RecordSite + Recordurl.Substring(Recordurl.IndexOf("/mcc"));
					}else if (!string.IsNullOrEmpty(App.LoginIP) && Recordurl.StartsWith("http") && Recordurl.Contains("/mcc/Recorder/"))
					{
						if (App.LoginIP.StartsWith("http"))
							Recordurl = App.LoginIP + Recordurl.Substring(Recordurl.IndexOf("/mcc"));
						else
							Recordurl = "http://" + App.LoginIP + Recordurl.Substring(Recordurl.IndexOf("/mcc"));

						LoggingService.DebugFormatted("replace Recordurl to {0}",Recordurl);
					}
					else if(!string.IsNullOrEmpty(App.Config.PbxRecordSite) && Recordurl.StartsWith("http") && !Recordurl.Contains("/mcc/Recorder/"))
					{
						if(App.Config.PbxRecordSite.StartsWith("http"))
						Recordurl = App.Config.PbxRecordSite + Recordurl.Substring(Recordurl.IndexOf("/mcc"));
						else
							Recordurl = "http://" + App.Config.PbxRecordSite + Recordurl.Substring(Recordurl.IndexOf("/mcc"));
					}
					
					// Downloads and conversions run on separate background threads so this handler
					// returns at once. IsBackground lets the process exit while they are still
					// running.
					if (evtName.Equals(RecvEvents.GetRecordUrlDone))
					{
						Thread thread = new Thread(new ThreadStart(HandleRecorder));
						thread.IsBackground = true;
						thread.Start();
					}
					else if (evtName.Equals(RecvEvents.RecordConvertText))
					{
						Thread thread = new Thread(new ThreadStart(HandleRecordConvertText));
						thread.IsBackground = true;
						thread.Start();
					}
				}
				else if (evtName.Equals(RecvEvents.UsbMiss) && !App.User.IsLogin)
				{
					//不是任务并且未登陆，认为是USB插入导致的消息
					var msgEvent = new MessageEvent(evtName, xRoot);
					// A safeflag of "0" selects strRemd27 and any other value selects strRemd26,
					// reported through LoginDone as an Offline login result. While logged in,
					// UsbMiss skips this branch and is forwarded by the final else.
					String strError = XmlExtend.GetSingleNodeText(msgEvent.EventData, "safeflag", "").Equals("0") ? (string)Application.Current.FindResource("strRemd27") : (string)Application.Current.FindResource("strRemd26");
					OnLoginDone(strError, Services.SeatStatus.Offline);
				}
				else if (evtName.Equals(RecvEvents.Conference))
				{
					var msgEvent = new MessageEvent(evtName, xRoot);
					// The attribute of the Room element selects the renamed event: Update or
					// Close. Any other value consumes the event without forwarding it.
					string attribute = XmlExtend.GetAttribute(msgEvent.EventData.SelectSingleNode("Room"), "attribute", "");

					if (attribute.Equals("Update"))
					{
						evtName = evtName.Replace(RecvEvents.Conference, RecvEvents.ConferenceUpdate);
						OnRecvMsg(evtName, xRoot);
					}
					else if (attribute.Equals("Close"))
					{
						evtName = evtName.Replace(RecvEvents.Conference, RecvEvents.ConferenceClose);
						OnRecvMsg(evtName, xRoot);
					}
				}
				else if (evtName.Equals(RecvEvents.UpgradeWeb))
				{
					// Stores the account, password and remember flag in the current user, turns on
					// AutoLogin, saves the list, and passes the raw webport text as ServerAddr and
					// to UpgradeWeb, which has no null check.
					var msgEvent = new MessageEvent(evtName, xRoot);
					string Serverinfo = XmlExtend.GetSingleNodeText(msgEvent.EventData, "webport", "").Trim();
					App.User.UserId = XmlExtend.GetSingleNodeText(msgEvent.EventData, "account", "").Trim();
					App.Config.UpdataCurrentUserInfo(App.User.UserId);
					User user = App.Config.FindUser(App.User.UserId);
					if (user == null)
					{
						user = new User();
						user.UserId = App.User.UserId;
						App.Config.UserList.Add(user);
					}
					App.User.ServerAddr = Serverinfo;
					App.User.Accounter = XmlExtend.GetSingleNodeText(msgEvent.EventData, "account", "").Trim();
					App.User.Password = XmlExtend.GetSingleNodeText(msgEvent.EventData, "password", "").Trim();
					App.User.IsRemberPwd = XmlExtend.GetSingleNodeText(msgEvent.EventData, "rememberpwd", "").Trim().Equals("1");
					App.User.AutoLogin = true;
					App.Config.SaveUserList();
					App.Config.LastUser = App.User.UserId;
					UpgradeWeb(Serverinfo);
				}
				else if (evtName.Equals(RecvEvents.MccsHistory))
				{
					// BeginInvoke creates the window on the WPF dispatcher thread, as WPF requires
					// for UI objects, and returns without waiting. The window opens only while
					// App.ShowmccsHistory is false.
					if (!App.ShowmccsHistory)
					{
						Application.Current.Dispatcher.BeginInvoke((Action)(() =>
						{
							mccsHistoryDlg mccshistorywin = new mccsHistoryDlg();
							mccshistorywin.Show();
						}));
					}
				}

				else
				{
					// Events with no branch of their own reach listeners unchanged.
					OnRecvMsg(evtName, xRoot);
				}
			}
			catch (Exception ex)
			{
				LoggingService.Error(ex);
			}
		}

		/// <summary>
		/// Resolves both paths with GetFullPath and appends exactly one separator to the base, so
		/// "C:\app\web" does not match "C:\app\website\x". The comparison ignores case. The base
		/// folder itself returns false, and any exception from path resolution returns false.
		/// </summary>
		private static bool IsPathInside(string baseDir, string path)
		{
			try
			{
				string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string fullPath = Path.GetFullPath(path);
				return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// A missing file returns false. A name whose extension is not exactly ".wav" passes
		/// without inspection. A .wav file must start with the four bytes "RIFF"; otherwise it is
		/// deleted after a 500 ms pause and false is returned. Exceptions are logged and give
		/// false.
		/// </summary>
		private bool checkWavFile(string fileName)
		{
			try
			{
				var fi = new FileInfo(fileName);
				if (!fi.Exists) return false;
				if (!fi.Extension.Equals(".wav"))
					return true;
				FileStream FileReader = File.OpenRead(fileName);
				byte[] readBuffer = new byte[4];
				FileReader.Read(readBuffer, 0, 4);
				FileReader.Close();
				if (Encoding.Default.GetString(readBuffer).Equals("RIFF")) return true;
				Thread.Sleep(500);
				File.Delete(fileName);
			}
			catch (Exception ex)
			{
				LoggingService.DebugFormatted("check wav file {0} fail {1}", fileName, ex.Message);
			}
			return false;
		}
		/// <summary>
		/// Runs on a background thread. It first tries a direct download of Recordurl into the wav
		/// folder. A valid wav is handed to the player at once; a downloaded but invalid file
		/// produces an error dialog. If the direct download failed or the URL has no "http", the
		/// recording is rebuilt from its send and receive halves according to Recordcodec.
		/// </summary>
		private void HandleRecorder()
		{
			WebClientEx webClient = new WebClientEx();
			webClient.Timeout = 5000;
			string localWav = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1);
			bool isDownloadOK = true;
			bool isconvertsuccessg729send = false;
			bool isconvertsuccessg729recv = false;

			var localWavDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wav");
			if (!IsPathInside(localWavDir, localWav))
			{
				LoggingService.WarnFormatted("invalid record file name {0}", localWav);
				webClient.Dispose();
				return;
			}
			try
			{
				if (!Directory.Exists(localWavDir))
				{
					Directory.CreateDirectory(localWavDir);
				}
			}
			catch (Exception ex)
			{
				LoggingService.DebugFormatted("create local wav directory {0} failed {1}", localWavDir, ex.Message);
				webClient.Dispose();
				return;
			}
			try
			{
				// Set to false first so that a URL without "http" counts as not downloaded and
				// goes to the codec path. A file already on disk counts as a successful download.
				isDownloadOK = false;
				if (Recordurl.Contains("http"))
				{
					if (!File.Exists(localWav))
					{
						// This replaces the ServicePointManager callback for the whole AppDomain.
						// From then on, every HttpWebRequest and WebClient accepts only
						// certificates with no SSL policy errors.
						ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
						webClient.DownloadFile(new Uri(Recordurl), localWav);

					}
					isDownloadOK = true;
				}
			}
			catch (Exception ex)
			{
				LoggingService.Error(ex);
				LoggingService.DebugFormatted("codec {2} download {0} fail, local {1}",
					Recordurl, localWav, Recordcodec);
				isDownloadOK = false;
			}
			if (isDownloadOK && checkWavFile(localWav))
			{
				// A valid file is reported as loading and then as ready, one call after the other.
				ShowPlayer(0, localWav);
				webClient.Dispose();
				ShowPlayer(1, localWav);
				return;
			}
			else if (isDownloadOK)
			{
				webClient.Dispose();
				Application.Current.Dispatcher.BeginInvoke((Action)(() =>
				{
					LoggingService.Error(string.Format("invalid wav file {0}", localWav));
					new MessageDlg(MessageBoxImage.Exclamation)
					{
						Message = (string)Application.Current.FindResource("strRemd71"),
						txtMessage = { FontSize = 14.33 },
						Title = (string)Application.Current.FindResource("strError"),
						Owner = Application.Current.MainWindow
					}.ShowDialog();
				}));
				return;
			}


			// g711 recordings take the pcm branch below.
			if (Recordcodec.Equals("g711"))
				Recordcodec = "pcm";

			// Reset to true so that the branches below only have to clear it on failure.
			isDownloadOK = true;
			LoggingService.Debug(string.Format("{0}", localWav));

			try
			{
				if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "wav"))
				{
					Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "wav");
				}
				if (Recordcodec.Equals("g729") || Recordcodec.Equals("g722"))
				{
					// The intermediate names use the text between the last '/' and the first
					// ".wav", so ".../a.wav" gives "a_send.dat" and "a_recv.dat", or "a_send.722"
					// and "a_recv.722" for g722. A URL with no ".wav" after its last '/' makes
					// Substring throw, which ends in the catch below.
					string localWav1 = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1, Recordurl.IndexOf(".wav") - Recordurl.LastIndexOf('/') - 1) + "_send.dat";
					string localWav2 = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1, Recordurl.IndexOf(".wav") - Recordurl.LastIndexOf('/') - 1) + "_recv.dat";
					if (Recordcodec.Equals("g722"))
					{
						localWav1 = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1, Recordurl.IndexOf(".wav") - Recordurl.LastIndexOf('/') - 1) + "_send.722";
						localWav2 = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1, Recordurl.IndexOf(".wav") - Recordurl.LastIndexOf('/') - 1) + "_recv.722";
					}
					string wavhead;
					if (Recordurl.Contains("http"))
					{
						wavhead = Recordurl.Substring(0, Recordurl.IndexOf(".wav"));
					}
					else
					{
						wavhead = string.Format("{0}://{1}{2}{3}", App.User.ServerProtocol, App.User.ServerAddr, App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort,
					   Recordurl.Substring(0, Recordurl.IndexOf(".wav")));
					}
					ShowPlayer(0, localWav);
					if (!File.Exists(localWav))
					{
						LoggingService.Debug(wavhead);
						ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
						// Each half is downloaded on its own, and a failed download is swallowed.
						// The two flags record which halves arrived.
						try
						{
							if (Recordcodec.Equals("g729")) {
								webClient.DownloadFile(new Uri(wavhead + "_send.dat"), localWav1);
							} else {
								webClient.DownloadFile(new Uri(wavhead + "_send.722"), localWav1);
							}
							isconvertsuccessg729send = true;
						}
						catch
						{
						}
						try
						{
							if (Recordcodec.Equals("g729")) {
								webClient.DownloadFile(new Uri(wavhead + "_recv.dat"), localWav2);
							} else {
								webClient.DownloadFile(new Uri(wavhead + "_recv.722"), localWav2);
							}
							isconvertsuccessg729recv = true;
						}
						catch
						{
						}

						int localWavResult;
						// rtpconv gets both halves, or the one that arrived with null for the
						// other. A result of -1 marks failure. With no halves at all, the
						// exception thrown here is handled by the catch below, which shows player
						// state 2 and an error dialog.
						if (isconvertsuccessg729send && isconvertsuccessg729recv)
							localWavResult = Win32Utils.rtpconv(localWav1, localWav2);
						else if (isconvertsuccessg729send)
							localWavResult = Win32Utils.rtpconv(localWav1, null);
						else if (isconvertsuccessg729recv)
							localWavResult = Win32Utils.rtpconv(localWav2, null);
						else
						{
							isDownloadOK = false;
							throw (new Exception("file not find"));
						}
						if (localWavResult == -1)
							isDownloadOK = false;
						// The intermediate files are deleted after a short pause. File.Delete does
						// not throw for a file that was never downloaded.
						Thread.Sleep(100);
						File.Delete(localWav1);
						File.Delete(localWav2);
					}
				}
				else if (Recordcodec.Equals("mp3"))
				{
					ShowPlayer(0, localWav);
					if (!File.Exists(localWav))
					{
						LoggingService.Debug(Recordurl);
						Recordurl = string.Format("{0}/record?file={1}", Recordurl.Substring(0, Recordurl.LastIndexOf('/')), Recordurl.Substring(Recordurl.LastIndexOf('/') + 1));
						ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
						try
						{
							webClient.DownloadFile(new Uri(Recordurl), localWav);
						}
						catch
						{
							isDownloadOK = false;
							Recordurl = Recordurl.Replace(".mp3", ".wav");
							localWav = localWav.Replace(".mp3", ".wav");
							webClient.DownloadFile(new Uri(Recordurl), localWav);
							isDownloadOK = true;
						}
					}
				}
				else if (Recordcodec.Equals("pcm") || Recordcodec.Equals("dat") || Recordcodec.Equals("722"))
				{
					// Unlike the g729 branch, these names keep the whole file name, so "a.wav"
					// gives "a.wav_send.pcm", and wavhead keeps the full URL. The suffix depends
					// on the codec: .pcm, .dat or .722.
					string sendwavpcm = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_send.pcm";
					string recvwavpcm = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_recv.pcm";
					if (Recordcodec.Equals("dat"))
					{
						sendwavpcm = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_send.dat";
						recvwavpcm = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_recv.dat";
					}
					else if (Recordcodec.Equals("722"))
					{
						sendwavpcm = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_send.722";
						recvwavpcm = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_recv.722";
					}
					string wavhead;
					if (Recordurl.Contains("http"))
					{
						wavhead = Recordurl;
					}
					else
					{
						wavhead = string.Format("{0}://{1}{2}{3}", App.User.ServerProtocol, App.User.ServerAddr, App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort,
					Recordurl);
					}
					ShowPlayer(0, localWav);
					if (!File.Exists(localWav))
					{
						LoggingService.Debug(wavhead);
						ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
						try
						{
							if (Recordcodec.Equals("dat"))
							{
								webClient.DownloadFile(new Uri(wavhead + "_send.dat"), sendwavpcm);
							}
							else if (Recordcodec.Equals("722"))
							{
								webClient.DownloadFile(new Uri(wavhead + "_send.722"), sendwavpcm);
							}
							else
							{
								webClient.DownloadFile(new Uri(wavhead + "_send.pcm"), sendwavpcm);
							}

							isconvertsuccessg729send = true;
						}
						catch
						{
							// If the send half fails, both local names switch to .pcma and the
							// .pcma send file is fetched. The receive fallback writes to whatever
							// name recvwavpcm holds at that point. A failure inside either
							// fallback propagates to the catch below.
							sendwavpcm = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_send.pcma";
							recvwavpcm = AppDomain.CurrentDomain.BaseDirectory + "wav\\" + Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_recv.pcma";
							webClient.DownloadFile(new Uri(wavhead + "_send.pcma"), sendwavpcm);
							isconvertsuccessg729send = true;
						}
						try
						{
							if (Recordcodec.Equals("dat"))
							{
								webClient.DownloadFile(new Uri(wavhead + "_recv.dat"), recvwavpcm);
							}
							else if (Recordcodec.Equals("722"))
							{
								webClient.DownloadFile(new Uri(wavhead + "_recv.722"), recvwavpcm);
							}
							else
							{
								webClient.DownloadFile(new Uri(wavhead + "_recv.pcm"), recvwavpcm);
							}

							isconvertsuccessg729recv = true;
						}
						catch
						{
							webClient.DownloadFile(new Uri(wavhead + "_recv.pcma"), recvwavpcm);
							isconvertsuccessg729recv = true;
						}

						int localWavResult;
						if (isconvertsuccessg729send && isconvertsuccessg729recv)
							localWavResult = Win32Utils.rtpconv(sendwavpcm, recvwavpcm);
						else if (isconvertsuccessg729send)
							localWavResult = Win32Utils.rtpconv(sendwavpcm, null);
						else if (isconvertsuccessg729recv)
							localWavResult = Win32Utils.rtpconv(recvwavpcm, null);
						else
						{
							isDownloadOK = false;
							throw (new Exception("file not find"));
						}

						if (localWavResult == -1)
							isDownloadOK = false;
						Thread.Sleep(100);
						File.Delete(sendwavpcm);
						File.Delete(recvwavpcm);
					}
				}
				// The result is checked once more. A valid wav is shown as ready, and a file that
				// fails the check produces an error dialog. When conversion returned -1,
				// isDownloadOK is false and nothing is shown.
				if (isDownloadOK && checkWavFile(localWav))
				{
					LoggingService.Debug("isConvertOK");
					ShowPlayer(1, localWav);
				}
				else if (isDownloadOK)
				{
					Application.Current.Dispatcher.BeginInvoke((Action)(() =>
					{
						LoggingService.Error(string.Format("invalid wav file {0}", localWav));
						new MessageDlg(MessageBoxImage.Exclamation)
						{
							Message = (string)Application.Current.FindResource("strRemd71"),
							txtMessage = { FontSize = 14.33 },
							Title = (string)Application.Current.FindResource("strError"),
							Owner = Application.Current.MainWindow
						}.ShowDialog();
					}));
				}
				return;
			}
			catch (Exception ex)
			{
				// Any exception from the reconstruction reports player state 2 and shows the
				// strRemd45 error dialog. The finally block disposes the WebClient on every exit
				// from this try.
				ShowPlayer(2, localWav);
				Application.Current.Dispatcher.BeginInvoke((Action)(() =>
				{
					LoggingService.Error(ex);
					new MessageDlg(MessageBoxImage.Exclamation)
					{
						Message = (string)Application.Current.FindResource("strRemd45"),
						txtMessage = { FontSize = 14.33 },
						Title = (string)Application.Current.FindResource("strError"),
						Owner = Application.Current.MainWindow
					}.ShowDialog();
				}));
				return;
			}
			finally
			{
				webClient.Dispose();
			}
		}




		/// <summary>
		/// Runs on a background thread and always ends with one recordConvertTextDone call through
		/// DoScript. Code 1 means no VoiceConvertTextSite is set, and code 2 means the recording
		/// could not be fetched. Otherwise the server's reply, or an empty string after an
		/// exception, is escaped with MainWindow.EscapeJs and placed inside single quotes.
		/// </summary>
		private void HandleRecordConvertText()
		{
			string result = "";


			string URL = App.Config.VoiceConvertTextSite;
			if (URL == "")
			{
				LoggingService.DebugFormatted("voice convert site not config");
				DoScript("recordConvertTextDone('{\"code\": 1}')");
				return;
			}
			URL += "/conference/ist/upload";

			string localFile = DownloadRecorder();
			if (localFile == "")
			{
				LoggingService.DebugFormatted("get record file failed");
				DoScript("recordConvertTextDone('{\"code\": 2}')");
				return;
			}

			try
			{
				result = postFileToServer(URL, localFile);
			}
			catch
			{
				result = "";
			}

			DoScript("recordConvertTextDone('" + MainWindow.EscapeJs(result) + "')");
		}
		/// <summary>
		/// Returns the local path of a playable recording, or an empty string on failure, and never
		/// shows UI. It follows the same codec rules as HandleRecorder: a direct download for http
		/// URLs, then reconstruction from send and receive halves.
		/// </summary>
		public string DownloadRecorder()
		{
			WebClientEx webClient = new WebClientEx();
			webClient.Timeout = 5000;
			var localWavDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wav");
			// The file name after the last '/' must resolve inside the wav folder; otherwise the
			// method returns "" at once.
			var localWav = System.IO.Path.Combine(localWavDir, Recordurl.Substring(Recordurl.LastIndexOf('/') + 1));
			if (!IsPathInside(localWavDir, localWav))
			{
				LoggingService.WarnFormatted("invalid record file name {0}", localWav);
				webClient.Dispose();
				return "";
			}
			ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
			try
			{
				if (!Directory.Exists(localWavDir))
				{
					Directory.CreateDirectory(localWavDir);
				}
			}
			catch (Exception ex)
			{
				LoggingService.DebugFormatted("create local wav directory {0} failed {1}", localWavDir, ex.Message);
				return "";
			}
			// For an http URL, a file already on disk is returned without checking its header. A
			// failed download falls through to the codec paths below.
			if (Recordurl.StartsWith("http"))
			{
				if (!File.Exists(localWav))
				{
					try
					{
						webClient.DownloadFile(new Uri(Recordurl), localWav);
						return localWav;
					}
					catch (Exception ex)
					{
						LoggingService.Error(ex);
						LoggingService.DebugFormatted("codec {2} download {0} fail, local {1}",
							Recordurl, localWav, Recordcodec);
					}
				}
				else
				{
					return localWav;
				}
			}
			if (Recordcodec.Equals("g711"))
				Recordcodec = "pcm";
			bool isDownloadOKSend=false, isDownloadOKRecv=false;
			string SendWav = "", RecvWav = "" ,url="";

			// Each known codec sets the send and receive names. mp3 is handled inline with the
			// same query rewrite and .wav retry as HandleRecorder, returning "" after the second
			// failure. A codec with no branch leaves both names empty, so the result ends up as
			// "".
			if (Recordcodec.Equals("g729")) {
				SendWav = System.IO.Path.Combine(localWavDir, Recordurl.Substring(Recordurl.LastIndexOf('/') + 1, Recordurl.IndexOf(".wav") - Recordurl.LastIndexOf('/') - 1) + "_send.dat");
				RecvWav = System.IO.Path.Combine(localWavDir,Recordurl.Substring(Recordurl.LastIndexOf('/') + 1, Recordurl.IndexOf(".wav") - Recordurl.LastIndexOf('/') - 1) + "_recv.dat");
			} else if (Recordcodec.Equals("g722")) {
				SendWav = System.IO.Path.Combine(localWavDir,Recordurl.Substring(Recordurl.LastIndexOf('/') + 1, Recordurl.IndexOf(".wav") - Recordurl.LastIndexOf('/') - 1) + "_send.722");
				RecvWav = System.IO.Path.Combine(localWavDir,Recordurl.Substring(Recordurl.LastIndexOf('/') + 1, Recordurl.IndexOf(".wav") - Recordurl.LastIndexOf('/') - 1) + "_recv.722");
			} else if (Recordcodec.Equals("pcm")) {
				SendWav = System.IO.Path.Combine(localWavDir, Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_send.pcm");;
				RecvWav = System.IO.Path.Combine(localWavDir,Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_recv.pcm");
			} else if (Recordcodec.Equals("dat")) {
				SendWav = System.IO.Path.Combine(localWavDir, Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_send.dat");
				RecvWav = System.IO.Path.Combine(localWavDir,Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_recv.dat");
			} else if (Recordcodec.Equals("722")) {
				SendWav = System.IO.Path.Combine(localWavDir,Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_send.722");
				RecvWav = System.IO.Path.Combine(localWavDir,Recordurl.Substring(Recordurl.LastIndexOf('/') + 1) + "_recv.722");
			} else if (Recordcodec.Equals("mp3")) {
				if (!File.Exists(localWav))
				{
					LoggingService.Debug(Recordurl);
					Recordurl = string.Format("{0}/record?file={1}", Recordurl.Substring(0, Recordurl.LastIndexOf('/')), Recordurl.Substring(Recordurl.LastIndexOf('/') + 1));
					try
					{
						webClient.DownloadFile(new Uri(Recordurl), localWav);
						return localWav;
					}
					catch
					{
						LoggingService.DebugFormatted("codec {2} download {0} fail, local {1}",
							Recordurl, localWav, Recordcodec);
						Recordurl = Recordurl.Replace(".mp3", ".wav");
						localWav = localWav.Replace(".mp3", ".wav");
						try
						{
							webClient.DownloadFile(new Uri(Recordurl), localWav);
							return localWav;
						}
						catch
						{
							LoggingService.DebugFormatted("codec {2} download {0} fail, local {1}",
							Recordurl, localWav, Recordcodec);
							return "";
						}
					}
				}
			}

			// The remote base is built as in HandleRecorder: ".wav" is stripped for g729 and g722,
			// and the full URL is kept for pcm, dat and 722.
			if (Recordcodec.Equals("g729") || Recordcodec.Equals("g722"))
			{
				if (Recordurl.Contains("http"))
				{
					url = Recordurl.Substring(0, Recordurl.IndexOf(".wav"));
				}
				else
				{
					url = string.Format("{0}://{1}{2}{3}", App.User.ServerProtocol, App.User.ServerAddr, App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort,
					   Recordurl.Substring(0, Recordurl.IndexOf(".wav")));
				}
			}
			else if (Recordcodec.Equals("pcm") || Recordcodec.Equals("dat") || Recordcodec.Equals("722"))
			{
				if (Recordurl.Contains("http"))
				{
					url = Recordurl;
				}
				else
				{
					url = string.Format("{0}://{1}{2}{3}", App.User.ServerProtocol, App.User.ServerAddr, App.User.ServerPort == 80 ? "" : ":" + App.User.ServerPort,
				Recordurl);
				}
			}

			try
			{
				if (SendWav == "")
				{
					isDownloadOKSend = false;
				}
				else if (Recordcodec.Equals("g729"))
				{
					webClient.DownloadFile(new Uri(url + "_send.dat"), SendWav);
				}
				else if (Recordcodec.Equals("g722"))
				{
					webClient.DownloadFile(new Uri(url + "_send.722"), SendWav);
				}
				else if (Recordcodec.Equals("dat"))
				{
					webClient.DownloadFile(new Uri(url + "_send.dat"), SendWav);
				}
				else if (Recordcodec.Equals("722"))
				{
					webClient.DownloadFile(new Uri(url + "_send.722"), SendWav);
				}
				else if (Recordcodec.Equals("pcm"))
				{
					webClient.DownloadFile(new Uri(url + "_send.pcm"), SendWav);
				}
				else
				{
					isDownloadOKSend = false;
				}
				// Success is recorded only when a name was set and the download did not throw. An
				// exception leaves the flag false.
				isDownloadOKSend = SendWav != "";
			}
			catch
			{
				LoggingService.DebugFormatted("codec {2} download {0} fail, local {1}",
					url + "_send.722",
					SendWav, Recordcodec);
				isDownloadOKSend = false;
			}
			try
			{
				if (RecvWav == "")
				{
					isDownloadOKRecv = false;
				}
				else if(Recordcodec.Equals("g729"))
				{
					webClient.DownloadFile(new Uri(url + "_recv.dat"), RecvWav);
				}
				else if (Recordcodec.Equals("g722"))
				{
					webClient.DownloadFile(new Uri(url + "_recv.722"), RecvWav);
				}
				else if (Recordcodec.Equals("dat"))
				{
					webClient.DownloadFile(new Uri(url + "_recv.dat"), RecvWav);
				}
				else if (Recordcodec.Equals("722"))
				{
					webClient.DownloadFile(new Uri(url + "_recv.722"), RecvWav);
				}
				else if (Recordcodec.Equals("pcm"))
				{
					webClient.DownloadFile(new Uri(url + "_recv.pcm"), RecvWav);
				}
				else
				{
					isDownloadOKRecv = false;
				}
				isDownloadOKRecv = RecvWav != "";
			}
			catch
			{
				LoggingService.DebugFormatted("codec {2} download {0} fail, local {1}",
					url + "_recv.722",
					RecvWav, Recordcodec);
				isDownloadOKRecv = false;
			}
			// Same combination as in HandleRecorder. With no halves the result is set to -1
			// instead of throwing.
			int localWavResult;
			if (isDownloadOKSend && isDownloadOKRecv)
				localWavResult = Win32Utils.rtpconv(SendWav, RecvWav);
			else if (isDownloadOKSend)
				localWavResult = Win32Utils.rtpconv(SendWav, null);
			else if (isDownloadOKRecv)
				localWavResult = Win32Utils.rtpconv(RecvWav, null);
			else
				localWavResult = -1;
			// File.Delete throws for an empty name, and the catch swallows that. If the first
			// delete throws, the second file is not deleted.
			try
			{
				Thread.Sleep(100);
				File.Delete(SendWav);
				File.Delete(RecvWav);
			}
			catch
			{
			}

			// Any result other than -1 returns the local path. The file content is not checked.
			if (localWavResult != -1)
				return localWav;
			return "";
		}

		/// <summary>
		/// Sends the whole file as one multipart/form-data part named "voice" and returns the
		/// response body read as UTF-8. Returns "" when the file cannot be opened. Exceptions from
		/// the request or the response reach the caller.
		/// </summary>
		public static string postFileToServer(string postURL, string uploadFileName)
		{
			string result = "";
			byte[] uploadFileContent;

			// Each delimiter line in the body is "--" followed by the boundary given in
			// ContentType, and the closing delimiter also ends with "--", as multipart framing
			// requires.
			string endFileBinMark = "\r\n\r\n------WebKitFormBoundaryNKFeu63Ti4RngOdy--\r\n";
			String fileFormat = "------WebKitFormBoundaryNKFeu63Ti4RngOdy\r\nContent-Disposition: form-data; name=\"voice\"; filename=\"{0}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
			try
			{
				FileStream fs = new FileStream(uploadFileName, FileMode.Open);
				uploadFileContent = new byte[fs.Length];
				fs.Read(uploadFileContent, 0, uploadFileContent.Length);
				fs.Close();
			}
			catch
			{
				return result;
			}

			string sfileFormat = string.Format(fileFormat, Path.GetFileName(uploadFileName));
			byte[] fileFormatBin = System.Text.Encoding.UTF8.GetBytes(sfileFormat);
			byte[] endFileBinMarkBin = System.Text.Encoding.UTF8.GetBytes(endFileBinMark);

			HttpWebRequest request = (WebRequest.Create(postURL)) as HttpWebRequest;
			request.Method = "POST";
			request.Accept = "application/xml, text/xml,*/*";
			request.KeepAlive = true;
			request.ContentType = "multipart/form-data; boundary =----WebKitFormBoundaryNKFeu63Ti4RngOdy";
			// The length is the exact sum of the three parts, which are then written in the same
			// order: part header, file bytes, closing boundary.
			request.ContentLength = fileFormatBin.Length + uploadFileContent.Length + endFileBinMarkBin.Length;
			using (Stream requestStream = request.GetRequestStream())
			{
				requestStream.Write(fileFormatBin, 0, fileFormatBin.Length);

				requestStream.Write(uploadFileContent, 0, uploadFileContent.Length);
				requestStream.Write(endFileBinMarkBin, 0, endFileBinMarkBin.Length);

			}
			using (var response = request.GetResponse())
			{
				using (var sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				{
					result = sr.ReadToEnd();
				}
			}
			return result;
		}


		public static bool IsIPAddress(string input)
		{
			bool bResult = false;
			if (string.IsNullOrEmpty(input) || input.Length < 7 || input.Length > 15)
				return bResult;
			System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^([1-9]?\d|1\d\d|2[0-4]\d|25[0-5])\.([1-9]?\d|1\d\d|2[0-4]\d|25[0-5])\.([1-9]?\d|1\d\d|2[0-4]\d|25[0-5])\.([1-9]?\d|1\d\d|2[0-4]\d|25[0-5])$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			return rx.IsMatch(input);
		}

		/// <summary>
		/// No resources are released here.
		/// </summary>
		public void Dispose()
		{
		}

		private void CloseWebSocket()
		{

		}


	}
}
