/*
 * Checks that AppConfig.DeleteUsers renumbers the User keys in the conf.ini beside the test
 * binaries. Removing index 0 of three users moves User2 and User3 down to User1 and User2, lowers
 * UserCount from 3 to 2, and leaves no User3 keys. The file is deleted in finally because it lives
 * in the shared base directory.
 */
using System;
using System.IO;
using Hex.Resource;
using RalroRa.Model;
using Xunit;

namespace RalroRa.Tests.RalroRa
{
    public class AppConfigTests
    {
        [Fact]
        public void DeleteUsersMovesTheLaterUsersDownOnePlace()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf.ini");
            IniFile ini = new IniFile(file);
            try
            {
                ini.WriteValue("UserSettigns", "UserCount", 3);
                for (int n = 1; n <= 3; n++)
                {
                    ini.WriteValue("UserSettigns", "User" + n + ".Accounter", "agent" + n);
                    ini.WriteValue("UserSettigns", "User" + n + ".ServerPort", 8080 + n);
                }
                // Only User3 has EnMusic, so after the shift it must show up as User2.EnMusic and
                // be absent from User1. Each user's keys move as a set.
                ini.WriteValue("UserSettigns", "User3.EnMusic", "false");
                AppConfig config = new AppConfig();
                for (int n = 1; n <= 3; n++)
                {
                    // Three list entries match the UserCount of 3 written above.
                    config.UserList.Add(new User());
                }

                config.DeleteUsers(0);

                Assert.Equal("2", ini.GetString("UserSettigns", "UserCount", null));
                Assert.Equal("agent2", ini.GetString("UserSettigns", "User1.Accounter", null));
                Assert.Equal("8082", ini.GetString("UserSettigns", "User1.ServerPort", null));
                Assert.Null(ini.GetString("UserSettigns", "User1.EnMusic", null));
                Assert.Equal("agent3", ini.GetString("UserSettigns", "User2.Accounter", null));
                Assert.Equal("false", ini.GetString("UserSettigns", "User2.EnMusic", null));
                Assert.Null(ini.GetString("UserSettigns", "User3.Accounter", null));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
