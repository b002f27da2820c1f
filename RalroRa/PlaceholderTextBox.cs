/*
 * Draws the placeholder as the box's own background. A grey TextBlock inside a VisualBrush becomes
 * Background while Text is empty. Once text appears, the local value is cleared. A change to
 * Placeholder only rewrites the TextBlock's text, which the existing brush then shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalroRa
{
    /// <summary>
    /// A TextBox that shows Placeholder in grey while it is empty.
    /// </summary>
    public class PlaceholderTextBox : TextBox
    {
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register("Placeholder", typeof(string), typeof(PlaceholderTextBox), new PropertyMetadata(null, OnPlaceholderChanged));

        /// <summary>
        /// 提示文字
        /// </summary>
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        private readonly TextBlock m_Hint = new TextBlock { Foreground = Brushes.Gray };
        private readonly VisualBrush m_HintBrush;

        public PlaceholderTextBox()
        {
            // Stretch.None keeps the hint at its natural size, placed at the left and centred
            // vertically.
            m_HintBrush = new VisualBrush(m_Hint)
            {
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Center
            };
            // Text is empty here, so the hint shows from the start. OnTextChanged runs only when
            // the text changes.
            UpdateHint();
        }

        private static void OnPlaceholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PlaceholderTextBox)d).m_Hint.Text = (string)e.NewValue;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateHint();
        }

        /// <summary>
        /// The hint is drawn as the background while the box is empty.
        /// </summary>
        private void UpdateHint()
        {
            if (string.IsNullOrEmpty(Text))
            {
                Background = m_HintBrush;
            }
            else
            {
                // Clearing the value, rather than setting another brush, lets a background from a
                // style or theme apply again.
                ClearValue(BackgroundProperty);
            }
        }
    }
}
