/*
 * Drives the messenger's settings window through AppDriver to check that users and recipients can
 * be added, edited and deleted, and that these changes survive a restart. Before each click that
 * opens a dialog or message box, the test queues the answer it expects to give. An empty
 * Unanswered list at the end shows that those dialogs really appeared. Persistence is checked
 * after the driver is disposed, either by reading files in DataFolder or by starting a fresh
 * AppDriver and logging in or reading the lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using Xunit;

namespace LW_Messenger.Tests
{
    public class UsersAndRecipientsTests
    {
        /// <summary>
        /// Returns the first-column text of every item in display order, read on the UI thread;
        /// callers compare whole arrays, so order and count both matter.
        /// </summary>
        static string[] Rows(AppDriver app, string listView)
        {
            return app.Ui(() => app.Get<ListView>(listView).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
        }

        /// <summary>
        /// Selects the first item whose text matches exactly; First throws when nothing matches,
        /// which fails the test at the selection rather than at a later click.
        /// </summary>
        static void Select(AppDriver app, string listView, string text)
        {
            app.Ui(() => app.Get<ListView>(listView).Items.Cast<ListViewItem>().First(i => i.Text == text).Selected = true);
        }

        /// <summary>Logs in from the Admin Mode button; a refused login is cancelled after its message.</summary>
        static bool LogsIn(string user, string password)
        {
            // Three answers are queued for a failed attempt: the login, the refusal box and a
            // cancelled second login; after a success the last two stay unused, and the result
            // comes from the adminMode field, not from what the screen shows.
            using (AppDriver app = new AppDriver().Start())
            {
                app.Answer(AppDriver.Login(user, password))
                   .Answer(AppDriver.Box("Unknown user name or wrong password", DialogResult.OK))
                   .Answer(AppDriver.Dialog<UserLogin>(l => { }, DialogResult.Cancel));
                app.Click("AdminModeButton");
                return app.Get<bool>("adminMode");
            }
        }

        [Fact]
        public void AddedAndEditedUserLogsInAfterRestart()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                app.Answer(AppDriver.NewUser("Bob", "bobpass1"));
                app.Click("AddUserButton");
                Select(app, "UsersListView", "Bob");
                app.Answer(AppDriver.NewUser("Robert", "robpass1"));
                app.Click("EditUserButton");
                // Only Admin and Robert remain, so editing replaced Bob instead of adding a second
                // user.
                Assert.Equal(new[] { "Admin", "Robert" }, Rows(app, "UsersListView"));
                Assert.Empty(app.Unanswered);
            }
            // Logging in as "robert" succeeds although the user was saved as "Robert", and the old
            // password is refused for the renamed user.
            Assert.True(LogsIn("robert", "robpass1"));
            Assert.False(LogsIn("Robert", "bobpass1"));
        }

        [Fact]
        public void DeletedUserIsGoneFromTheSettingsAndCannotLogIn()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                app.Answer(AppDriver.NewUser("Bob", "bobpass1"));
                app.Click("AddUserButton");
                Select(app, "UsersListView", "Bob");
                app.Answer(AppDriver.Box("Are you sure?", DialogResult.Yes));
                app.Click("DeleteUserButton");
                Assert.Equal(new[] { "Admin" }, Rows(app, "UsersListView"));
            }
            // The plain-text settings file is read only after the driver is disposed, by which
            // time the deletion should have been written out.
            Assert.DoesNotContain("Bob", File.ReadAllText(Path.Combine(AppDriver.DataFolder, "SettingsPlainText.xml")));
            Assert.False(LogsIn("Bob", "bobpass1"));
        }

        /// <summary>Ann is added after the name check has kept the dialog open.</summary>
        static void AddAnn(AppDriver app)
        {
            // The SMS flag, phone number and e-mail set here are what the row check below and the
            // export test look for.
            app.OkAfterBlank<RecipientDetails>(d =>
            {
                d.RecipientNameTextBox.Text = "Ann";
                d.SendSMSCheckBox.Checked = true;
                d.MobilePhoneNumberTextBox.Text = "+44 7700 900123";
                d.EMailAddressTextBox.Text = "ann@example.com";
            }, d => d.RecipientNameTextBox.Text = "");
            app.Click("AddRecipientButton");
        }

        [Fact]
        public void RecipientsAreAddedEditedAndDeletedInTheEncryptedDatabase()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                AddAnn(app);
                app.Answer(AppDriver.Ok<RecipientDetails>(d => d.RecipientNameTextBox.Text = "Bill"));
                app.Click("AddRecipientButton");
                Select(app, "RecipientsListView", "Ann");
                // A name in use is refused; cancelling the dialog then leaves Ann as she was.
                app.Answer(AppDriver.Ok<RecipientDetails>(d => d.RecipientNameTextBox.Text = "Bill"))
                   .Answer(AppDriver.Box("already in use", DialogResult.OK))
                   .Answer(f => f is RecipientDetails && f.BeginInvoke((Action)(() => AppDriver.Click(f, "Cancel"))) != null);
                app.Click("EditRecipientButton");
                string shown = null;
                // Capturing the name the dialog opens with proves the refused rename to Bill left
                // Ann unchanged.
                app.Answer(AppDriver.Ok<RecipientDetails>(d => { shown = d.RecipientNameTextBox.Text; d.JobDescriptionTextBox.Text = "Site manager"; }));
                app.Click("EditRecipientButton");
                Assert.Equal("Ann", shown);
                Select(app, "RecipientsListView", "Bill");
                app.Answer(AppDriver.Box("Are you sure?", DialogResult.Yes));
                app.Click("DeleteRecipientButton");
                Assert.Empty(app.Unanswered);
            }
            // The database bytes are read as UTF-8 text, so a plain copy of the e-mail address
            // would show up in the string.
            string db = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(AppDriver.DataFolder, "SettingsEncrypted.db")));
            Assert.DoesNotContain("ann@example.com", db);
            using (AppDriver app = new AppDriver().Start())
            {
                // Each row's subitems are joined with "|" so that one string covers every column,
                // including the job description saved by the edit and a trailing empty column.
                string[] row = app.Ui(() => app.Get<ListView>("RecipientsListView").Items.Cast<ListViewItem>()
                    .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray());
                Assert.Equal(new[] { "Ann|Yes|Yes|Yes|No|Yes|No|Yes|Site manager|+44 7700 900123|ann@example.com|" }, row);
            }
        }

        [Theory]
        [InlineData(DialogResult.Yes)]
        [InlineData(DialogResult.No)]
        public void RecipientListIsExportedWithPhoneNumbersOnlyWhenAsked(DialogResult phoneNumbers)
        {
            // The two Theory cases run the same export, answering the phone-number question Yes in
            // one and No in the other.
            string path = Path.Combine(AppDriver.DataFolder, "recipients.csv");
            using (AppDriver app = AppDriver.FirstRun())
            {
                AddAnn(app);
                app.Answer(AppDriver.Box("plain format", DialogResult.OK))
                   .Answer(AppDriver.Box("Include phone numbers", phoneNumbers))
                   .Answer(AppDriver.FileDialog(path));
                app.Click("ExportRecipientListButton");
                Assert.Empty(app.Unanswered);
            }
            string[] lines = File.ReadAllLines(path);
            // A header line plus exactly one row, for Ann.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("\"Ann\",", lines[1]);
            Assert.Contains("\"ann@example.com\"", lines[1]);
            Assert.Equal(phoneNumbers == DialogResult.Yes, lines[1].Contains("\"+44 7700 900123\""));
            // Matching comma counts mean the data row lines up with the header whether or not
            // phone numbers were included.
            Assert.Equal(lines[0].Split(',').Length, lines[1].Split(',').Length);
        }
    }
}
