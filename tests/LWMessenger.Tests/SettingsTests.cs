/*
 * Checks that settings survive: values changed in the window are read back after a restart, and
 * leaving the settings tab with unsaved changes asks first. It also checks that an old SQLite
 * plain-text settings database is moved into XML at start, or kept when that fails. The restart
 * test reads the per-user Run registry key to see auto start. OldSettingsDatabase runs a first-run
 * app to obtain its users, then writes the old schema, and must finish before the driver is
 * started without FirstRun.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRATEVEL.XMLClientSettings;
using Microsoft.Win32;
using Xunit;

namespace LW_Messenger.Tests
{
    public class SettingsTests
    {
        const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        static object RunValue()
        {
            // Null when either the key or the value is missing.
            return Registry.CurrentUser.OpenSubKey(RunKey)?.GetValue("Lightning Works Messenger");
        }

        [Fact]
        public void SavedSettingsAreReadBackAfterRestart()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                // The stop switches and the pop-up are saved as soon as they change.
                app.Click("StopAllSMSMessagesCheckBox");
                app.Click("PopupMessageOnFaultCheckBox");
                app.Ui(() =>
                {
                    app.Get<TextBox>("MessageBTDLocationTextBox").Text = "North gate";
                    app.Get<TextBox>("MessageExtraTextTextBox").Text = "Leave the field";
                    app.Get<ComboBox>("TimeControlFromHoursComboBox").Text = "22";
                    app.Get<ComboBox>("TimeControlFromMinutesComboBox").Text = "15";
                    app.Get<ComboBox>("TimeControlUntilHoursComboBox").Text = "06";
                    app.Get<ComboBox>("TimeControlUntilMinutesComboBox").Text = "45";
                    app.Get<ComboBox>("SMSServiceProviderComboBox").Text = "Vonage";
                    app.Get<CheckBox>("AutoStartProgramOnStartupCheckBox").Checked = true;
                    app.Get<CheckBox>("StartMinimisedOnAutoStartCheckBox").Checked = true;
                });
                app.Click("SaveSettingsButton");
                // Saving with auto start ticked writes the executable's path under the program's
                // value name.
                Assert.Equal(Application.ExecutablePath, RunValue());
                // A disabled save button means no unsaved change remains.
                Assert.False(app.Ui(() => app.Get<Button>("SaveSettingsButton").Enabled));
            }
            AppDriver.WindowManager();
            // Started without FirstRun, so the new instance reads what the first one saved.
            using (AppDriver app = new AppDriver().Start())
            {
                // Auto start with start minimised: the window starts in the tray (the pop-up on fault brings it back
                // at the first status tick, as no server is connected).
                app.Until(() => app.Get<NotifyIcon>("AppNotifyIcon").Visible);
                MiscSettings settings = app.Get<MiscSettings>("miscSettings");
                Assert.Equal(new object[] { true, false, true, true, "North gate", "Leave the field", new TimeSpan(22, 15, 0), new TimeSpan(6, 45, 0), "Vonage", true, true },
                             new object[] { settings.StopAllMessages, settings.StopAllSMSMessages, settings.StopAllEMailMessages, settings.PopupOnFault,
                                            settings.MessageBTDLocation, settings.MessageExtraText, settings.TimeControlFrom, settings.TimeControlUntil,
                                            app.Get<SMSBase>("SMSServiceProvider").ProviderName, settings.AutoStartProgram, settings.AutoStartMinimised });
            }
        }

        [Theory]
        [InlineData(DialogResult.No, "SettingsTabPage", "North gate")]
        [InlineData(DialogResult.Yes, "UsersTabPage", "")]
        public void LeavingTheSettingsTabWithUnsavedChangesAsksFirst(DialogResult answer, string tabAfter, string textAfter)
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                var seen = new List<string>();
                // seen records the text of each box matching the unsaved-settings question.
                app.Answer(AppDriver.Box("Settings have not been saved", answer, seen));
                TabControl tabs = app.Get<TabControl>("MainTabControl");
                TextBox location = app.Get<TextBox>("MessageBTDLocationTextBox");
                app.Ui(() =>
                {
                    tabs.SelectedTab = app.Get<TabPage>("SettingsTabPage");
                    location.Focus();
                    location.Text = "North gate";
                });
                app.Ui(() => tabs.SelectedTab = app.Get<TabPage>("UsersTabPage"));
                // Waits for MiscTabLeaveTimer to stop; by then the question has been asked and
                // answered.
                app.Until(() => !app.Ui(() => app.Get<Timer>("MiscTabLeaveTimer").Enabled));
                Assert.Single(seen);
                // No keeps the settings tab and the typed text. Yes moves on to the users tab and
                // drops the edit, leaving the box empty.
                Assert.Equal(tabAfter, app.Ui(() => tabs.SelectedTab.Name));
                Assert.Equal(textAfter, app.Ui(() => location.Text));
            }
        }

        static string PlainTextDB => Path.Combine(AppDriver.DataFolder, "SettingsPlainText.db");
        static string XML => Path.Combine(AppDriver.DataFolder, "SettingsPlainText.xml");

        /// <summary>
        /// The settings of a first run moved back into an old plain-text database (the schema DBReadPlainText reads):
        /// the System and Admin users as they are, and old settings.
        /// </summary>
        static void OldSettingsDatabase(uint fileType)
        {
            User[] users;
            using (AppDriver app = AppDriver.FirstRun())
            {
                // The system user and every listed user are copied with their hashes and keys, so
                // the migrated Admin can still log in with AppDriver.FirstPassword.
                users = new[] { app.Get<User>("systemUser") }.Concat(app.Ui(() =>
                    app.Get<ListView>("UsersListView").Items.Cast<ListViewItem>().Select(i => (User)i.Tag).ToArray())).ToArray();
            }
            // With no XML file present, the next start must rely on the old database.
            File.Delete(XML);
            using (var db = new SQLiteConnection("Data Source=" + PlainTextDB + ";Version=3;"))
            {
                db.Open();
                SQLiteCommand cmd = db.CreateCommand();
                // One command creates the three old tables and inserts the header and a single
                // settings row. The row holds pop-up on, stop-all and SMS stop off, e-mail stop
                // on, and two site texts.
                cmd.CommandText = "CREATE TABLE [Header] ([FileMagic] INTEGER, [FileType] INTEGER, [FileVersion] INTEGER);" +
                                  "CREATE TABLE [Users] ([ID] INTEGER PRIMARY KEY, [UserName] VARCHAR(30), [PasswordHash] BLOB, [EncryptedKey] BLOB);" +
                                  "CREATE TABLE [Miscellaneous] ([PopupOnFault] BOOLEAN, [StopAllMessages] BOOLEAN, [StopAllSMSMessages] BOOLEAN, " +
                                  "[StopAllEMailMessages] BOOLEAN, [AutoStartProgram] BOOLEAN, [AutoStartMinimised] BOOLEAN, [Language] VARCHAR(50), " +
                                  "[MessageBTDLocation] VARCHAR(30), [MessageExtraText] VARCHAR(90), [TimeControlFrom] DATETIME, " +
                                  "[TimeControlUntil] DATETIME, [SMSServiceProvider] VARCHAR(30));" +
                                  "INSERT INTO [Header] VALUES (@Magic, @Type, 1);" +
                                  "INSERT INTO [Miscellaneous] VALUES (1, 0, 0, 1, 0, 0, '', 'Old site', 'Old text', @From, @Until, 'IntelliSMS');";
                cmd.Parameters.AddWithValue("@Magic", 0xE9392D9B);
                // Type 1 is accepted for migration; type 2 is refused, as the failed-migration
                // test shows.
                cmd.Parameters.AddWithValue("@Type", fileType);
                // Only the time of day matters: 20:30 and 07:00 are expected back as TimeSpans.
                cmd.Parameters.AddWithValue("@From", new DateTime(2000, 1, 1, 20, 30, 0));
                cmd.Parameters.AddWithValue("@Until", new DateTime(2000, 1, 1, 7, 0, 0));
                cmd.ExecuteNonQuery();
                foreach (User user in users)
                {
                    cmd = db.CreateCommand();
                    // ID is left out, so the INTEGER PRIMARY KEY column numbers the rows.
                    cmd.CommandText = "INSERT INTO [Users] ([UserName], [PasswordHash], [EncryptedKey]) VALUES (@Name, @Hash, @Key);";
                    cmd.Parameters.AddWithValue("@Name", user.UserName);
                    cmd.Parameters.AddWithValue("@Hash", user.PasswordHash);
                    cmd.Parameters.AddWithValue("@Key", user.EncryptedEncryptionKey);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void OldPlainTextSettingsAreMigratedToXML()
        {
            OldSettingsDatabase(1);
            // The login reply is queued before Start because the migrated users require a login at
            // start.
            using (AppDriver app = new AppDriver().Answer(AppDriver.Login("Admin", AppDriver.FirstPassword)).Start())
            {
                // A successful migration removes the plain-text database and writes the XML file.
                Assert.False(File.Exists(PlainTextDB));
                Assert.True(File.Exists(XML));
                MiscSettings settings = app.Get<MiscSettings>("miscSettings");
                // The provider is not checked: the migration runs before the providers exist.
                Assert.Equal(new object[] { true, false, false, true, "Old site", "Old text", new TimeSpan(20, 30, 0), new TimeSpan(7, 0, 0) },
                             new object[] { settings.PopupOnFault, settings.StopAllMessages, settings.StopAllSMSMessages, settings.StopAllEMailMessages,
                                            settings.MessageBTDLocation, settings.MessageExtraText, settings.TimeControlFrom, settings.TimeControlUntil });
                app.Click("AdminModeButton");
                // Admin mode works, so the copied password hash and key were read correctly.
                Assert.True(app.Get<bool>("adminMode"));
                Assert.Empty(app.Unanswered);
            }
        }

        [Theory]
        [InlineData(2, false)]
        [InlineData(1, true)]
        public void AFailedMigrationIsRecordedAndKeepsTheOldDatabase(uint fileType, bool xmlUnwritable)
        {
            // A database of another type is not the old settings database, and a folder in the XML file's place can't
            // be written. Without the XML file the start ends at the corrupt-settings message, before ReadSettingsXML
            // could show the migration warning.
            OldSettingsDatabase(fileType);
            if (xmlUnwritable)
            {
                // A directory under the XML file's name makes the file impossible to write.
                Directory.CreateDirectory(XML);
            }
            // The single reply answers the one message box the failed start shows.
            using (AppDriver app = new AppDriver().Answer(AppDriver.Box(null, DialogResult.OK)).Start())
            {
                // The old database stays in place, and xMLMigrationFailed records the failure.
                Assert.True(File.Exists(PlainTextDB));
                Assert.True(app.Get<bool>("xMLMigrationFailed"));
            }
        }
    }
}
