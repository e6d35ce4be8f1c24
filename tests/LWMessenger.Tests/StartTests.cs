using System.IO;
using Xunit;

namespace LW_Messenger.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunCreatesSettingsAndOpensInAdminMode()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                Assert.Empty(app.Unanswered);
                Assert.True(app.Get<bool>("adminMode"));
                Assert.True(File.Exists(Path.Combine(AppDriver.DataFolder, "SettingsPlainText.xml")));
                Assert.True(File.Exists(Path.Combine(AppDriver.DataFolder, "SettingsEncrypted.db")));
            }
        }
    }
}
