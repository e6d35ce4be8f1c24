/*
 * Checks GenericLogFile, the writer behind the activity log, using a temporary folder and a
 * multiline TextBox. The tests cover which categories each output takes, Clear, period starts,
 * rolling over to a new file, and deleting old files. Each test builds its own log through
 * ActivityLog, whose Open must succeed before anything is written. Dispose frees the text box and
 * removes the folder. The file names asserted here take the form "<name> yyyy-MM-dd HH-mm-ss.log",
 * built from the start of the file's period.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using Xunit;

namespace LW_Messenger.Tests
{
    public class GenericLogFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder and sees no
        /// other test's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "GenericLogFileTests-" + Guid.NewGuid().ToString("N"));
        private readonly TextBox textBox = new TextBox { Multiline = true };

        public void Dispose()
        {
            textBox.Dispose();
            // The folder exists only after a log was opened in it.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        // Set up as the form sets up the activity log, but with a file in the test folder.
        private GenericLogFile ActivityLog(DateTime startUtc)
        {
            // The masks are set as the form sets them; message box output is off, so no dialog
            // blocks a test.
            GenericLogFile log = new GenericLogFile {
                FileOptions = GenericLogFile.OptionFlags.Enabled,
                FileCategories = 0xFFFD,
                TextBoxOptions = GenericLogFile.OptionFlags.Enabled | GenericLogFile.OptionFlags.ClearEnabled,
                TextBoxCategories = 0xFBDD,
                MessageBoxOptions = GenericLogFile.OptionFlags.None,
                MessageBoxCategories = 0xFFFD
            };
            log.SetOutputTextBox(textBox);
            // Open creates the folder and the file for the period holding startUtc.
            Assert.True(log.Open(folder, "LWM Activity", startUtc));
            return log;
        }

        private string[] LogFileNames()
        {
            // Sorted, so comparisons do not depend on the order the file system lists files in.
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Theory]
        [InlineData(ActivityLogFile.Highlight, true, true)]
        [InlineData(ActivityLogFile.NoEntries, true, true)]
        [InlineData(ActivityLogFile.Success, true, true)]
        [InlineData(ActivityLogFile.DeviceIO, true, false)]   // messages sent: file only
        [InlineData(ActivityLogFile.Connect, true, false)]    // network check sent: file only
        [InlineData((ushort)0x0002, false, false)]
        public void EachEnabledOutputTakesTheCategoriesOfItsMask(ushort category, bool inFile, bool inTextBox)
        {
            GenericLogFile log = ActivityLog(DateTime.UtcNow);
            log.Write("line", category);
            // Each row expects OtherError in the text box, which shows the box took writes even
            // where "line" is absent.
            log.Write("other", ActivityLogFile.OtherError);

            // Single also checks that Open made exactly one file.
            string file = File.ReadAllText(Directory.GetFiles(folder).Single());
            Assert.Equal(inFile, file.Contains("line"));
            Assert.Equal(inTextBox, textBox.Text.Contains("line"));
            Assert.Contains("other", textBox.Text);
        }

        [Fact]
        public void DisabledOutputGetsNothingAndDefaultCategoryIsInTheFormMasks()
        {
            GenericLogFile log = ActivityLog(DateTime.UtcNow);
            // File output is turned off after Open, so the file exists but must stay empty.
            log.FileOptions = GenericLogFile.OptionFlags.None;
            // A write with no category uses the default category, which the text box mask takes.
            log.Write("no category");
            log.Write("exception", new InvalidOperationException("boom"));

            Assert.Contains("no category", textBox.Text);
            Assert.Contains("boom", textBox.Text);
            Assert.Equal("", File.ReadAllText(Directory.GetFiles(folder).Single()));
        }

        [Fact]
        public void ClearNeedsClearEnabled()
        {
            GenericLogFile log = ActivityLog(DateTime.UtcNow);
            // Clears only the ClearEnabled flag and leaves the box enabled.
            log.TextBoxOptions &= ~GenericLogFile.OptionFlags.ClearEnabled;
            log.Write("kept", ActivityLogFile.Highlight);
            // Without ClearEnabled, Clear leaves the text in place.
            log.Clear();
            Assert.Contains("kept", textBox.Text);
        }

        [Fact]
        public void PeriodStartIsTheStartOfTheWholePeriodHoldingTheTime()
        {
            GenericLogFile log = new GenericLogFile { AutoNewFilePeriodSeconds = 3600 };
            DateTime time = new DateTime(2024, 5, 1, 13, 45, 10, DateTimeKind.Utc);
            // With a one-hour period, 13:45:10 falls in the hour starting at 13:00:00.
            Assert.Equal(new DateTime(2024, 5, 1, 13, 0, 0, DateTimeKind.Utc), log.PeriodStart(time));

            log.AutoNewFilePeriodSeconds = 24 * 60 * 60;
            // With a one-day period the start is midnight UTC; with DateTimeFileLocalTime it is
            // midnight local time.
            Assert.Equal(new DateTime(2024, 5, 1, 0, 0, 0, DateTimeKind.Utc), log.PeriodStart(time));
            log.FileOptions = GenericLogFile.OptionFlags.DateTimeFileLocalTime;
            Assert.Equal(TimeSpan.Zero, log.PeriodStart(time).ToLocalTime().TimeOfDay);
        }

        [Fact]
        public void NewFileCheckOpensTheFileOfTheNewPeriodOnce()
        {
            // A fresh log's period start, which this test takes to be the start of the day, as the
            // names below show.
            DateTime today = new GenericLogFile().PeriodStart(DateTime.UtcNow);
            GenericLogFile log = ActivityLog(today);
            // The open file already belongs to the current period, so nothing changes.
            Assert.True(log.NewFileCheck(out bool changed));
            Assert.False(changed);

            // Reopens on the previous period's file, so the next check finds that the period has
            // moved on.
            log.Open(folder, "LWM Activity", today.AddDays(-1));
            log.Write("yesterday", ActivityLogFile.Highlight);
            Assert.True(log.NewFileCheck(out changed));
            Assert.True(changed);
            log.Write("today", ActivityLogFile.Highlight);
            // A second check in the same period opens nothing new.
            Assert.True(log.NewFileCheck(out changed));
            Assert.False(changed);

            string todayName = "LWM Activity " + today.ToString("yyyy-MM-dd HH-mm-ss") + ".log";
            string yesterdayName = "LWM Activity " + today.AddDays(-1).ToString("yyyy-MM-dd HH-mm-ss") + ".log";
            Assert.Equal(new[] { yesterdayName, todayName }, LogFileNames());
            Assert.Contains("today", File.ReadAllText(Path.Combine(folder, todayName)));
            Assert.DoesNotContain("today", File.ReadAllText(Path.Combine(folder, yesterdayName)));
        }

        [Fact]
        public void DeleteOldFilesDeletesOnlyThisLogsOldClosedFiles()
        {
            DateTime now = DateTime.UtcNow;
            GenericLogFile log = ActivityLog(now);
            string open = Directory.GetFiles(folder).Single();
            // Two dated files of this log, one undated file of this log and one file of another
            // log, all aged 40 days.
            foreach (string name in new[] { "LWM Activity 2020-01-01 00-00-00.log", "LWM Activity 2020-01-02 00-00-00.log",
                                            "LWM Activity notes.log", "Other 2020-01-01 00-00-00.log" })
            {
                File.WriteAllText(Path.Combine(folder, name), "x");
                File.SetLastWriteTimeUtc(Path.Combine(folder, name), now.AddDays(-40));
            }
            // The second dated file is made newer than the cutoff used below.
            File.SetLastWriteTimeUtc(Path.Combine(folder, "LWM Activity 2020-01-02 00-00-00.log"), now.AddDays(-10));
            // The open file is aged as well, to show that it is kept anyway.
            File.SetLastWriteTimeUtc(open, now.AddDays(-40));

            // The cutoff is 30 days, so only the first dated file of this log is old, closed and
            // named for a period.
            log.DeleteOldFiles(now.AddDays(-30));

            Assert.Equal(new[] { "LWM Activity 2020-01-02 00-00-00.log", Path.GetFileName(open), "LWM Activity notes.log", "Other 2020-01-01 00-00-00.log" }.OrderBy(n => n),
                         LogFileNames());
        }
    }
}
