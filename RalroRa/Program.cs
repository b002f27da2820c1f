/*
 * Startup entry that clears the browser cache on a plain launch, loads and initializes the CEF
 * runtime, and lets CEF subprocesses exit early through ExecuteProcess. The browser process then
 * runs the WPF App when the user is an administrator, or relaunches itself with elevation and
 * exits. Once Initialize has succeeded, CefRuntime.Shutdown runs on every path. Failures before
 * that point return the distinct codes 1 to 4.
 */
using System;
using System.Windows;
using Hex.Common;
using RalroRa.Services;
using System.IO;
using Xilium.CefGlue;
using System.Security.Principal;
using System.Diagnostics;

namespace RalroRa
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            LoggingService.Info(string.Format("{0},{1}", args.Length, Process.GetCurrentProcess().Id));

            // CEF starts its subprocesses with command-line switches, so only a launch with no
            // arguments clears the cache; the elevated relaunch below passes none, so it clears
            // the cache again.
            if (args.Length == 0)
            {
                // clear cache info
                try
                {
                    if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "cache"))
                    {
                        string[] sourceFiles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "cache");
                        foreach (string sourceFile in sourceFiles)
                        {
                            // Only files directly in the cache folder are deleted, except
                            // ChromeDWriteFontCache; subfolders are left alone. Any error ends the
                            // cleanup silently and startup continues.
                            if (!Path.GetFileName(sourceFile).Equals("ChromeDWriteFontCache"))
                            {
                                File.Delete(sourceFile);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                foreach (string s in args)
                {
                    LoggingService.Info(s);
                }
            }

            try
            {
                // Load must succeed before any other CefRuntime call; codes 1, 2 and 3 separate a
                // missing native library, a CEF runtime error and anything else.
                CefRuntime.Load();
            }
            catch (DllNotFoundException ex)
            {
                MessageBox.Show(ex.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                return 1;
            }
            catch (CefRuntimeException ex)
            {
                MessageBox.Show(ex.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                return 2;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                return 3;
            }

            var mainArgs = new CefMainArgs(args);
            var app = new DemoApp();

            // For a CEF subprocess this runs that process and returns its exit code; for the
            // browser process it returns -1 and startup goes on.
            var exitCode = CefRuntime.ExecuteProcess(mainArgs, app);
            if (exitCode != -1)
            {
                return exitCode;
            }

            // 设置对浏览器语言的支持
            string culturename = ( System.Globalization.CultureInfo.CurrentUICulture.Name.Equals("zh-CN")?"zh-CN":"en-US" );

            var settings = new CefSettings
            {
                Locale=culturename,
                SingleProcess = false,
                MultiThreadedMessageLoop = true,
                LogSeverity = CefLogSeverity.Disable,
                WindowlessRenderingEnabled=true,
                LogFile = "logs/cef.log",
                CachePath = "cache",
                RemoteDebuggingPort = 0
            };

            try
            {
                CefRuntime.Initialize(mainArgs, settings, app);
            }
            catch (CefRuntimeException ex)
            {
                MessageBox.Show(ex.ToString(), "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                return 4;
            }

            if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                // Run the application as normal, because it's been run 
                var application = new App();
                application.InitializeComponent();
                application.Run();
            }
            else
            {
                // first instance needs to be run by admin user
                // second instance can be run as normal


                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.FileName = System.Windows.Forms.Application.ExecutablePath;
                processInfo.Verb = "runas";
                try
                {
                    // The runas verb asks Windows for elevation; if starting fails, for example
                    // when elevation is refused, CEF is shut down and 1 is returned.
                    Process.Start(processInfo);
                }
                catch
                {
                    CefRuntime.Shutdown();
                    return 1;
                }

                System.Windows.Forms.Application.Exit();
            }
            CefRuntime.Shutdown();
            return 0;
        }
    }
}
