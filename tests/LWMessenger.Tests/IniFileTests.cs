/*
 * Checks IniFile reads against a temporary .ini file: how sections and keys are matched, defaults
 * for missing or unparsable values, the last argument that writes missing defaults back into the
 * file, and Unicode versus ANSI reads. Each test works in a fresh folder that Dispose deletes.
 */
using System;
using System.IO;
using System.Text;
using BRATEVEL.Common;
using Xunit;

namespace LW_Messenger.Tests
{
    public class IniFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "IniFileTests-" + Guid.NewGuid().ToString("N"));
        private readonly string path;

        public IniFileTests()
        {
            Directory.CreateDirectory(folder);
            path = Path.Combine(folder, "test.ini");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ReadsValuesOfTheirOwnSectionIgnoringCaseBlanksAndComments()
        {
            // Covers ";" and "#" comments, blank lines, spaces around section, key and value,
            // mixed case, and one key in two sections.
            File.WriteAllText(path,
                "; comment\n[Delays]\nClearQueueSeconds=99\n\n[ debug ]\n  showbratevelTabPage = true \n#StartupTabPage=Hidden\n" +
                "StartupTabPage = Users\nRowHeight=1\nBadNumber=12x\n[Misc]\nRowHeight=27223\n");
            IniFile ini = new IniFile(path);

            Assert.Equal(99, ini.ReadInt("Delays", "ClearQueueSeconds", 7200, false));
            Assert.True(ini.ReadBool("Debug", "ShowBratevelTabPage", false, false));
            Assert.Equal("Users", ini.ReadString("Debug", "StartupTabPage", "", false));
            Assert.Equal(27223, ini.ReadInt("Misc", "RowHeight", 20, false));
            // "12x" is not a whole number, so the default 5 comes back.
            Assert.Equal(5, ini.ReadInt("Debug", "BadNumber", 5, false));
            Assert.Equal(100, ini.ReadInt("Misc", "ColumnWidth", 100, false));
            // The key exists only under Delays, so reading it under Misc gives the default.
            Assert.Equal(7200, ini.ReadInt("Misc", "ClearQueueSeconds", 7200, false));
        }

        [Fact]
        public void MissingFileGivesDefaultsAndStaysMissingWithoutWriteBack()
        {
            // No file is written before this point.
            IniFile ini = new IniFile(path);

            Assert.Equal(3, ini.ReadInt("Defaults", "StartupLanguageReadMode", 3, false));
            Assert.Equal("English", ini.ReadStringUnicode("Defaults", "StartupLanguageName", "English", false));
            Assert.False(ini.ReadBool("Debug", "ShowSoftwareDebugLogTabPage", false, false));
            // Reads without write-back never create the file.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void WriteBackPutsMissingDefaultsIntoTheFileAndKeepsExistingValues()
        {
            File.WriteAllText(path, "[EMailSender]\nRetryIntervalSeconds=30\n\n[Misc]\nRowHeight=20\n");
            IniFile ini = new IniFile(path);

            // The existing 30 wins over the default 60.
            Assert.Equal(30, ini.ReadInt("EMailSender", "RetryIntervalSeconds", 60, true));
            // A missing key with write-back set gets its default written to the file.
            Assert.Equal(500, ini.ReadInt("EMailSender", "StartupDelayms", 500, true));
            // Write-back also adds a section that is missing.
            Assert.Equal(7200, ini.ReadInt("Delays", "ClearQueueSeconds", 7200, true));
            // Without write-back nothing is stored, as the reads below show.
            Assert.Equal(100, ini.ReadInt("Misc", "ColumnWidth", 100, false));

            // Written defaults are read back whatever default is given now.
            Assert.Equal(500, ini.ReadInt("EMailSender", "StartupDelayms", 1, false));
            Assert.Equal(7200, ini.ReadInt("Delays", "ClearQueueSeconds", 1, false));
            Assert.Equal(1, ini.ReadInt("Misc", "ColumnWidth", 1, false));
            string text = File.ReadAllText(path);
            // The default is appended right after the existing key in its own section, with
            // platform newlines.
            Assert.Contains("[EMailSender]\r\nRetryIntervalSeconds=30\r\nStartupDelayms=500".Replace("\r\n", Environment.NewLine), text);
            Assert.DoesNotContain("ColumnWidth", text);
        }

        [Fact]
        public void UnicodeAndAnsiReadsUseTheirEncoding()
        {
            // UTF-16 little-endian without a byte order mark.
            File.WriteAllText(path, "[Defaults]\nStartupLanguageName=Español\n", new UnicodeEncoding(false, false));
            IniFile ini = new IniFile(path);

            Assert.Equal("Español", ini.ReadStringUnicode("Defaults", "StartupLanguageName", "English", false));
            // The plain read of the same UTF-16 file does not find the value and returns the
            // default.
            Assert.Equal("English", ini.ReadString("Defaults", "StartupLanguageName", "English", false));

            // The file is rewritten in the system ANSI code page; the same object must see the new
            // contents.
            File.WriteAllText(path, "[Defaults]\nStartupLanguageName=Español\n", Encoding.Default);
            Assert.Equal("Español", ini.ReadStringAnsi("Defaults", "StartupLanguageName", "English", false));
        }
    }
}
