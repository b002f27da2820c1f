/*
 * Tests LoggingService and LoggingClient against log4net. Output is captured by a MemoryAppender
 * added to the root logger of the default repository and is filtered by a per-test Guid. The
 * client tests open a loopback TcpListener on a free port and accept the client's connection. They
 * then send hand-built frames (body length, compressed flag, serialized LoggingEvent array) and
 * check what the client raises or logs. Appenders are removed in finally blocks so later tests do
 * not collect these events.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Hex.Common;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class LoggingTests
    {
        [Fact]
        public void LoggingServiceWritesEachMethodAtItsLevel()
        {
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
            MemoryAppender appender = Capture();
            // Each message carries this id, so the filter below keeps only this test's events even
            // if other code logs at the same time.
            string id = Guid.NewGuid().ToString("N");
            try
            {
                LoggingService.Debug("debug " + id);
                LoggingService.DebugFormatted("debugf {0} {1}", id, 2);
                LoggingService.Info("info " + id);
                LoggingService.Warn(new InvalidOperationException("warn " + id));
                LoggingService.WarnFormatted("warnf {0}", id);
                LoggingService.Error("error " + id);
                LoggingService.Fatal("fatal " + id);
            }
            finally
            {
                // Removed in finally so that a throwing call does not leave the appender attached.
                hierarchy.Root.RemoveAppender(appender);
            }

            // An event is kept when the id is in its message or its exception, and is reduced to
            // level plus first word, e.g. DEBUG:debugf. For the Warn(Exception) call, the first
            // word is the exception type with a colon, because the message is the exception's
            // text.
            string[] lines = appender.GetEvents().Where(e => (e.RenderedMessage + e.ExceptionObject).Contains(id))
                .Select(e => e.Level.Name + ":" + e.RenderedMessage.Split(' ')[0]).ToArray();
            Assert.Equal(new[] { "DEBUG:debug", "DEBUG:debugf", "INFO:info", "WARN:System.InvalidOperationException:", "WARN:warnf", "ERROR:error", "FATAL:fatal" }, lines);
            // The formatted overload must substitute both arguments, including the int 2.
            Assert.Contains(appender.GetEvents(), e => e.RenderedMessage == "debugf " + id + " 2");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LoggingClientRaisesLogArrivedForFramedEvents(bool compressed)
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint for the
            // client.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            LoggingClient client = null;
            try
            {
                client = new LoggingClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                LogItemsEventArgs arrived = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                client.LogArrived += (s, e) => { arrived = e; done.Set(); };
                client.StartRecevice();

                // AcceptSocket blocks until the client's connection arrives.
                using (Socket peer = listener.AcceptSocket())
                {
                    LoggingEvent[] events =
                    {
                        Event(Level.Info, "first"),
                        Event(Level.Error, "second"),
                    };
                    // Both events travel in one frame, so one LogArrived carries both items in the
                    // order they were sent.
                    peer.Send(Frame(events, compressed));

                    Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                    Assert.Equal(new[] { "first", "second" }, arrived.Items.Select(i => i.Message));
                    // Level holds log4net's numeric level value, and LevelName holds its name.
                    Assert.Equal(new[] { Level.Info.Value, Level.Error.Value }, arrived.Items.Select(i => i.Level));
                    Assert.Equal("ERROR", arrived.Items[1].LevelName);
                    listener.Stop();
                    client.Close();
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void LoggingClientDropsATruncatedPacketAndReconnects()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                LoggingClient client = new LoggingClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                LogItemsEventArgs arrived = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                client.LogArrived += (s, e) => { arrived = e; done.Set(); };
                client.StartRecevice();

                using (Socket peer = listener.AcceptSocket())
                {
                    byte[] frame = Frame(new[] { Event(Level.Info, "cut") }, false);
                    // Only half the frame is sent before the using block closes the socket, so the
                    // client gets less body than its length prefix promised.
                    peer.Send(frame, frame.Length / 2, SocketFlags.None);
                }
                // A second accept on the same listener proves that the client reconnected, and the
                // whole frame sent there must be the only one raised.
                Task<Socket> again = listener.AcceptSocketAsync();
                Assert.True(again.Wait(TimeSpan.FromSeconds(20)));
                using (Socket peer = again.Result)
                {
                    peer.Send(Frame(new[] { Event(Level.Warn, "whole") }, false));

                    Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                    // Single shows the cut event was dropped rather than joined to the next frame.
                    Assert.Equal("whole", arrived.Items.Single().Message);
                    client.Close();
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void LoggingClientEndsWhenABadLengthIsFollowedByAFailedReconnect()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            MemoryAppender appender = Capture();
            try
            {
                LoggingClient client = new LoggingClient("127.0.0.1", port);
                client.StartRecevice();
                using (Socket peer = listener.AcceptSocket())
                {
                    // With the listener stopped, the client's reconnect attempt fails.
                    listener.Stop();
                    // Four 0xff bytes make a length prefix no real body has (-1 as an Int32),
                    // followed by a flag byte of 0.
                    peer.Send(new byte[] { 0xff, 0xff, 0xff, 0xff, 0 });

                    // IsConnected going false shows the client gave up instead of retrying.
                    Assert.True(SpinWait.SpinUntil(() => !client.IsConnected, TimeSpan.FromSeconds(20)));
                    client.Close();
                    Assert.True(SpinWait.SpinUntil(() => appender.GetEvents().Any(e => e.RenderedMessage == "已断开连接!127.0.0.1:" + port),
                        TimeSpan.FromSeconds(20)));
                }
            }
            finally
            {
                listener.Stop();
                ((Hierarchy)LogManager.GetRepository()).Root.RemoveAppender(appender);
            }
        }

        /// <summary>Adds a memory appender to the root, after LoggingService has read its configuration, which resets the root's appenders.</summary>
        static MemoryAppender Capture()
        {
            // Reading LOG runs LoggingService's static initialization now if it has not run yet.
            Assert.NotNull(LoggingService.LOG);
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
            MemoryAppender appender = new MemoryAppender();
            hierarchy.Root.AddAppender(appender);
            // Level.All lets debug events through, and Configured marks the repository as set up.
            hierarchy.Root.Level = Level.All;
            hierarchy.Configured = true;
            return appender;
        }

        /// <summary>The log client's frame: the body length (4 bytes), a compressed flag, then the events.</summary>
        static byte[] Frame(LoggingEvent[] events, bool compressed)
        {
            byte[] body = compressed ? GZipHelper.CompressObject(events) : SerializeHelper.SerializeObject(events);
            byte[] frame = new byte[5 + body.Length];
            // The length counts only the body: a 200-byte body gives a 205-byte frame.
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            frame[4] = (byte)(compressed ? 1 : 0);
            body.CopyTo(frame, 5);
            return frame;
        }

        /// <summary>
        /// Builds the event from LoggingEventData, so the level, message and logger name are set
        /// without a logger.
        /// </summary>
        static LoggingEvent Event(Level level, string message)
        {
            LoggingEventData data = new LoggingEventData();
            data.Level = level;
            data.Message = message;
            data.LoggerName = "peer";
            data.TimeStampUtc = DateTime.UtcNow;
            return new LoggingEvent(data);
        }
    }
}
