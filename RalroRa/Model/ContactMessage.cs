/*
 * Represents an incoming-call notification whose fields are WPF dependency properties, so views
 * can bind to them. ReadFrom fills the fields from a MessageEvent's XML payload, shortens long
 * company and note text for display, and falls back to the phone number when no name is given. It
 * then hands the event on to the base class. The view and reject commands are plain settable
 * properties with no default value here.
 */
using System.Windows;
using RalroRa.Utils;

namespace RalroRa.Model
{
    internal class ContactMessage : BaseMessage
    {
        /// <summary>
        /// The title comes from the application resource "strCallIn"; FindResource throws when no
        /// such key exists, so construction needs a running Application with that resource loaded.
        /// </summary>
        public ContactMessage()
            : base(Application.Current.FindResource("strCallIn").ToString())
        {
        }

        /// <summary>
        /// Every property below is registered with a null default, so any field that is never read
        /// or set stays null.
        /// </summary>
        public static readonly DependencyProperty PhoneNoProperty =
           DependencyProperty.Register("PhoneNo", typeof(string), typeof(ContactMessage), new PropertyMetadata(null));
        /// <summary>
        /// 号码
        /// </summary>
        public string PhoneNo
        {
            get { return (string)GetValue(PhoneNoProperty); }
            set { SetValue(PhoneNoProperty, value); }
        }

        public static readonly DependencyProperty NameProperty =
         DependencyProperty.Register("Name", typeof(string), typeof(ContactMessage), new PropertyMetadata(null));
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }


        public static readonly DependencyProperty CallIdProperty =
         DependencyProperty.Register("CallId", typeof(string), typeof(ContactMessage), new PropertyMetadata(null));
        /// <summary>
        /// 该通电话的标识
        /// </summary>
        public string CallId
        {
            get { return (string)GetValue(CallIdProperty); }
            set { SetValue(CallIdProperty, value); }
        }


        public static readonly DependencyProperty CallTypeProperty =
         DependencyProperty.Register("CallType", typeof(string), typeof(ContactMessage), new PropertyMetadata(null));
        /// <summary>
        /// 电话类型
        /// </summary>
        public string CallType
        {
            get { return (string)GetValue(CallTypeProperty); }
            set { SetValue(CallTypeProperty, value); }
        }


        public static readonly DependencyProperty CallCompanyProperty =
         DependencyProperty.Register("CallCompany", typeof(string), typeof(ContactMessage), new PropertyMetadata(null));
        /// <summary>
        /// 该号码所属单位
        /// </summary>
        public string CallCompany
        {
            get { return (string)GetValue(CallCompanyProperty); }
            set { SetValue(CallCompanyProperty, value); }
        }


        public static readonly DependencyProperty CallNoteProperty =
         DependencyProperty.Register("CallNote", typeof(string), typeof(ContactMessage), new PropertyMetadata(null));
        /// <summary>
        /// 记录备注
        /// </summary>
        public string CallNote
        {
            get { return (string)GetValue(CallNoteProperty); }
            set { SetValue(CallNoteProperty, value); }
        }

        public static readonly DependencyProperty RejectContentProperty =
        DependencyProperty.Register("RejectContent", typeof(string), typeof(ContactMessage), new PropertyMetadata(null));
        public string RejectContent
        {
            get { return (string)GetValue(RejectContentProperty); }
            set { SetValue(RejectContentProperty, value); }
        }

        public override BaseMessage ReadFrom(MessageEvent msg)
        {
            // Type, id and phone number come from attributes of the call node; when that node is
            // absent these three keep their previous values, which are null on a new instance.
            var phoneNode = msg.EventData.SelectSingleNode("call");
            if (phoneNode != null)
            {
                CallType = phoneNode.GetAttribute("type", "");
                CallId = phoneNode.GetAttribute("id", "");
                PhoneNo = phoneNode.GetAttribute("curtele", "");
            }

            msg.EventData.GetSingleNodeText("teleattr", "");
            Name = msg.EventData.GetSingleNodeText("name", "");
            CallCompany = msg.EventData.GetSingleNodeText("company", "");
            // Company text longer than 13 characters is cut to its first 13 plus "...", so a
            // 20-character name becomes 16 characters; 13 or fewer is left as is.
            if (CallCompany.Length > 13)
            {
                CallCompany = string.Format("{0}...", CallCompany.Substring(0, 13));
            }
            CallNote = msg.EventData.GetSingleNodeText("note", "");
            // Notes follow the same rule with a 15-character limit: a 15-character note is
            // unchanged, but a 16-character one becomes its first 15 characters plus "...".
            if (CallNote.Length > 15)
            {
                CallNote = string.Format("{0}...", CallNote.Substring(0, 15));
            }

            // An empty or missing name shows the phone number instead, and that number can itself
            // be null if no call node was read.
            if (string.IsNullOrEmpty(Name))
            {
                Name = PhoneNo;
            }
            // Callers receive whatever the base ReadFrom returns, and the base handling runs only
            // after all of these fields are set.
            return base.ReadFrom(msg);
        }

        /// <summary>
        /// Both commands are auto-properties rather than dependency properties, so setting them
        /// raises no change notification from this class.
        /// </summary>
        public System.Windows.Input.ICommand ViewCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand RejectCommand
        {
            get;
            set;
        }
    }
}
