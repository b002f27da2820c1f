/*
 * Carries one line of console input to event handlers; a handler sets Handled to true once it has
 * dealt with the command, so the raising code can tell whether anyone handled it.
 */
using System;

namespace Hex.Common
{
    /// <summary>
    /// 控制台命令行事件参数
    /// </summary>
    public class CommandLineEventArgs : EventArgs
    {
        private string m_CommandLine;
        /// <summary>
        /// Starts false and changes only through the Handled setter.
        /// </summary>
        private bool m_Handled = false;

        public CommandLineEventArgs(string commandLine)
        {
            m_CommandLine = commandLine;
        }

        /// <summary>
        /// 输入的命令行
        /// </summary>
        public string CommandLine
        {
            get { return m_CommandLine; }
        }

        /// <summary>
        /// 命令是否已处理
        /// </summary>
        public bool Handled
        {
            get { return m_Handled; }
            set { m_Handled = value; }
        }
    }
}
