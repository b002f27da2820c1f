/*
 * Tests IniFile both directly and through ConfigObject. Each test writes into a conf.ini inside a
 * TempDir and reads it back, often through a new IniFile on the same path. Together they fix these
 * rules: section and key names match after trimming and regardless of case, deletes remove only
 * what they name, and adding a key to an existing file keeps its comments, blank lines and
 * spacing.
 */
using System.IO;
using Hex.Common;
using Hex.Common.Config;
using Hex.Resource;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class IniFileTests
    {
        /// <summary>
        /// The same key is passed to EncryptDES and DecryptDES, which is what lets the values
        /// round-trip.
        /// </summary>
        const string Key = "CHANGEME";

        [Fact]
        public void UserKeysWrittenThroughConfigObjectReadBackThroughNewIniFile()
        {
            using (TempDir dir = new TempDir())
            {
                string file = dir.File("conf.ini");
                // The reading ConfigObject below must name the same UserSettigns section, or every
                // Get falls back to its default.
                IConfigObject users = new ConfigObject(new IniFile(file), "UserSettigns");
                users.SetInt32("UserCount", 1);
                users.SetString("User1.Id", Encrypt.EncryptDES("agent01", Key));
                users.SetString("User1.Pwd", Encrypt.EncryptDES("", Key));
                users.SetString("User1.ServerAddr", "127.0.0.1:8080");
                users.SetInt32("User1.WSPort", 40000);
                users.SetBoolean("User1.AutoLogin", true);
                users.SetBoolean("User1.RemberPwd", false);
                // A separate IniFile writes a second section into the same file, so the reads show
                // that both instances' writes coexist.
                new IniFile(file).WriteValue("Server", "WSPort", 8788);

                IniFile ini = new IniFile(file);
                IConfigObject read = new ConfigObject(ini, "UserSettigns");
                Assert.Equal(1, read.GetInt32("UserCount", 0));
                Assert.Equal("agent01", Encrypt.DecryptDES(read.GetString("User1.Id", ""), Key));
                Assert.Equal("", Encrypt.DecryptDES(read.GetString("User1.Pwd", ""), Key));
                Assert.Equal("127.0.0.1:8080", read.GetString("User1.ServerAddr", ""));
                Assert.Equal(40000, read.GetInt32("User1.WSPort", 8787));
                Assert.True(read.GetBoolean("User1.AutoLogin"));
                Assert.False(read.GetBoolean("User1.RemberPwd"));
                // The User2 keys were never written, so each Get returns its supplied default, and
                // GetBoolean without a default gives false.
                Assert.False(read.GetBoolean("User2.AutoLogin"));
                Assert.Equal("http", read.GetString("User2.ServerProtocol", "http"));
                Assert.Equal(80, read.GetInt32("User2.ServerPort", 80));
                // GetInt16 parses the 8788 that was written as an int, while the Missing key
                // yields the 8787 default.
                Assert.Equal(8788, ini.GetInt16("Server", "WSPort", 8787));
                Assert.Equal(8787, ini.GetInt16("Server", "Missing", 8787));
            }
        }

        [Fact]
        public void SectionAndKeyNamesMeetTrimmedAndWithoutCase()
        {
            using (TempDir dir = new TempDir())
            {
                string file = dir.File("conf.ini");
                IniFile ini = new IniFile(file);
                ini.WriteValue("Version", "UpgradeWeb", "2024-01-01");
                // The key has a leading space and still finds UpgradeWeb.
                Assert.Equal("2024-01-01", ini.GetString("Version", " UpgradeWeb", ""));

                // Padded, lower-case names overwrite the existing entry instead of adding a new
                // section or key, and the single '=' line checked below proves it.
                ini.WriteValue(" version ", " upgradeweb", "2024-02-02");
                Assert.Equal("2024-02-02", new IniFile(file).GetString("VERSION", "UpgradeWeb", ""));
                Assert.Single(File.ReadAllLines(file), l => l.Contains("="));
            }
        }

        [Fact]
        public void DeleteKeyAndDeleteSectionRemoveOnlyWhatTheyName()
        {
            using (TempDir dir = new TempDir())
            {
                string file = dir.File("conf.ini");
                IniFile ini = new IniFile(file);
                ini.WriteValue("Login", "LastUser", "a");
                ini.WriteValue("Login", "AutoRun", "1");
                ini.WriteValue("UserSettigns", "User1.Id", "x");
                ini.WriteValue("UserSettigns", "User1.Pwd", "y");
                ini.WriteValue("Version", "Culture", "zh-CN");

                // The key delete keeps its sibling User1.Pwd, and the section delete removes
                // Login's keys and its header line, so no line mentions Login afterwards.
                ini.DeleteKey("UserSettigns", "User1.Id");
                ini.DeleteSection("Login");

                IniFile read = new IniFile(file);
                Assert.Equal("none", read.GetString("UserSettigns", "User1.Id", "none"));
                Assert.Equal("y", read.GetString("UserSettigns", "User1.Pwd", "none"));
                Assert.Equal("none", read.GetString("Login", "LastUser", "none"));
                Assert.Equal("none", read.GetString("Login", "AutoRun", "none"));
                Assert.Equal("zh-CN", read.GetString("Version", "Culture", "none"));
                Assert.DoesNotContain(File.ReadAllLines(file), l => l.Contains("Login"));
            }
        }

        [Fact]
        public void ExistingFileKeepsItsOtherLinesWhenAKeyIsAdded()
        {
            using (TempDir dir = new TempDir())
            {
                string file = dir.File("conf.ini");
                File.WriteAllLines(file, new[] { "; comment", "[Login]", "LastUser = abc ", "", "[Server]", "WSPort=9000" });

                new IniFile(file).WriteValue("Login", "AutoRun", "1");

                // The new key goes right after Login's last key, before the blank line. Every
                // other line keeps its exact text, including the spaces in 'LastUser = abc '.
                Assert.Equal(new[] { "; comment", "[Login]", "LastUser = abc ", "AutoRun=1", "", "[Server]", "WSPort=9000" }, File.ReadAllLines(file));
                // Reading trims the value, so 'LastUser = abc ' yields abc.
                Assert.Equal("abc", new IniFile(file).GetString("Login", "LastUser", ""));
            }
        }
    }
}
