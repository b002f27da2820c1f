/*
 * Adds a prompt text to BaseMessage and three commands whose actions are supplied by whoever
 * builds the message. As a dependency property, the prompt can be followed by the pop-up's
 * bindings.
 */
using System.Windows;
using System.Windows.Input;

namespace RalroRa.Model
{
    /// <summary>
    /// The new-version pop-up (PopupUpdate).
    /// </summary>
    public class UpdateMessage : BaseMessage
    {
        /// <summary>
        /// Registered with UpdateMessage as owner, so only this message type has szMsg. It stays
        /// null until set.
        /// </summary>
        public static readonly DependencyProperty szMsgProperty =
            DependencyProperty.Register("szMsg", typeof(string), typeof(UpdateMessage), new PropertyMetadata(null));
        /// <summary>
        /// 提示信息
        /// </summary>
        public string szMsg
        {
            get { return (string)GetValue(szMsgProperty); }
            set { SetValue(szMsgProperty, value); }
        }

        public ICommand UpdateCommand
        {
            get;
            set;
        }

        public ICommand RejectCommand
        {
            get;
            set;
        }

        public ICommand CheckCommand
        {
            get;
            set;
        }
    }
}
