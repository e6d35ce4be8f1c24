/*
 * Checks how the messenger starts: a first run that creates the settings and an Admin, cancelling
 * that first login, later starts that ask for the admin password, settings copied from another PC,
 * and a second instance handing over to the first. Most tests reset or create data through
 * AppDriver, queue the dialog answers they expect in order, and then assert that none are left
 * unanswered. The last test runs the built program as two separate processes instead of driving it
 * in this one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using BRATEVEL.BTD.Common;
using Microsoft.Win32;
using Xunit;

namespace LW_Messenger.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Registry key whose Guid value the copied-settings test replaces, so the saved settings
        /// look as if they came from another PC.
        /// </summary>
        const string GuidKey = @"SOFTWARE\BRATEVEL\Lightning Works Messenger";

        /// <summary>The new Admin's password is first too short: after the message the dialog is still open for a good one.</summary>
        [Fact]
        public void FirstRunCreatesSettingsAndOpensInAdminMode()
        {
            // Starts from an empty data folder, so the program takes its first-run path.
            AppDriver.ResetData();
            var seen = new List<string>();
            // Answers in order: log in as Admin, give a password that is too short, dismiss the
            // length message, then give a valid password; Assert.Single(seen) confirms the message
            // appeared only once.
            using (AppDriver app = new AppDriver()
                .Answer(AppDriver.Login("Admin", "admin"))
                .Answer(AppDriver.NewUser("Admin", "abc"))
                .Answer(AppDriver.Box("Minimum password length is 6", DialogResult.OK, seen))
                .Answer(AppDriver.NewUser("Admin", AppDriver.FirstPassword))
                .Start())
            {
                Assert.Empty(app.Unanswered);
                Assert.Single(seen);
                Assert.True(app.Get<bool>("adminMode"));
                XElement settings = XElement.Load(Path.Combine(AppDriver.DataFolder, "SettingsPlainText.xml"));
                // Exactly two users, System then Admin, read in the XML file's own namespace.
                Assert.Equal(new[] { "System", "Admin" }, settings.Descendants(settings.Name.Namespace + "User").Select(u => (string)u.Element(settings.Name.Namespace + "UserName")));
                Assert.True(File.Exists(Path.Combine(AppDriver.DataFolder, "SettingsEncrypted.db")));
            }
        }

        [Fact]
        public void CancelAtTheFirstLoginClosesTheProgram()
        {
            AppDriver.ResetData();
            using (AppDriver app = new AppDriver().Answer(AppDriver.Dialog<UserLogin>(l => { }, DialogResult.Cancel)).Start())
            {
                // Cancelling closes the program, so the wait ends when the form is disposed; there
                // must be no exception and no settings files written.
                app.Until(() => app.App.IsDisposed);
                Assert.Null(app.Crash);
                Assert.Empty(app.Unanswered);
                Assert.False(File.Exists(Path.Combine(AppDriver.DataFolder, "SettingsPlainText.xml")));
                Assert.False(File.Exists(Path.Combine(AppDriver.DataFolder, "SettingsEncrypted.db")));
            }
        }

        [Fact]
        public void LaterStartReadsTheSettingsAndAsksForTheAdminPassword()
        {
            // FirstRun leaves saved settings behind, and disposing it closes that program so a new
            // one can start on them.
            AppDriver.FirstRun().Dispose();
            var seen = new List<string>();
            using (AppDriver app = new AppDriver().Start())
            {
                Assert.Empty(app.Unanswered);
                // A later start opens outside admin mode and shows no login until AdminModeButton
                // is clicked.
                Assert.False(app.Get<bool>("adminMode"));
                // The wrong login is refused with one message, and the right one that follows
                // enables admin mode.
                app.Answer(AppDriver.Login("admin", "wrong1"))
                   .Answer(AppDriver.Box("Unknown user name or wrong password", DialogResult.OK, seen))
                   .Answer(AppDriver.Login("Admin", AppDriver.FirstPassword));
                app.Click("AdminModeButton");
                Assert.True(app.Get<bool>("adminMode"));
                Assert.Single(seen);
                Assert.Empty(app.Unanswered);
            }
        }

        [Fact]
        public void SettingsFromAnotherPCAreBoundToThisOneAfterAnAdminLogin()
        {
            AppDriver.FirstRun().Dispose();
            // Writing a fresh Guid under the key makes the saved settings no longer match this PC.
            Registry.CurrentUser.CreateSubKey(GuidKey).SetValue("Guid", Guid.NewGuid());
            var seen = new List<string>();
            using (AppDriver app = new AppDriver()
                .Answer(AppDriver.Box("copied from another PC", DialogResult.OK, seen))
                .Answer(AppDriver.Login("Admin", AppDriver.FirstPassword)).Start())
            {
                Assert.Single(seen);
                Assert.True(app.Get<bool>("adminMode"));
            }
            // The System user now carries this PC's key: the next start asks nothing.
            using (AppDriver app = new AppDriver().Start())
            {
                Assert.Empty(app.Unanswered);
                Assert.False(app.Get<bool>("adminMode"));
            }
        }

        [Fact]
        public void SecondStartHandsOverToTheFirstAndExits()
        {
            AppDriver.FirstRun().Dispose();
            // The exe keeps its data under its own company and product names, and its ini under its own name.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRATEVEL", "Lightning Works Messenger");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(AppDriver.DataFolder))
            {
                // The ini file is renamed to LWMessenger.ini for the exe; every other file keeps
                // its name.
                File.Copy(file, Path.Combine(folder, Path.GetExtension(file) == ".ini" ? "LWMessenger.ini" : Path.GetFileName(file)));
            }
            Func<int> starts = () => AppDriver.StartsLogged(folder);
            // The exe beside the tests (Location is xunit's shadow copy).
            string exe = new Uri(typeof(LWMessenger).Assembly.CodeBase).LocalPath;
            // Fails early if the library file the test expects beside the exe is missing.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(exe), "libUSER32.DLL.so")));
            // Started as the README says, by the runtime copy named after the program.
            var info = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(exe), "LWMessenger"), "\"" + exe + "\"") { UseShellExecute = false };
            using (Process first = Process.Start(info))
            {
                try
                {
                    // Polls up to 300 times, 100 ms apart (about 30 seconds), until the first
                    // process has logged a start.
                    for (int i = 0; i < 300 && starts() == 0; i++)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    Assert.Contains(Process.GetProcessesByName("LWMessenger"), p => p.Id == first.Id);
                    using (Process second = Process.Start(info))
                    {
                        // The second process must exit on its own within 30 seconds with code 0,
                        // while the first keeps running and the logged start count stays at one.
                        Assert.True(second.WaitForExit(30000));
                        Assert.Equal(0, second.ExitCode);
                    }
                    Assert.False(first.HasExited);
                    Assert.Equal(1, starts());
                }
                finally
                {
                    // The first process is killed in every case so it does not outlive the test.
                    first.Kill();
                    first.WaitForExit();
                }
            }
        }
    }
}
