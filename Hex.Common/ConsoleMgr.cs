/*
 * Runs one console for the whole Windows process: it allocates the console window, reads command
 * lines in a loop and passes each one to HandleCommandLine subscribers, except the built-in cls
 * and hide. OpenConsoleAsNewThread reads on a background thread, while OpenConsole blocks the
 * caller. Both paths go through InternalOpenConsole and then RunCommandLine. The window is shown
 * or hidden through User32 calls, and the Visible flag records the last such switch.
 */
using System;
using System.Threading;

namespace Hex.Common
{
    public class ConsoleMgr
    {
        internal enum ConsoleCtrlType
        {
            CTRL_C_EVENT = 0, CTRL_BREAK_EVENT = 1, CTRL_CLOSE_EVENT = 2, CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT = 6,
        }

        /// <summary>
        /// Records the last show or hide done through this class, not the window's real state, and
        /// starts false until a console is opened.
        /// </summary>
        bool m_Visible = false;

        public event EventHandler<CommandLineEventArgs> HandleCommandLine;
        /// <summary>
        /// Returns false when there are no subscribers; otherwise returns whatever Handled value
        /// the handlers left in the shared args.
        /// </summary>
        protected bool OnHandleCommandLine(string commandLine)
        {
            if (null == HandleCommandLine)
                return false;

            CommandLineEventArgs args = new CommandLineEventArgs(commandLine);
            HandleCommandLine(this, args);
            return args.Handled;
        }

        /// <summary>
        /// Set on the first OpenConsoleAsNewThread call, so later calls neither allocate another
        /// console nor start a second reader.
        /// </summary>
        Thread _consoleThread;

        /// <summary>
        /// The constructor is private, so this field is the only way to get an instance.
        /// </summary>
        public static ConsoleMgr Instance = new ConsoleMgr();

        ConsoleMgr()
        {
        }

        public void OpenConsoleAsNewThread(bool hide)
        {
            if (null == _consoleThread)
            {
                // The console is allocated on the calling thread before the reader starts, so it
                // already exists when the new thread sets its buffer size.
                Kernel32.AllocConsole();
                _consoleThread = new Thread(InternalOpenConsole);
                _consoleThread.Start(hide);
            }
        }
        /// <summary>
        /// Blocks the calling thread until standard input ends.
        /// </summary>
        public void OpenConsole(bool hide)
        {
            InternalOpenConsole(hide);
        }
        /// <summary>
        /// Takes an object because Thread.Start passes its argument that way; anything other than a
        /// boxed true leaves the console shown.
        /// </summary>
        void InternalOpenConsole(object hide)
        {
            m_Visible = true;
            // Sets 120 columns and 500 rows of scroll-back.
            Console.SetBufferSize(120, 500);
            if (hide is bool && (bool)hide)
            {
                HideConsole();
            }

            // Passing a null handler with true makes the process ignore Ctrl+C.
            Kernel32.SetConsoleCtrlHandler(null, true);
            RunCommandLine();
        }

        /// <summary>
        /// Loops until ReadLine returns null at end of input or the thread is aborted, and skips
        /// empty lines. Errors from a command are logged by message and reading goes on; the outer
        /// catch swallows errors from ReadLine itself.
        /// </summary>
        public void RunCommandLine()
        {
            try
            {
                while (true)
                {
                    string cmdLine = Console.ReadLine();
                    if (null == cmdLine)
                        break;
                    try
                    {
                        if (!string.IsNullOrEmpty(cmdLine))
                        {
                            HandleConsoleCmd(cmdLine);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        break;
                    }
                    catch (Exception exp)
                    {
                        LoggingService.Error(exp.Message);
                    }
                }

            }
            catch
            {
            }
        }


        void HandleConsoleCmd(string cmdLine)
        {
            // Matching is case-insensitive, so "CLS" also clears, and these two words never reach
            // HandleCommandLine subscribers.
            switch (cmdLine.ToLower())
            {
                case "cls":
                    Console.Clear();
                    return;
                case "hide":
                    HideConsole();
                    return;
            }

            // The handled result is ignored, so a command nobody handles produces no output.
            OnHandleCommandLine(cmdLine);
        }

        static bool ConsoleHandlerRoutine(int dwCtrlType)
        {
            switch ((ConsoleCtrlType)dwCtrlType)
            {
                case ConsoleCtrlType.CTRL_C_EVENT:
                case ConsoleCtrlType.CTRL_BREAK_EVENT:
                    return true;
                case ConsoleCtrlType.CTRL_CLOSE_EVENT:
                    Console.WriteLine("Exit");
                    return false;
                case ConsoleCtrlType.CTRL_LOGOFF_EVENT:
                case ConsoleCtrlType.CTRL_SHUTDOWN_EVENT:
                    return false;
            }

            return false;
        }
        public void CloseConsole()
        {
            try
            {
                // Exceptions from detaching the console are swallowed.
                Kernel32.FreeConsole();
            }
            catch
            {
            }
        }

        public IntPtr ConsoleHandle
        {
            get
            {
                // Returns IntPtr.Zero when the process has no console window.
                return Kernel32.GetConsoleWindow();
            }
        }

        public void ShowConsole()
        {
            User32.ShowWindow(ConsoleHandle, User32.SW_SHOW);
            m_Visible = true;
        }

        public bool Visible
        {
            get { return m_Visible; }
        }

        public void HideConsole()
        {
            User32.ShowWindow(ConsoleHandle, User32.SW_HIDE);
            m_Visible = false;
        }


        public bool SetConsoleIcon(IntPtr hIcon)
        {

            long res = User32.SetClassLong(ConsoleHandle, User32.GCL_HICON, hIcon);
            // Any nonzero result from SetClassLong is reported as success.
            return res != 0;
        }
    }
}
