using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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
            Assert.NotNull(LoggingService.LOG);
            MemoryAppender appender = new MemoryAppender();
            hierarchy.Root.AddAppender(appender);
            hierarchy.Root.Level = Level.All;
            hierarchy.Configured = true;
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
                hierarchy.Root.RemoveAppender(appender);
            }

            string[] lines = appender.GetEvents().Where(e => (e.RenderedMessage + e.ExceptionObject).Contains(id))
                .Select(e => e.Level.Name + ":" + e.RenderedMessage.Split(' ')[0]).ToArray();
            Assert.Equal(new[] { "DEBUG:debug", "DEBUG:debugf", "INFO:info", "WARN:System.InvalidOperationException:", "WARN:warnf", "ERROR:error", "FATAL:fatal" }, lines);
            Assert.Contains(appender.GetEvents(), e => e.RenderedMessage == "debugf " + id + " 2");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LoggingClientRaisesLogArrivedForFramedEvents(bool compressed)
        {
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

                using (Socket peer = listener.AcceptSocket())
                {
                    LoggingEvent[] events =
                    {
                        Event(Level.Info, "first"),
                        Event(Level.Error, "second"),
                    };
                    byte[] body = compressed ? GZipHelper.CompressObject(events) : SerializeHelper.SerializeObject(events);
                    byte[] frame = new byte[5 + body.Length];
                    BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
                    frame[4] = (byte)(compressed ? 1 : 0);
                    body.CopyTo(frame, 5);
                    peer.Send(frame);

                    Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                    Assert.Equal(new[] { "first", "second" }, arrived.Items.Select(i => i.Message));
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
