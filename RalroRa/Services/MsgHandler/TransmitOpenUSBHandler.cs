/*
 * Opens a USB share on the agent's server in Explorer when the event arrives. It takes the host
 * from App.User.ServerAddr and stops unless that host is an inner address. It then splits the
 * event url into share name and subpath, drops existing net use connections, and connects to the
 * share with the event's password. On success it launches Explorer rooted at the folder.
 * App.IsOpenUSB carries state between events: a failed connect sets it, and the next event only
 * clears it and returns.
 */
using System;
using System.Diagnostics;
using RalroRa.Utils;
using Hex.Common;

namespace RalroRa.Services.MsgHandler
{
    //打开USB服务器共享路径
    class TransmitOpenUSBHandler : MessageHandler
    {
        public override void HandleMsg(RalroRa.Model.MessageEvent msg)
        {
            if (App.IsOpenUSB)
            {
                App.IsOpenUSB = false;
                return;
            }
            string remotepath;        
            string sharedir;
            string sharepath;
            string userName;
            string passWord;
            string url;
            int tmd_index;
            string tmd_sypath;
            string tmd_path;

            int index = App.User.ServerAddr.IndexOf(':');
            string RemoteIP;
            if (index>0)
            {
                RemoteIP = App.User.ServerAddr.Substring(0, index);
            }
            else
            {
                RemoteIP = App.User.ServerAddr;
            }

            try
            {
                LoggingService.Debug(string.Format("Server:{0}", RemoteIP));
                // If this check throws, the error is logged and the handler carries on as if the
                // host passed.
                if (!StringUtils.IsInnerIP(RemoteIP))
                {
                    return;
                }
            }
            catch (Exception ex)
            {

                LoggingService.Error(ex);
            }

           userName = "admin";
           passWord = XmlExtend.GetSingleNodeText(msg.EventData, "password", "");
           url = XmlExtend.GetSingleNodeText(msg.EventData, "url", "");
           // Expects at least one backslash in url. Example: share\dir\sub gives tmd_sypath
           // "share" and tmd_path dir\sub.
           tmd_index = url.IndexOf('\\');
           tmd_sypath = url.Substring(0, tmd_index);
           tmd_index = tmd_index + 1;
           tmd_path = url.Substring(tmd_index, url.Length - tmd_index);

           remotepath = string.Format(@"\\{0}\{1}", RemoteIP, tmd_sypath);

           LoggingService.Debug(string.Format("remotepath:{0}", remotepath));

           // The /root, switch makes Explorer open with that UNC folder as the top of its tree,
           // and quoting keeps the full path as one argument.
           sharedir = "/root," + QuoteArgument(string.Format("\\\\{0}\\{1}\\{2}", RemoteIP, tmd_sypath, tmd_path));
           // Runs before connecting because Windows refuses a second connection to one server
           // under different credentials.
           disconnectState(remotepath);
           if (connectState(remotepath, userName, passWord))
           {
               LoggingService.Debug(string.Format("sharedir:{0}", sharedir));
               Process.Start("explorer.exe", sharedir);
           }
           else
           {
               App.IsOpenUSB = true;
           }
        }

        /// <summary>
        /// Runs net use on the path with the given credentials in a hidden process. It returns true
        /// only when nothing was written to standard error; a thrown exception is logged and yields
        /// false.
        /// </summary>
        public static bool connectState(string path, string userName, string passWord)
        {
            bool Flag = false;
            Process proc = new Process();
            try
            {
                proc.StartInfo.FileName = "net.exe";
                // /PERSISTENT:YES asks Windows to restore the connection at the next logon.
                proc.StartInfo.Arguments = "use " + QuoteArgument(path) + " /User:" + QuoteArgument(userName) + " " + QuoteArgument(passWord) + " /PERSISTENT:YES";
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
                // Standard output is read to the end and logged before standard error is read.
                string outputStr = proc.StandardOutput.ReadToEnd();
                proc.StandardOutput.Close();
                if (!string.IsNullOrEmpty(outputStr))
                {
                    LoggingService.Debug(outputStr);
                }            
                string error = proc.StandardError.ReadToEnd();
                proc.StandardError.Close();
                if (string.IsNullOrEmpty(error))
                {
                    Flag = true;
                }
                else
                {
                    LoggingService.Error(error);
                }
                
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex);
            }
            finally
            {
                proc.Close();
                proc.Dispose();
            }
            return Flag;
        }

        /// <summary>
        /// Wraps a value in double quotes under the Windows argument rules. Embedded quotes are
        /// removed, and trailing backslashes are doubled so the last one cannot escape the closing
        /// quote. Example: C:\dir\ has one trailing backslash and becomes "C:\dir\\", and null
        /// becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string escaped = (value ?? string.Empty).Replace("\"", string.Empty);
            int trailing = escaped.Length - escaped.TrimEnd('\\').Length;
            return "\"" + escaped + new string('\\', trailing) + "\"";
        }

        /// <summary>
        /// Returns true once the command has run, whatever net use reports.
        /// </summary>
        public static bool disconnectState(string path)
        {
            bool Flag = false;
            Process proc = new Process();
            try
            {
                // The command goes through cmd's standard input followed by exit, so the shell
                // ends and ReadToEnd and WaitForExit can return.
                proc.StartInfo.FileName = "cmd.exe";
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardInput = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
                // * targets every current connection, not only the given path, and /y answers yes
                // to the confirmation prompt.
                string dosLine = "net use * /del /y";
                proc.StandardInput.WriteLine(dosLine);
                proc.StandardInput.WriteLine("exit");
                proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                LoggingService.Debug("net use * /del /y");
                Flag = true;
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex);
            }
            finally
            {
                proc.Close();
                proc.Dispose();
            }
            return Flag;
        }
    }
}
