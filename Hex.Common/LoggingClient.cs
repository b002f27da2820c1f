/*
 * Connects over TCP to a log server, receives batches of log4net events on a background thread,
 * replays each event into the local logger and raises LogArrived with simplified items. Open,
 * called by the two-argument constructor or directly, must come before StartRecevice, which throws
 * otherwise. Each frame is a 5-byte header, holding a 4-byte length and a compression flag byte,
 * followed by that many bytes of a serialized LoggingEvent array, gzip-compressed when the flag is
 * set. After a bad length or a socket error the receive thread reconnects through TryReConnect
 * until Close sets Closed or the retries run out.
 */
using System;
using System.Net.Sockets;
using log4net;
using System.Threading;

using log4net.Core;
using Hex.Common.FtpLib;

namespace Hex.Common
{
    public class LoggingClient
    {
        /// <summary>
        /// Every received event is written through this shared logger, so it reaches whatever
        /// appenders that logger has.
        /// </summary>
        static ILog log = LoggingService.LOG;

        public event EventHandler<LogItemsEventArgs> LogArrived;

        /// <summary>
        /// Replaced with a new client on every Open, including each reconnect.
        /// </summary>
        TcpClient _tcpClient;

        /// <summary>
        /// Remembered so TryReConnect can reopen the same endpoint.
        /// </summary>
        string m_server;
        int m_port;

        /// <summary>
        /// Connects at once; the TcpClient constructor throws SocketException if the server cannot
        /// be reached.
        /// </summary>
        public LoggingClient(string server, int port)
        {
            this.Open(server, port);
        }
        public LoggingClient()
        {
        }

        /// <summary>
        /// Also clears Closed, so calling Open after Close enables reconnecting again. A
        /// SendTimeout of 0 means sends never time out.
        /// </summary>
        public void Open(string server, int port)
        {
            this.m_server = server;
            this.m_port = port;
            _tcpClient = new TcpClient(server, port);
            _tcpClient.SendTimeout = 0;
            this.Closed = false;
            this.IsConnected = true;
        }

        /// <summary>
        /// Non-null while the receive loop runs and reset to null when it ends, so StartRecevice
        /// can start it again later.
        /// </summary>
        Thread _thread;

        public void StartRecevice()
        {
            if (!this.IsConnected)
            {
                throw new NotSupportedException("not connected!");
            }

            // A second call while the loop is running does nothing.
            if (null != _thread)
                return;

            _thread = new Thread(ThreadReceviceLog);
            _thread.Start();
        }

        bool _IsConnected = false;
        public bool IsConnected
        {
            get 
            { 
                return _IsConnected; 
            }
            private set
            {
                _IsConnected = value;
            }
        }

        /// <summary>
        /// The outer do-while handles reconnecting, and the inner loop reads one frame per pass
        /// from the current connection.
        /// </summary>
        private void ThreadReceviceLog()
        {
            do
            {
                try
                {
                    while (true)
                    {
                        byte[] dataLen = new byte[5];
                        // A short read, including 0 when the peer has closed, is not retried; it
                        // ends the inner loop.
                        int len = _tcpClient.Client.Receive(dataLen, 5, SocketFlags.None);

                        if (len < 5)
                        {
                            LoggingService.Info("service is break!");
                            break;
                        }
                        if (null == _tcpClient.Client)
                            break;

                        byte[] lenArry = new byte[4];
                        Buffer.BlockCopy(dataLen, 0, lenArry, 0, 4);
                        // BitConverter uses the machine's byte order, so on a little-endian host
                        // the bytes 10 00 00 00 give a length of 10.
                        int packLen = BitConverter.ToInt32(lenArry, 0);

                        // Only lengths from 1 to 65535 are accepted; for example 65536 is
                        // rejected. On a rejected length the socket is closed and, if reconnecting
                        // succeeds, continue reads the next frame from the new connection.
                        if (packLen <= 0 || packLen >= ushort.MaxValue + 1)
                        {
                            IsConnected = false;
                            _tcpClient.Client.Close();
                            _tcpClient.Close();

                            if (TryReConnect())
                                continue;
                            break;
                        }

                        // Any nonzero fifth byte means the payload is compressed.
                        bool compree = BitConverter.ToBoolean(dataLen, 4);

                        byte[] rsvBuff = new byte[packLen];
                        int received = 0;
                        // Receive may return part of the payload, so reads accumulate until the
                        // full length arrives; for example, 1000 bytes may come as 600 and then
                        // 400. A count of 0 means the connection closed.
                        while (received < packLen)
                        {
                            int count = _tcpClient.Client.Receive(rsvBuff, received, packLen - received, SocketFlags.None);
                            if (count <= 0)
                                break;
                            received += count;
                        }
                        // An incomplete frame ends the inner loop; the finally block then closes
                        // the socket and the outer loop tries to reconnect.
                        if (received < packLen)
                            break;

                        // A compressed frame that fails to decompress is logged as a warning and
                        // skipped, and the connection stays open.
                        if (compree)
                        {
                            try
                            {
                                LoggingEvent[] loggingEvents = GZipHelper.UnCompressObject<LoggingEvent[]>(rsvBuff);
                                LogOut(loggingEvents);
                            }
                            catch (Exception exp)
                            {
                                LoggingClient.log.Warn(exp.Message);
                            }
                        }
                        else
                        {
                            LoggingEvent[] loggingEvents = SerializeHelper.DeserializeObject(rsvBuff, true) as LoggingEvent[];

                            LogOut(loggingEvents);
                        }
                    }
                }
                catch (SocketException exp)
                {
                    // These three codes are treated as ordinary disconnects and logged only at
                    // debug level; other socket errors are logged as errors.
                    if (exp.SocketErrorCode == SocketError.ConnectionReset
                        || exp.SocketErrorCode == SocketError.Interrupted
                        || exp.SocketErrorCode == SocketError.ConnectionAborted)
                    {
                        LoggingClient.log.DebugFormat("连接被中断!{0}:{1}",
                            this.m_server, this.m_port);
                    }
                    else
                    {
                        LoggingClient.log.Error(exp);
                    }
                }
                finally
                {
                    // Runs however the inner loop ended, so the client is marked disconnected and
                    // the socket is closed before any reconnect.
                    IsConnected = false;

                    if (null != _tcpClient.Client)
                    {
                        _tcpClient.Client.Close();
                        _tcpClient.Close();
                    }
                }
            }
            while (!Closed && TryReConnect());

            // Reached once Closed is set or reconnecting gives up; clearing _thread lets
            // StartRecevice run again.
            LoggingClient.log.InfoFormat("已断开连接!{0}:{1}",
                        this.m_server, this.m_port);
            _thread = null;
        }

        /// <summary>
        /// Makes up to 21 attempts, the first plus 20 retries, spaced 2 seconds apart, so about 40
        /// seconds pass before giving up. Closed is checked before each attempt, and only
        /// SocketException triggers a retry.
        /// </summary>
        bool TryReConnect()
        {
            int maxtry = 20;
            while (true)
            {
                try
                {
                    if (Closed)
                        return false;

                    LoggingService.DebugFormatted("重新连接到{0}:{1}...", m_server, m_port);
                    this.Open(m_server, m_port);
                    return this.IsConnected;
                }
                catch (SocketException exp)
                {
                    if (maxtry-- > 0)
                    {
                        Thread.Sleep(2000);
                        continue;
                    }
                    LoggingService.Warn(exp);
                    return false;
                }

            }
        }

        /// <summary>
        /// Each event is passed whole to Logger.Log, which keeps its original level and message,
        /// and then subscribers are notified.
        /// </summary>
        private void LogOut(LoggingEvent[] logList)
        {
            foreach (LoggingEvent logEvent in logList)
            {
                log.Logger.Log(logEvent);
            }

            OnLogArrived(logList);
        }


        /// <summary>
        /// Does nothing when there are no subscribers or the batch is empty. Otherwise it copies
        /// each event's numeric level, level name and rendered message into a LogEventItem and
        /// raises the event on the receive thread.
        /// </summary>
        protected void OnLogArrived(LoggingEvent[] logEvents)
        {
            if (null != LogArrived && logEvents.Length > 0)
            {
                LogEventItem[] items = new LogEventItem[logEvents.Length];
                for (int i = 0; i < logEvents.Length; i++)
                {
                    items[i] = new LogEventItem(logEvents[i].Level.Value, logEvents[i].RenderedMessage);
                    items[i].LevelName = logEvents[i].Level.Name;
                }
                LogArrived(this, new LogItemsEventArgs(items));
            }
        }

        /// <summary>
        /// Volatile because Close sets it on the caller's thread while the receive thread reads it.
        /// </summary>
        volatile bool _Closed = false;
        public bool Closed
        {
            get
            {
                return _Closed;
            }
            private set { _Closed = value; }
        }

        /// <summary>
        /// Closed is set before the socket is closed, so the SocketException this raises in a
        /// blocked Receive ends the loop without reconnecting.
        /// </summary>
        public void Close()
        {
            this.Closed = true;
            if (null != _tcpClient.Client)
            {
                _tcpClient.Client.Close();
                _tcpClient.Close();
            }
        }
    }
    /// <summary>
    /// A serializable record of one log line, with a parameterless constructor for serializers;
    /// Level holds log4net's numeric level value.
    /// </summary>
    [Serializable]
    public class LogEventItem
    {
        int m_level;

        string m_levelName;

        string m_message;

        public int Level
        {
            get { return m_level; }
            set { m_level = value; }
        }

        public string LevelName
        {
            get { return m_levelName; }
            set { m_levelName = value; }
        }

        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        }

        public LogEventItem()
        {
        }

        internal LogEventItem(LoggingEvent logEvent)
            : this(logEvent.Level.Value, logEvent.RenderedMessage)
        {
            this.LevelName = logEvent.Level.Name;
        }

        public LogEventItem(int level, string message)
        {
            this.Level = level;
            this.Message = message;
        }
    }
}
