/*
 * Defines a bubble-notification service that shows WPF controls in a popup and keeps a list of
 * pending messages alongside the current one. It also drives a status icon, including flickering.
 * It raises events when the main window is restored, the status changes or a call is answered.
 */
using RalroRa.Model;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RalroRa.Services
{
    /// <summary>
    /// 气泡通知
    /// </summary>
    public interface IPopupService
    {
        event EventHandler MainWindowRestored;

        event EventHandler StatusChanged;

        event EventHandler CallAnswer;

        void Close();

        void Show(Control control);

        /// <summary>
        /// The overload without a PopupAnimation leaves the choice of animation to the
        /// implementation.
        /// </summary>
        void Show(Control control, PopupAnimation popupAnimation);

        void RestoreMainWindow();

        //要显示的消息集合
        List<BaseMessage> StackMessages
        {
            get;
        }

        //当前消息
        BaseMessage CurrentMessage
        {
            get;
        }

        void SwitchStatusIcon(ImageSource statusIcon);

        void StartFlickerIcon();

        void StopFlickerIcon();

        void ChangeTipStaus();

        void CloseMainWindow();

        void AnswerCall();
    }
}
