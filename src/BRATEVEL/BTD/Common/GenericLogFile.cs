using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BRATEVEL.Common;

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// One log with four outputs: a file, the console, a text box and a message box. A message
    /// goes to each output whose options include Enabled and whose category mask shares a bit
    /// with the message's category; Write without a category uses Info (0x0001).
    ///
    /// The category bits, and the constant groups that name them:
    ///   bit     software debug log                          activity log
    ///   0x0001  information, LogMessageTag.INFO,            information: started, closing down
    ///           ErrorType.Debug, all_info, MainI1
    ///   0x0002  not used; the file and text box masks (0xFFFD) leave it out
    ///   0x0004  server message decode errors
    ///   0x0008  warnings: LogMessageTag.WARNING,            warnings
    ///           DbgLogFile.Categories.Warnings
    ///   0x0010                                              messages queued (NoEntries)
    ///   0x0020                                              messages sent (DeviceIO), not in the text box
    ///   0x0040                                              activity log file cannot be opened
    ///   0x0080  e-mail send faults                          Highlight
    ///   0x0100  SMS provider faults: ErrorType.Error,       network error, retrying (NetError)
    ///           all_errors, swEvtLogTypes.Error, ERROR
    ///   0x0200  sender loop ended                           permanent error (OtherError)
    ///   0x0400  log file faults                             network check sent (Connect), not in the text box
    ///   0x0800  registry faults                             retry succeeded (Success)
    ///   0x1000  settings database faults: Critical,
    ///           all_fatal_errors, SQLErrors, SERIOUS_ERROR,
    ///           DbgLogFile.Categories.Errors
    ///   0x2000  unhandled exceptions, LogMessageTag.EXCEPTION
    ///
    /// The file output starts a new file each period of AutoNewFilePeriodSeconds, named
    /// "base name yyyy-MM-dd HH-mm-ss.log" after the period's start (local time with
    /// DateTimeFileLocalTime). Worker threads write too, so text box output is marshalled to the
    /// thread that called SetOutputTextBox.
    /// </summary>
    public class GenericLogFile
    {
        [Flags]
        public enum OptionFlags
        {
            None = 0,
            Enabled = 0x01,
            OutputDateTime = 0x02,
            DateTimeMessageLocalTime = 0x04,
            DateTimeFileLocalTime = 0x08,
            DateTimeMessageLocalFormat = 0x10,
            VerboseExceptions = 0x20,
            ClearEnabled = 0x40,
            FreezeTextBoxUpdate = 0x80
        }

        public enum LogMessageTag : ushort
        {
            INFO = 0x0001,
            WARNING = 0x0008,
            EXCEPTION = 0x2000
        }

        public static class ErrorType
        {
            public const ushort Debug = 0x0001;
            public const ushort Error = 0x0100;
            public const ushort Critical = 0x1000;
        }

        public static class DebugFlagMask
        {
            public const ushort all_info = 0x0001;
            public const ushort all_errors = 0x0100;
            public const ushort all_fatal_errors = 0x1000;
        }

        private const ushort defaultCategory = 0x0001;
        private const string fileNameTimeFormat = "yyyy-MM-dd HH-mm-ss";

        private readonly object fileLock = new object();
        private StreamWriter fileWriter;
        private string currentFilePath;
        private string folderPath;
        private string baseFileName;
        private DateTime fileStartUtc;

        private readonly StringBuilder textBoxPending = new StringBuilder();
        private TextBox textBox;
        private Thread textBoxThread;

        public OptionFlags FileOptions { get; set; }
        public OptionFlags ConsoleOptions { get; set; }
        public OptionFlags TextBoxOptions { get; set; }
        public OptionFlags MessageBoxOptions { get; set; }
        public ushort FileCategories { get; set; }
        public ushort ConsoleCategories { get; set; }
        public ushort TextBoxCategories { get; set; }
        public ushort MessageBoxCategories { get; set; }
        public int AutoNewFilePeriodSeconds { get; set; } = 24 * 60 * 60;

        public void Write(string message)
        {
            Write(message, null, defaultCategory);
        }

        public void Write(string message, ushort category)
        {
            Write(message, null, category);
        }

        public void Write(string message, Exception ex)
        {
            Write(message, ex, defaultCategory);
        }

        public void Write(string message, Exception ex, ushort category)
        {
            DateTime utcNow = DateTime.UtcNow;
            if (Outputs(FileOptions, FileCategories, category))
            {
                lock (fileLock)
                {
                    fileWriter?.WriteLine(Line(FileOptions, utcNow, message, ex));
                }
            }
            if (Outputs(ConsoleOptions, ConsoleCategories, category))
            {
                Console.WriteLine(Line(ConsoleOptions, utcNow, message, ex));
            }
            if (textBox != null && Outputs(TextBoxOptions, TextBoxCategories, category))
            {
                lock (textBoxPending)
                {
                    textBoxPending.Append(Line(TextBoxOptions, utcNow, message, ex)).Append(Environment.NewLine);
                }
                ShowPendingText();
            }
            if (Outputs(MessageBoxOptions, MessageBoxCategories, category))
            {
                MessageBox.Show(Line(MessageBoxOptions, utcNow, message, ex));
            }
        }

        private static bool Outputs(OptionFlags options, ushort categories, ushort category)
        {
            return options.HasFlag(OptionFlags.Enabled) && (categories & category) != 0;
        }

        private static string Line(OptionFlags options, DateTime utc, string message, Exception ex)
        {
            if (ex != null)
            {
                message += " " + (options.HasFlag(OptionFlags.VerboseExceptions) ? ex.ToString() : ex.GetType().Name + ": " + ex.Message);
            }
            if (!options.HasFlag(OptionFlags.OutputDateTime))
            {
                return message;
            }
            DateTime time = options.HasFlag(OptionFlags.DateTimeMessageLocalTime) ? utc.ToLocalTime() : utc;
            return (options.HasFlag(OptionFlags.DateTimeMessageLocalFormat) ?
                        time.ToString(CultureInfo.CurrentCulture) :
                        time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)) + " " + message;
        }

        #region Files

        /// <summary>
        /// Creates the folder and, when file output is enabled, opens (or appends to) the file
        /// named after startUtc. Returns false when that fails.
        /// </summary>
        public bool Open(string folderPath, string baseFileName, DateTime startUtc)
        {
            this.folderPath = folderPath;
            this.baseFileName = baseFileName;
            return OpenFile(startUtc);
        }

        private bool OpenFile(DateTime startUtc)
        {
            lock (fileLock)
            {
                fileWriter?.Dispose();
                fileWriter = null;
                currentFilePath = null;
                fileStartUtc = startUtc;
                try
                {
                    Directory.CreateDirectory(folderPath);
                    if (FileOptions.HasFlag(OptionFlags.Enabled))
                    {
                        string filePath = Path.Combine(folderPath, baseFileName + " " +
                            FileNameTime(startUtc).ToString(fileNameTimeFormat, CultureInfo.InvariantCulture) + ".log");
                        fileWriter = new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
                        currentFilePath = filePath;
                    }
                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The start of the period holding utc, counted in whole periods from 0001-01-01 in local
        /// time with DateTimeFileLocalTime, else in UTC, so one-day periods start at midnight.
        /// </summary>
        public DateTime PeriodStart(DateTime utc)
        {
            DateTime time = FileNameTime(utc);
            long periodTicks = AutoNewFilePeriodSeconds * TimeSpan.TicksPerSecond;
            DateTime start = new DateTime(time.Ticks - time.Ticks % periodTicks, time.Kind);
            return start.ToUniversalTime();
        }

        private DateTime FileNameTime(DateTime utc)
        {
            return FileOptions.HasFlag(OptionFlags.DateTimeFileLocalTime) ? utc.ToLocalTime() : DateTime.SpecifyKind(utc, DateTimeKind.Utc);
        }

        /// <summary>
        /// Once the current period has passed the start of the open file, the file for the
        /// current period is opened: fileChanged tells whether that happened and the result
        /// whether it worked. Nothing happens while file output is not enabled.
        /// </summary>
        public bool NewFileCheck(out bool fileChanged)
        {
            DateTime periodStart = PeriodStart(DateTime.UtcNow);
            fileChanged = folderPath != null && FileOptions.HasFlag(OptionFlags.Enabled) && periodStart > fileStartUtc;
            return !fileChanged || OpenFile(periodStart);
        }

        /// <summary>
        /// Deletes this log's files (base name and time stamp) last written before olderThanUtc,
        /// except the open one.
        /// </summary>
        public void DeleteOldFiles(DateTime olderThanUtc)
        {
            foreach (string filePath in LogFiles().Keys)
            {
                if (filePath != currentFilePath && File.GetLastWriteTimeUtc(filePath) < olderThanUtc)
                {
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// This log's files in its folder, each with the time in its name.
        /// </summary>
        private Dictionary<string, DateTime> LogFiles()
        {
            Dictionary<string, DateTime> files = new Dictionary<string, DateTime>();
            if (folderPath == null || !Directory.Exists(folderPath))
            {
                return files;
            }
            foreach (string filePath in Directory.GetFiles(folderPath, baseFileName + " *.log"))
            {
                string name = Path.GetFileNameWithoutExtension(filePath);
                if (DateTime.TryParseExact(name.Substring(baseFileName.Length + 1), fileNameTimeFormat,
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                {
                    files.Add(filePath, time);
                }
            }
            return files;
        }

        /// <summary>
        /// Asks for a range of days, then writes the contents of this log's files of those days,
        /// oldest first, into path.
        /// </summary>
        public void ExportActivityLogFile(string path, LanguageStrings languageStrings, IFormAlignment owner)
        {
            DateTime from, until;
            string caption;
            using (SelectDateRange selectDateRange = new SelectDateRange(languageStrings, owner))
            {
                if (selectDateRange.ShowDialog(owner as IWin32Window) != DialogResult.OK)
                {
                    return;
                }
                from = selectDateRange.FromDate;
                until = selectDateRange.UntilDate;
                caption = selectDateRange.Text;
            }
            try
            {
                using (StreamWriter export = new StreamWriter(path, false))
                {
                    foreach (KeyValuePair<string, DateTime> file in LogFiles().Where(f => f.Value.Date >= from && f.Value.Date <= until).OrderBy(f => f.Value))
                    {
                        using (StreamReader reader = new StreamReader(new FileStream(file.Key, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                        {
                            export.Write(reader.ReadToEnd());
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                MessageBox.Show(owner as IWin32Window, e.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion Files

        /// <summary>
        /// Each option set and mask may be overridden by a key of the same name in the section,
        /// as a decimal number (OptionFlags values as above). Missing keys are not written.
        /// </summary>
        public void IniReadSettings(IniFile iniFile, string section)
        {
            FileOptions = (OptionFlags)iniFile.ReadInt(section, "FileOptions", (int)FileOptions, false);
            ConsoleOptions = (OptionFlags)iniFile.ReadInt(section, "ConsoleOptions", (int)ConsoleOptions, false);
            TextBoxOptions = (OptionFlags)iniFile.ReadInt(section, "TextBoxOptions", (int)TextBoxOptions, false);
            MessageBoxOptions = (OptionFlags)iniFile.ReadInt(section, "MessageBoxOptions", (int)MessageBoxOptions, false);
            FileCategories = (ushort)iniFile.ReadInt(section, "FileCategories", FileCategories, false);
            ConsoleCategories = (ushort)iniFile.ReadInt(section, "ConsoleCategories", ConsoleCategories, false);
            TextBoxCategories = (ushort)iniFile.ReadInt(section, "TextBoxCategories", TextBoxCategories, false);
            MessageBoxCategories = (ushort)iniFile.ReadInt(section, "MessageBoxCategories", MessageBoxCategories, false);
            AutoNewFilePeriodSeconds = iniFile.ReadInt(section, "AutoNewFilePeriodSeconds", AutoNewFilePeriodSeconds, false);
        }

        #region Text box

        /// <summary>
        /// Must be called on the thread that owns the text box.
        /// </summary>
        public void SetOutputTextBox(TextBox textBox)
        {
            this.textBox = textBox;
            textBoxThread = Thread.CurrentThread;
        }

        /// <summary>
        /// Shows the text that arrived while FreezeTextBoxUpdate was set.
        /// </summary>
        public void TextBoxRefresh()
        {
            ShowPendingText();
        }

        public void Clear()
        {
            if (textBox == null || !TextBoxOptions.HasFlag(OptionFlags.ClearEnabled))
            {
                return;
            }
            lock (textBoxPending)
            {
                textBoxPending.Clear();
            }
            textBox.Clear();
        }

        /// <summary>
        /// Text waits in textBoxPending while updates are frozen, and while another thread writes
        /// before the text box has a handle to marshal through; the next write or refresh on the
        /// owning thread shows it.
        /// </summary>
        private void ShowPendingText()
        {
            if (textBox == null || TextBoxOptions.HasFlag(OptionFlags.FreezeTextBoxUpdate))
            {
                return;
            }
            if (textBox.InvokeRequired || Thread.CurrentThread != textBoxThread)
            {
                if (textBox.IsHandleCreated)
                {
                    try
                    {
                        textBox.BeginInvoke(new MethodInvoker(ShowPendingText));
                    }
                    catch (InvalidOperationException)
                    {
                        // The handle went after the check; the text stays pending.
                    }
                }
                return;
            }
            string text;
            lock (textBoxPending)
            {
                text = textBoxPending.ToString();
                textBoxPending.Clear();
            }
            if (text.Length > 0)
            {
                textBox.AppendText(text);
            }
        }

        #endregion Text box
    }

    public static class ActivityLogFile
    {
        public const ushort NoEntries = 0x0010;
        public const ushort DeviceIO = 0x0020;
        public const ushort Highlight = 0x0080;
        public const ushort NetError = 0x0100;
        public const ushort OtherError = 0x0200;
        public const ushort Connect = 0x0400;
        public const ushort Success = 0x0800;
    }

    public static class swEvtLogTypes
    {
        public const ushort MainI1 = 0x0001;
        public const ushort Error = 0x0100;
        public const ushort SQLErrors = 0x1000;
    }

    public static class ErrorCodes
    {
        public const ushort ERROR = 0x0100;
        public const ushort SERIOUS_ERROR = 0x1000;
    }

    public static class DbgLogFile
    {
        public enum Categories : ushort
        {
            Warnings = 0x0008,
            Errors = 0x1000
        }
    }
}
