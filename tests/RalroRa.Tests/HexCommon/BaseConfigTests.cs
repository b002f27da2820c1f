using System;
using System.IO;
using System.Threading;
using Hex.Common.Config;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class BaseConfigTests
    {
        class TestConfig : BaseConfig
        {
            public TestConfig(string configFile, string settingsFile) : base(configFile, settingsFile)
            {
            }
        }

        /// <summary>
        /// Covers a string, an int, a bool, an enum given by its name, and a nested Server section
        /// that is read back as XmlProperties.
        /// </summary>
        const string SettingsXml =
            "<Settings><Name>agent</Name><Count>42</Count><Sound>true</Sound><Kind>Interval</Kind>" +
            "<Server><Host>127.0.0.1</Host><Port>8787</Port></Server></Settings>";

        [Fact]
        public void ReadsValuesAndNestedSectionFromSettingsFile()
        {
            using (TempDir dir = new TempDir())
            {
                File.WriteAllText(dir.File("settings.xml"), SettingsXml);
                TestConfig config = new TestConfig(dir.File("config.xml"), dir.File("settings.xml"));
                // Watching the settings file is on by default, which the change test relies on. It
                // is switched off so no watcher keeps running on the temp folder.
                config.WatchSettingsFile = false;

                Assert.Equal("agent", config.GetSettings("Name", ""));
                Assert.Equal(42, config.GetSettings("Count", 0));
                Assert.True(config.GetSettings("Sound", false));
                Assert.Equal(Hex.Common.ScheduleType.Interval, config.GetSettings("Kind", Hex.Common.ScheduleType.Once));
                // A key that is not in the file gives the default passed in.
                Assert.Equal(7, config.GetSettings("Missing", 7));
                XmlProperties server = config.GetSettings("Server");
                Assert.Equal("127.0.0.1", server.Get("Host", ""));
                Assert.Equal(8787, server.Get("Port", 0));
                // Name is only in the settings file and config.xml is never written, so GetConfig
                // falls back to the default.
                Assert.Equal("fallback", config.GetConfig("Name", "fallback"));
            }
        }

        [Fact]
        public void SaveSettingsWritesTheSameValuesBack()
        {
            using (TempDir dir = new TempDir())
            {
                string settings = dir.File("settings.xml");
                File.WriteAllText(settings, SettingsXml);
                TestConfig config = new TestConfig(dir.File("config.xml"), settings);
                config.WatchSettingsFile = false;
                Assert.Equal("agent", config.GetSettings("Name", ""));
                // The file is deleted before saving, so the reread values can only come from what
                // the config holds in memory.
                File.Delete(settings);

                config.SaveSettings();

                TestConfig reread = new TestConfig(dir.File("config.xml"), settings);
                reread.WatchSettingsFile = false;
                Assert.Equal("agent", reread.GetSettings("Name", ""));
                Assert.Equal(42, reread.GetSettings("Count", 0));
                Assert.Equal(8787, reread.GetSettings("Server").Get("Port", 0));
            }
        }

        [Fact]
        public void ChangeByAnotherWriterRaisesSettingsFileChangedWithNewValues()
        {
            using (TempDir dir = new TempDir())
            using (ManualResetEventSlim changed = new ManualResetEventSlim())
            {
                string settings = dir.File("settings.xml");
                File.WriteAllText(settings, SettingsXml);
                TestConfig config = new TestConfig(dir.File("config.xml"), settings);
                // Reading once loads the file before the change, so the later 43 can only come
                // from a reload.
                Assert.Equal(42, config.GetSettings("Count", 0));
                config.SettingsFileChanged += (s, e) => changed.Set();

                File.WriteAllText(settings, SettingsXml.Replace("42", "43"));

                // File change events arrive on another thread and may lag, hence the long wait.
                Assert.True(changed.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(43, config.GetSettings("Count", 0));
                config.WatchSettingsFile = false;
            }
        }

        [Fact]
        public void WatchingTurnedOffAndOnAgainSeesChangesToBothFiles()
        {
            using (TempDir dir = new TempDir())
            using (ManualResetEventSlim configChanged = new ManualResetEventSlim())
            using (ManualResetEventSlim settingsChanged = new ManualResetEventSlim())
            {
                string configFile = dir.File("config.xml"), settings = dir.File("settings.xml");
                File.WriteAllText(settings, SettingsXml);
                TestConfig config = new TestConfig(configFile, settings);
                // The handlers are added while watching is on, then both watchers are turned off
                // and on again. This checks that a restart still raises events to the same
                // handlers.
                config.WatchConfigFile = true;
                config.ConfigFileChanged += (s, e) => configChanged.Set();
                config.SettingsFileChanged += (s, e) => settingsChanged.Set();
                config.WatchConfigFile = false;
                config.WatchSettingsFile = false;

                config.WatchConfigFile = true;
                config.WatchSettingsFile = true;
                // The config file gets the same XML, so GetConfig("Name") reads "agent" from it.
                File.WriteAllText(configFile, SettingsXml);
                File.WriteAllText(settings, SettingsXml.Replace("42", "44"));

                Assert.True(configChanged.Wait(TimeSpan.FromSeconds(20)));
                Assert.True(settingsChanged.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(44, config.GetSettings("Count", 0));
                Assert.Equal("agent", config.GetConfig("Name", ""));
                config.WatchConfigFile = false;
                config.WatchSettingsFile = false;
            }
        }
    }
}
