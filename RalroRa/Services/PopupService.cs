/*
 * Shows tray-icon balloon popups and controls the tray icon for the main window. Show pushes any
 * popup already on screen onto a stack before showing the new control. Close marks the current
 * popup's message handled, closes the balloon, then pops stacked controls until one with an
 * unhandled message is shown again. StartFlickerIcon plays a sound and starts a background thread
 * that swaps the icon every 450 ms until isShark is cleared by StopFlickerIcon or
 * RestoreMainWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using RalroRa.Utils;
using System.Linq;
using RalroRa.Model;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Uri = System.Uri;
using System.Threading;
using RalroRa.Lib.TaskbarNotify;

namespace RalroRa.Services
{
    class PopupService : IPopupService
    {
        public event EventHandler MainWindowRestored;
        public event EventHandler StatusChanged;
        public event EventHandler CallAnswer;
        readonly TaskbarIcon m_TaskbarIcon;
        /// <summary>
        /// Shared by the UI thread and the flicker thread, which checks it on every loop pass to
        /// decide whether to keep swapping icons.
        /// </summary>
        bool isShark = false;

        public PopupService(TaskbarIcon taskbarIcon)
        {
            m_TaskbarIcon = taskbarIcon;
        }

        System.Windows.Media.MediaPlayer player = new MediaPlayer();

        public void Close()
        {
            // The current popup is cleared before reshowing, so the closed popup is not treated as
            // still on screen.
            SetMessageHandled();
            m_TaskbarIcon.CloseBalloon();
            ShowUnHandlePopup();
        }

        private void SetMessageHandled()
        {
            if (m_CurrentPopup != null)
            {
                BaseMessage message = m_CurrentPopup.DataContext as BaseMessage;

                if (message != null)
                {
                    message.Handled = true;
                }

                m_CurrentPopup = null;
            }
        }

        private void ShowUnHandlePopup()
        {
            lock (m_StackPopups)
            {
                // Popped controls whose message is handled, or whose DataContext is not a
                // BaseMessage, are dropped for good. If the stack empties, m_CurrentPopup stays
                // null and no balloon is shown.
                while (m_StackPopups.Count > 0)
                {
                    Control control = m_StackPopups.Pop();

                    BaseMessage message = control.DataContext as BaseMessage;

                    if (message != null && !message.Handled)
                    {
                        m_TaskbarIcon.ShowCustomBalloon(control, PopupAnimation.None, null);
                        m_CurrentPopup = control;
                        break;
                    }
                }
            }
        }

        public void Show(Control control, PopupAnimation popupAnimation)
        {
            // The displaced popup is stacked so Close can bring it back after the newer one is
            // closed, giving last-shown-first-restored order.
            if (m_CurrentPopup != null)
            {
                lock (m_StackPopups)
                {
                    m_StackPopups.Push(m_CurrentPopup);
                }
            }

            m_CurrentPopup = control;
            m_TaskbarIcon.ShowCustomBalloon(control, popupAnimation, null);
        }

        public void Show(Control control)
        {
            Show(control, PopupAnimation.Slide);
        }

        public void ChangeTipStaus()
        {
            if (StatusChanged != null)
                StatusChanged(this, EventArgs.Empty);
        }
        public void AnswerCall()
        {
            if (CallAnswer != null)
                CallAnswer(this, EventArgs.Empty);
        }

        public void RestoreMainWindow()
        {
            if (MainWindowRestored != null)
                MainWindowRestored(this, EventArgs.Empty);

            // Subscribers run before the window is restored. Flashing is stopped only if it is
            // running.
            Win32Utils.RestoreWindow(App.Current.MainWindow);
            if (isShark)
            {
                StopFlickerIcon();
            }
        }

        public void CloseMainWindow()
        {
            Win32Utils.CloseWindow(App.Current.MainWindow);
        }

        public List<BaseMessage> StackMessages
        {
            get
            {
                lock (m_StackPopups)
                {
                    // A Stack enumerates from the top, so the returned copy lists the newest
                    // stacked message first. The copy is taken under the lock, and later pushes do
                    // not change it.
                    return m_StackPopups.Select(popup => popup.DataContext).OfType<BaseMessage>().ToList();
                }
            }
        }

        /// <summary>
        /// 100 is only the initial capacity; the stack grows past it.
        /// </summary>
        private readonly Stack<Control> m_StackPopups = new Stack<Control>(100);

        Control m_CurrentPopup;

        public BaseMessage CurrentMessage
        {
            get
            {
                if (m_CurrentPopup != null)
                {
                    return m_CurrentPopup.DataContext as BaseMessage;
                }
                else
                    return null;
            }
        }
        /// <summary>
        ///    设置头像状态
        /// </summary>
        public void SwitchStatusIcon(ImageSource statusIcon)
        {
            m_TaskbarIcon.IconSource = statusIcon;
        }

        /// <summary>
        /// 开启头像闪烁
        /// </summary>
        public void StartFlickerIcon()
        {
            // Guard so repeated calls neither replay the sound nor start a second flicker thread.
            if (isShark)
            {
                return;
            }
            isShark = true;
            App.isFlickerIcon = isShark;
            player.Open(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav", UriKind.Absolute));
            player.Play();
            Thread thread = new Thread(FlickerIcon);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 停止闪烁
        /// </summary>
        public void StopFlickerIcon()
        {
            isShark = false;
            // The icon change is queued on the UI dispatcher, which owns the tray icon, so the
            // icon ends on the online image once the flicker loop stops.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                m_TaskbarIcon.IconSource = new BitmapImage(new Uri("pack://application:,,,/RalroRa;component/resources/st_online.png"));
            }));
        }

        void FlickerIcon()
        {
            bool showOnline = true;
            while (isShark)
            {
                // Each pass queues the opposite image to the one queued before, so the icon blinks
                // between the online image and none.png.
                if (showOnline)
                {
                    showOnline = false;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        m_TaskbarIcon.IconSource = new BitmapImage(new Uri("pack://application:,,,/RalroRa;component/resources/st_online.png"));
                    }));

                }
                else
                {
                    showOnline = true;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Checked again when the queued action runs, so a blank frame that runs
                        // after flashing stopped does not leave the icon empty.
                        if (isShark)
                            m_TaskbarIcon.IconSource = new BitmapImage(new Uri("pack://application:,,,/RalroRa;component/resources/none.png"));
                    }));
                }
                // Because of this pause, the loop can take up to about 450 ms to notice that
                // isShark was cleared.
                Thread.Sleep(450);
            }
        }
    }
}
