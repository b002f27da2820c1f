/*
 * Turns per-user Windows startup for a program on or off through a named value in the current
 * user's Run registry key. RunWhenStart opens the key writable, creates it when it is absent, then
 * sets or deletes the value, logging every failure and returning false for it.
 */
using Hex.Common;
using Microsoft.Win32;
using System;

namespace RalroRa.Utils
{
    class AutoRun
    {
        /// <summary>
        ///设置程序开机自动启动,开启则传入True,关闭则传入False
        /// </summary>
        public static bool RunWhenStart(Boolean started, string exeName, String path)
        {
            LoggingService.Debug("into RunWhenStart");
            RegistryKey runKey;
            try
            {
                // Writable access is needed because both branches below change values; a null
                // result means the key is missing, not that opening failed.
                runKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex);
                return false;
            }
           
            if (runKey == null)
            {
                try
                {
                    runKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                }
                catch (Exception ex)
                {
                    LoggingService.Error(ex);
                    return false;
                }
            }
            if (started == true)
            {
                try
                {
                    LoggingService.Debug("autostart:" + path);
                    // exeName is the value name and path is its command-line data; an existing
                    // value with the same name is overwritten.
                    runKey.SetValue(exeName, path);
                    runKey.Close();
                }
                catch (Exception ex)
                {
                    LoggingService.Error(ex);
                    runKey.Close();
                    return false;
                }
              
            }
            else
            {
                try
                {
                    LoggingService.Debug("cancel autostart:" + exeName);
                    // Deleting a value that does not exist throws, so cancelling an entry that was
                    // never set returns false.
                    runKey.DeleteValue(exeName);
                    runKey.Close();
                }
                catch (Exception ex)
                {
                    LoggingService.Error(ex);
                    runKey.Close();
                    return false;
                }
            }

            return true;
        }
    }
}
