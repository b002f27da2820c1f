/*
 * Gives static log methods at debug, info, warn, error and fatal levels over one log4net logger.
 * The static constructor reads log4net.config from the application base directory on first use and
 * watches it, so changes to the file apply without a restart. Every message is written under the
 * logger named after LoggingService.
 */
using System;
using System.IO;
using log4net;
using log4net.Config;

namespace Hex.Common
{
    /// <summary>
    /// 日志服务，使用程序目录下的log4net.config配置
    /// </summary>
    public static class LoggingService
    {
        /// <summary>
        /// 日志对象
        /// </summary>
        public static readonly ILog LOG;

        static LoggingService()
        {
            // If the file is missing, log4net is left unconfigured and the calls log nothing.
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            LOG = LogManager.GetLogger(typeof(LoggingService));
        }

        public static void Debug(object message)
        {
            LOG.Debug(message);
        }

        public static void DebugFormatted(string format, params object[] args)
        {
            // Uses composite formatting with {0}-style placeholders, as string.Format does.
            LOG.DebugFormat(format, args);
        }

        public static void Info(object message)
        {
            LOG.Info(message);
        }

        public static void Warn(object message)
        {
            LOG.Warn(message);
        }

        public static void WarnFormatted(string format, params object[] args)
        {
            LOG.WarnFormat(format, args);
        }

        public static void Error(object message)
        {
            LOG.Error(message);
        }

        public static void Fatal(object message)
        {
            LOG.Fatal(message);
        }
    }
}
