using System.Windows;

namespace RalroRa.Model
{
    /// <summary>
    /// The data shown by a pop-up. PopupService keeps one per pop-up as its DataContext and skips
    /// those marked Handled.
    /// </summary>
    public class BaseMessage : DependencyObject
    {
        public BaseMessage()
        {
        }

        public BaseMessage(string title)
        {
            Title = title;
        }

        public BaseMessage(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BaseMessage), new PropertyMetadata(null));
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(BaseMessage), new PropertyMetadata(null));
        /// <summary>
        /// 内容
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// The event name, which close logic matches pop-ups by.
        /// </summary>
        public string MessageId
        {
            get;
            set;
        }

        public bool Handled
        {
            get;
            set;
        }

        /// <summary>
        /// Set by a handler when the message is not to be shown.
        /// </summary>
        public bool IsNeedHandle
        {
            get;
            set;
        }

        public virtual BaseMessage ReadFrom(MessageEvent msg)
        {
            MessageId = msg.Id;
            return this;
        }
    }
}
