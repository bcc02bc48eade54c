/*
 * Round-trips UserConfig through its settings file in the user's ApplicationData folder, moving
 * any real file aside first and putting it back afterwards.
 */
using System;
using System.IO;
using FileSearcher;
using Xunit;

namespace Tools.Tests
{
    public class UserConfigTests
    {
        [Fact]
        public void SavedValuesComeBackOnLoadAndTheUsersFileIsRestored()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Tools", "UserConfig.xml");
            byte[] usersFile = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                if (usersFile != null) File.Delete(path);
                // With no file, Load yields defaults: empty strings and a placeholder token.
                UserConfig.Load();
                Assert.Equal("", UserConfig.Data.SearchDir);
                Assert.Contains("no data", UserConfig.Data.accountToken);

                UserConfig.Data.SearchDir = @"C:\data";
                // Contains XML-special characters, so saving must escape them for the value to
                // read back unchanged.
                UserConfig.Data.MSSqlPass = "p@ss <&>";
                UserConfig.Data.IsftpSSH = true;
                UserConfig.Data.loadTaskBarBackColor = "#FF102030";
                UserConfig.Save();
                // A fresh UserConfigData discards the in-memory values, so the next Load must read
                // them from disk.
                UserConfig.Data = new UserConfigData();

                UserConfig.Load();
                Assert.Equal(@"C:\data", UserConfig.Data.SearchDir);
                Assert.Equal("p@ss <&>", UserConfig.Data.MSSqlPass);
                Assert.True(UserConfig.Data.IsftpSSH);
                Assert.Equal("#FF102030", UserConfig.Data.loadTaskBarBackColor);
                Assert.Equal("", UserConfig.Data.ftpUser);
            }
            finally
            {
                if (usersFile != null) File.WriteAllBytes(path, usersFile);
                else File.Delete(path);
                // Reloading after the restore leaves the static Data matching the file again.
                UserConfig.Load();
            }
        }
    }
}
