/*
 * Describes an informational message for display, with three visibility flags that let a view show
 * the one icon matching the MessageBoxImage chosen at construction. The image cannot change
 * afterwards, and every message starts out marked as hideable.
 */
using System.Windows;

namespace RalroRa.Model
{
    public class InfoMessage : BaseMessage
    {
        /// <summary>
        /// Only the flag matching MessageBoxImage is Visible; the others are Hidden, which still
        /// reserves their layout space. Information equals Asterisk in this enum, so either value
        /// shows the info icon.
        /// </summary>
        public Visibility VisibleIconInfo
        {
            get 
            {
                return MessageBoxImage == MessageBoxImage.Asterisk ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility VisibleIconWarning
        {
            get
            {
                return MessageBoxImage == MessageBoxImage.Warning ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility VisibleIconUsbWarning
        {
            get
            {
                return MessageBoxImage == MessageBoxImage.Error ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility VisibleCanHidden
        {
            get;
            set;
        }

        public MessageBoxImage MessageBoxImage
        {
            get;
            private set;
        }

       /// <summary>
       /// The two-argument form defaults to Asterisk, so it shows the info icon.
       /// </summary>
       public InfoMessage(string title, string msg)
            : this(title, msg, MessageBoxImage.Asterisk)
        {                    
        }

        public InfoMessage(string title, string msg, MessageBoxImage messageBoxImage)
            : base(title, msg)
        {
            MessageBoxImage = messageBoxImage;
            VisibleCanHidden = Visibility.Visible;
        }
    }
}
