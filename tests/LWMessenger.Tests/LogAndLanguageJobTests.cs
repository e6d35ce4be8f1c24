/*
 * Drives the live main window through its log and language controls and checks the text boxes,
 * files and combo box that result. Each test starts from AppDriver.FirstRun and disposes the
 * driver when it ends. A click that opens a dialog is preceded by AppDriver.Answer, which queues
 * that dialog's reply. Language tests write small text files under AppDriver.DataFolder: the first
 * line is the language name, and each later line is a tab-separated tag and text. They then
 * inspect the LanguageStrings object, the combo box and the database file at LanguagesDB.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using Xunit;

namespace LW_Messenger.Tests
{
    /// <summary>The log and language jobs, through the window's own buttons and dialogs.</summary>
    public class LogAndLanguageJobTests
    {
        private static string LanguagesDB => Path.Combine(AppDriver.DataFolder, "Languages.db");

        /// <summary>
        /// Reads the Text of a control found by its field name, going through app.Ui so the read
        /// happens on the window's thread.
        /// </summary>
        private static string TextOf(AppDriver app, string control)
        {
            return app.Ui(() => app.Get<Control>(control).Text);
        }

        private static string LanguageFile(params string[] lines)
        {
            // A new GUID name on each call keeps two imports in one test from writing to the same
            // file.
            string path = Path.Combine(AppDriver.DataFolder, Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(path, lines);
            return path;
        }

        private static void CreateLanguageDatabase(AppDriver app)
        {
            // The reply is queued before the click because the click is what shows the box this
            // reply matches.
            app.Answer(AppDriver.Box("Done", DialogResult.OK));
            app.Click("CreateLanguageDatabaseButton");
        }

        private static void ImportLanguage(AppDriver app, params string[] lines)
        {
            // The file dialog is answered with a freshly written language file, so the import
            // reads exactly the lines passed in.
            app.Answer(AppDriver.FileDialog(LanguageFile(lines)));
            app.Click("ImportLanguageButton");
        }

        [Theory]
        [InlineData("ActivityTextBox", "ClearActivityLogButton")]
        [InlineData("SoftwareDebugTextBox", "ClearSwDebugLogButton")]
        public void ClearEmptiesTheLogBox(string textBox, string button)
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                // A first run has already written lines to both boxes, so this proves the clear
                // had something to remove.
                Assert.NotEqual("", TextOf(app, textBox));
                app.Click(button);
                Assert.Equal("", TextOf(app, textBox));
            }
        }

        [Theory]
        [InlineData("ExportActivityLogToFileButton", "activityLogFile", "Activity Logs", "LWM Activity")]
        [InlineData("ExportSwDebugLogToFileButton", "_swDebugLogFile", "Software Debug Logs", "LWM Software Debug")]
        public void ExportWritesTheChosenDaysLines(string button, string log, string folder, string baseName)
        {
            // The debug log writes no file unless its ini section enables it (Enabled | OutputDateTime | DateTimeFileLocalTime).
            using (AppDriver app = AppDriver.FirstRun("[Software Debug Log File]\nFileOptions=11\n"))
            {
                // Builds a log file for yesterday in the same folder and with the same name
                // pattern, dated at midnight and formatted invariantly. The export must leave it
                // out.
                string yesterday = Path.Combine(AppDriver.DataFolder, folder, baseName + " " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture) + ".log");
                File.WriteAllText(yesterday, "yesterday's line");
                // Writes through the running log object itself, so today's file gets a line that
                // the export can pick up.
                app.Ui(() => app.Get<GenericLogFile>(log).Write("today's line"));
                string export = Path.Combine(AppDriver.DataFolder, "export.log");

                app.Answer(AppDriver.FileDialog(export));
                // The date range dialog is accepted unchanged, so the asserts depend on its
                // default range covering today and not yesterday.
                app.Answer(AppDriver.Dialog<SelectDateRange>(d => { }));
                app.Click(button);

                // No answers left shows that both the save dialog and the date range dialog were
                // actually shown.
                Assert.Equal(0, app.PendingAnswers);
                string text = File.ReadAllText(export);
                Assert.Contains("today's line", text);
                Assert.DoesNotContain("yesterday's line", text);
            }
        }

        [Theory]
        [InlineData("ActivityTextBox", "ActivityLogTabPage", "FloatingActivityLogToFrontButton", "CloseFloatingActivityLogButton")]
        [InlineData("SoftwareDebugTextBox", "SoftwareDebugLogTabPage", "FloatingSwDebugToFrontButton", "CloseFloatingSwDebugLogButton")]
        public void FloatingLogTakesTheBoxAndGivesItBack(string textBox, string tabPage, string toFront, string close)
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                TextBox box = app.Get<TextBox>(textBox);
                // The box's place on its tab page, kept so the test can check it is restored after
                // the floating window closes.
                System.Drawing.Point location = app.Ui(() => box.Location);

                app.Click(toFront);
                // FindForm returning a LoggingForm shows the box itself was moved into the
                // floating window, not copied.
                Assert.IsType<LoggingForm>(app.Ui(() => box.FindForm()));
                Assert.True(app.Ui(() => box.FindForm().Visible && app.Get<Button>(close).Enabled));

                app.Click(close);
                Assert.Same(app.Get<TabPage>(tabPage), app.Ui(() => box.Parent));
                Assert.Equal(location, app.Ui(() => box.Location));
                // Once closed, no LoggingForm remains open and the close button is disabled again.
                Assert.False(app.Ui(() => Application.OpenForms.OfType<LoggingForm>().Any() || app.Get<Button>(close).Enabled));
            }
        }

        [Fact]
        public void FrozenDebugLogShowsNewLinesOnlyWhenUnfrozen()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                // The first click ticks the freeze box and the second click at 108 unticks it,
                // which must bring the held line into view.
                app.Click("FreezeTextBoxUpdateSwDebugLogCheckBox");
                app.Ui(() => app.Get<GenericLogFile>("_swDebugLogFile").Write("while frozen"));
                Assert.DoesNotContain("while frozen", TextOf(app, "SoftwareDebugTextBox"));

                app.Click("FreezeTextBoxUpdateSwDebugLogCheckBox");
                Assert.Contains("while frozen", TextOf(app, "SoftwareDebugTextBox"));
            }
        }

        [Fact]
        public void CreateLanguageDatabaseWritesTheDefaultsAsEnglish()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                // Without a language database the combo box starts disabled.
                Assert.False(app.Ui(() => app.Get<ComboBox>("LanguageComboBox").Enabled));
                CreateLanguageDatabase(app);

                Assert.Equal(0, app.PendingAnswers);
                Assert.True(File.Exists(LanguagesDB));
                // Reads the _languageNames field directly. Exactly one name, English, is expected
                // after creation.
                Assert.Equal(new[] { "English" }, app.Get<LanguageStrings>("_languageStrings")._languageNames);
                Assert.True(app.Ui(() => app.Get<ComboBox>("LanguageComboBox").Enabled));
                Assert.Equal("English", TextOf(app, "LanguageComboBox"));
            }
        }

        [Fact]
        public void CheckLanguageDatabaseCountsWhatIsMissing()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                // The import makes a database whose English holds one tag that no form registers.
                ImportLanguage(app, "English", "LWM_Unknown_Tag\tUnknown");
                var seen = new System.Collections.Generic.List<string>();
                // The seen list collects the box's text. The pattern requires a first count of at
                // least 10 (a digit 1-9 followed by more digits) and exactly 1 for each of the
                // other two counts.
                app.Answer(AppDriver.Box("Missing Fallbacks", DialogResult.OK, seen));
                app.Click("CheckLanguageDatabaseButton");

                Assert.Equal(0, app.PendingAnswers);
                Assert.Matches("Missing Fallbacks From Default = [1-9][0-9]+\\s+Missing Defaults From Fallback \\(allowed\\) = 1\\s+" +
                               "Missing Defaults From Current \\(allowed\\) = 1\\s+See Sw Debug Log", seen.Single());
                Assert.Contains("Missing default for fallback language tag: LWM_Unknown_Tag", TextOf(app, "SoftwareDebugTextBox"));
            }
        }

        [Fact]
        public void ImportedLanguageIsOfferedAndSavingItChangesTheScreenTexts()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                CreateLanguageDatabase(app);
                // The second line changes the Clear button. The starred line is expected to rename
                // the File menu item, as the assert at 163 shows.
                ImportLanguage(app, "Deutsch", "LWM_ActivityLogTab_ClearActivityLogButton\tLöschen", "*FileToolStripMenuItem\tDatei");
                ComboBox combo = app.Get<ComboBox>("LanguageComboBox");
                Assert.Equal(new[] { "English", "Deutsch" }, app.Ui(() => combo.Items.Cast<string>().ToArray()));
                // The import alone leaves the screen in English; the texts change only after the
                // new language is selected and saved.
                Assert.Equal("Clear", TextOf(app, "ClearActivityLogButton"));

                app.Ui(() => combo.SelectedItem = "Deutsch");
                app.Click("SaveSettingsButton");

                // No unmatched dialog came up while saving.
                Assert.Empty(app.Unanswered);
                Assert.Equal("Löschen", TextOf(app, "ClearActivityLogButton"));
                Assert.Equal("Datei", app.Ui(() => app.Get<ToolStripMenuItem>("FileToolStripMenuItem").Text));
                // AppDriver.Get reads the LanguageName member of the settings object by name,
                // showing that the choice was stored.
                Assert.Equal("Deutsch", AppDriver.Get(app.Get<object>("miscSettings"), "LanguageName"));
            }
        }

        [Fact]
        public void InstallUpdatedLanguageFileReplacesTheDatabaseAndReloads()
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                string update = Path.Combine(AppDriver.DataFolder, "Update.db");
                // Builds a separate database outside the app: one default tag, then CreateNew,
                // then a French import into the same file.
                GenericLogFile log = new GenericLogFile();
                LanguageStrings strings = new LanguageStrings(update, log);
                strings.AddDefault("LWM_Any_Tag", "", "Any");
                Assert.True(strings.CreateNew());
                Assert.True(new LanguageUtils().ImportLanguageFile(LanguageFile("Français", "LWM_Any_Tag\tTout"), update, log));

                app.Answer(AppDriver.FileDialog(update));
                app.Click("HelpInstallUpdatedLanguageFileToolStripMenuItem");

                Assert.Equal(0, app.PendingAnswers);
                // Byte-for-byte equality shows the chosen file was copied over the application's
                // database.
                Assert.Equal(File.ReadAllBytes(update), File.ReadAllBytes(LanguagesDB));
                // The combo box lists the new language without a restart, so the install also
                // reloads.
                Assert.Equal(new[] { "English", "Français" }, app.Ui(() => app.Get<ComboBox>("LanguageComboBox").Items.Cast<string>().ToArray()));
            }
        }

        [Theory]
        [InlineData("CheckTranslateCallsButton", "Translated but not registered: LWM_Unregistered_Tag")]
        [InlineData("ListTagsWithSpacesButton", "Tag with spaces: \"LWM_Spaced Tag\"")]
        public void TranslatorChecksWriteTheirFindingsToTheDebugLog(string button, string finding)
        {
            using (AppDriver app = AppDriver.FirstRun())
            {
                app.Ui(() =>
                {
                    LanguageStrings strings = app.Get<LanguageStrings>("_languageStrings");
                    // One unreachable-by-design tag is added: a default with a space. The other is
                    // a Translate call for a tag no form registered. Each button's finding then
                    // exists at once.
                    strings.AddDefault("LWM_Spaced Tag", "", "Spaced");
                    strings.Translate("LWM_Unregistered_Tag");
                });
                // The same reply is queued for both cases. Only Unanswered is checked, not
                // PendingAnswers, so a button that shows no such box still passes.
                app.Answer(AppDriver.Box("Tags with spaces", DialogResult.OK));
                app.Click(button);

                Assert.Empty(app.Unanswered);
                Assert.Contains(finding, TextOf(app, "SoftwareDebugTextBox"));
            }
        }
    }
}
