using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// Loading, installing and importing languages, and checks for the translators.
    /// A language import file is UTF-8 text: the first line is the language name, each further line
    /// is a tag, a TAB and the text, which runs to the end of the line with its spaces kept. Generic
    /// tags start with '*' (e.g. "*Yes[TAB]Ja"). Blank lines are skipped. An imported language replaces
    /// one of the same name.
    /// </summary>
    public class LanguageUtils
    {
        private readonly GenericLogFile _swDebugLogFile;

        public LanguageUtils()
        {
        }

        public LanguageUtils(GenericLogFile swDebugLogFile)
        {
            _swDebugLogFile = swDebugLogFile;
        }

        /// <summary>
        /// With no Languages.db only the defaults are used, and that is no error. A language that is
        /// not in the database is replaced by the fallback (first) one, and languageName is changed.
        /// </summary>
        public void SetupLanguageTables(ref string languageName, LanguageStrings languageStrings, out bool dataBaseError, out bool missingError)
        {
            dataBaseError = false;
            missingError = false;
            languageStrings.UseDefault();
            if (!File.Exists(languageStrings.LanguagesDBPath))
            {
                return;
            }
            if (!languageStrings.ReadLanguageNames() || (languageStrings._languageNames.Count > 0 && !languageStrings.SetFallbackLanguage()))
            {
                dataBaseError = true;
                languageStrings.UseDefault();
                return;
            }
            if (languageStrings._languageNames.Count == 0)
            {
                return;
            }
            if (!languageStrings.NameExists(languageName))
            {
                missingError = true;
                languageName = languageStrings._languageNames[0];
                languageStrings.SetCurrentToFallback();
            }
            else if (!languageStrings.SetLanguage(languageName))
            {
                dataBaseError = true;
            }
        }

        public void ShowLanguageLoadErrorMessages(bool dataBaseError, bool missingError, string languageName)
        {
            if (dataBaseError)
            {
                MessageBox.Show("Language Database Error." + Environment.NewLine + "Default language strings will be used", "Language", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (missingError)
            {
                MessageBox.Show("Language Missing from database: " + languageName + Environment.NewLine + "The first language in the database will be used", "Language", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public bool InstallUpdatedLanguageFile(string languagesDBPath, GenericLogFile log, string caption, string invalidText, string copyErrorText)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Title = caption, Filter = "Language database (*.db)|*.db|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                if (InstallLanguageFile(dialog.FileName, languagesDBPath, log, out bool invalidFile))
                {
                    return true;
                }
                MessageBox.Show(invalidFile ? invalidText : copyErrorText, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Copies sourcePath over Languages.db if it is a languages database holding at least one
        /// language. invalidFile tells a refused file from a failed copy.
        /// </summary>
        public bool InstallLanguageFile(string sourcePath, string languagesDBPath, GenericLogFile log, out bool invalidFile)
        {
            invalidFile = true;
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection("Data Source=" + sourcePath + ";Version=3;FailIfMissing=True;Read Only=True;"))
                {
                    cn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT Language, Tag, Text, Notes FROM Strings LIMIT 1; SELECT COUNT(*) FROM Languages;", cn))
                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        r.NextResult();
                        r.Read();
                        if (r.GetInt64(0) == 0)
                        {
                            log.Write("Language file holds no language " + sourcePath);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Write("Invalid language file " + sourcePath, ex);
                return false;
            }
            invalidFile = false;
            try
            {
                File.Copy(sourcePath, languagesDBPath, true);
            }
            catch (Exception ex)
            {
                log.Write("Language file copy error " + sourcePath, ex);
                return false;
            }
            return true;
        }

        public void ImportLanguage(string languagesDBPath, GenericLogFile log)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Title = "Import Language", Filter = "Language text (*.txt)|*.txt|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog() == DialogResult.OK && !ImportLanguageFile(dialog.FileName, languagesDBPath, log))
                {
                    MessageBox.Show("Language import error. See Sw Debug Log", "Import Language", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Adds the language in filePath (format in the class summary) to Languages.db, creating the
        /// database if there is none.
        /// </summary>
        public bool ImportLanguageFile(string filePath, string languagesDBPath, GenericLogFile log)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(filePath, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                log.Write("Language import read error " + filePath, ex);
                return false;
            }
            if (lines.Length == 0 || lines[0].Trim() == "")
            {
                log.Write("Language import: no language name on the first line of " + filePath);
                return false;
            }
            List<KeyValuePair<string, string[]>> strings = new List<KeyValuePair<string, string[]>>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim() == "")
                {
                    continue;
                }
                int tab = lines[i].IndexOf('\t');
                if (tab <= 0)
                {
                    log.Write("Language import: no tag and TAB on line " + (i + 1) + " of " + filePath);
                    return false;
                }
                strings.Add(new KeyValuePair<string, string[]>(lines[i].Substring(0, tab), new string[] { lines[i].Substring(tab + 1), "" }));
            }
            return LanguageStrings.WriteLanguage(languagesDBPath, lines[0].Trim(), strings, log);
        }

        /// <summary>
        /// Lists the tags translated so far in this run that no form registered.
        /// </summary>
        public void CheckTranslateCalls(LanguageStrings languageStrings)
        {
            int count = 0;
            foreach (string tag in languageStrings.NotRegistered)
            {
                _swDebugLogFile.Write("Translated but not registered: " + tag);
                count++;
            }
            _swDebugLogFile.Write("Check translate calls: " + count + " unregistered tags");
        }

        public void ListTagsWithSpaces(LanguageStrings languageStrings)
        {
            foreach (string tag in languageStrings.Defaults.Keys)
            {
                if (tag.Contains(" "))
                {
                    _swDebugLogFile.Write("Tag with spaces: \"" + tag + "\"");
                }
            }
        }
    }
}
