using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// Screen texts by tag. Each form registers its English defaults; Translate returns the current
    /// language's text, else the fallback language's, else the default.
    /// Plain tags belong to one form (the callers prefix them, e.g. "LWM_RecipientForm_OkButton").
    /// Generic tags are bare words shared by every form and application ("Yes", "AreYouSure"), so they
    /// are kept apart from the plain ones: they are stored with a leading '*' ("*Yes").
    /// Languages.db holds two tables: Languages (Name), whose first row is the fallback language, and
    /// Strings (Language, Tag, Text, Notes).
    /// </summary>
    public class LanguageStrings
    {
        public const string GenericMark = "*";
        public List<string> _languageNames = new List<string>();
        private readonly string _languagesDBPath;
        private readonly GenericLogFile _swDebugLogFile;
        private readonly Dictionary<string, KeyValuePair<string, string>> _defaults = new Dictionary<string, KeyValuePair<string, string>>();
        private readonly HashSet<string> _notRegistered = new HashSet<string>();
        private Dictionary<string, string> _current;
        private Dictionary<string, string> _fallback;

        public LanguageStrings(string languagesDBPath, GenericLogFile swDebugLogFile)
        {
            _languagesDBPath = languagesDBPath;
            _swDebugLogFile = swDebugLogFile;
        }

        internal string LanguagesDBPath => _languagesDBPath;

        // Keyed by tag, value is (notes, default text).
        internal Dictionary<string, KeyValuePair<string, string>> Defaults => _defaults;

        // Tags that were translated but never registered with AddDefault or GenericAddDefault.
        internal IEnumerable<string> NotRegistered => _notRegistered;

        public void AddDefault(string tag, string notes, string translation)
        {
            _defaults[tag] = new KeyValuePair<string, string>(notes, translation);
        }

        public void GenericAddDefault(string tag, string notes, string translation)
        {
            AddDefault(GenericMark + tag, notes, translation);
        }

        public string GenericTranslate(string tag)
        {
            return Translate(GenericMark + tag);
        }

        public string Translate(string tag)
        {
            string text;
            if (_current != null && _current.TryGetValue(tag, out text))
            {
                return text;
            }
            if (_fallback != null && _fallback.TryGetValue(tag, out text))
            {
                return text;
            }
            if (_defaults.TryGetValue(tag, out KeyValuePair<string, string> d))
            {
                return d.Value;
            }
            // An unregistered tag shows itself, so the missing AddDefault is seen on screen.
            _notRegistered.Add(tag);
            return tag;
        }

        /// <summary>
        /// Replaces Languages.db with a new one holding the registered defaults as "English".
        /// </summary>
        public bool CreateNew()
        {
            try
            {
                if (File.Exists(_languagesDBPath))
                {
                    File.Delete(_languagesDBPath);
                }
            }
            catch (Exception ex)
            {
                _swDebugLogFile.Write("Language database delete error " + _languagesDBPath, ex);
                return false;
            }
            List<KeyValuePair<string, string[]>> strings = new List<KeyValuePair<string, string[]>>();
            foreach (KeyValuePair<string, KeyValuePair<string, string>> d in _defaults)
            {
                strings.Add(new KeyValuePair<string, string[]>(d.Key, new string[] { d.Value.Value, d.Value.Key }));
            }
            return WriteLanguage(_languagesDBPath, "English", strings, _swDebugLogFile);
        }

        /// <summary>
        /// Adds the language to the database, or replaces it if the name is already there (ignoring
        /// case). The tables are created when missing. Each string is tag and { text, notes }.
        /// </summary>
        internal static bool WriteLanguage(string dbPath, string name, IEnumerable<KeyValuePair<string, string[]>> strings, GenericLogFile log)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;"))
                {
                    cn.Open();
                    using (SQLiteTransaction tr = cn.BeginTransaction())
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS Languages (Name TEXT NOT NULL UNIQUE COLLATE NOCASE);"
                            + "CREATE TABLE IF NOT EXISTS Strings (Language TEXT NOT NULL COLLATE NOCASE, Tag TEXT NOT NULL, Text TEXT, Notes TEXT, PRIMARY KEY (Language, Tag));";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM Strings WHERE Language = @Name; INSERT OR IGNORE INTO Languages (Name) VALUES (@Name);";
                        cmd.Parameters.AddWithValue("@Name", name);
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "INSERT OR REPLACE INTO Strings (Language, Tag, Text, Notes) VALUES (@Name, @Tag, @Text, @Notes);";
                        SQLiteParameter tag = cmd.Parameters.Add("@Tag", System.Data.DbType.String);
                        SQLiteParameter text = cmd.Parameters.Add("@Text", System.Data.DbType.String);
                        SQLiteParameter notes = cmd.Parameters.Add("@Notes", System.Data.DbType.String);
                        foreach (KeyValuePair<string, string[]> s in strings)
                        {
                            tag.Value = s.Key;
                            text.Value = s.Value[0];
                            notes.Value = s.Value[1];
                            cmd.ExecuteNonQuery();
                        }
                        tr.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Write("Language database write error " + dbPath, ex);
                return false;
            }
            return true;
        }

        public bool ReadLanguageNames()
        {
            _languageNames.Clear();
            return Query("SELECT Name FROM Languages ORDER BY rowid;", null, r => _languageNames.Add(r.GetString(0)));
        }

        public bool NameExists(string languageName)
        {
            return _languageNames.Exists(n => n.Equals(languageName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// The fallback is the first language in the database (ReadLanguageNames must have run).
        /// </summary>
        public bool SetFallbackLanguage()
        {
            _fallback = null;
            return _languageNames.Count > 0 && ReadLanguage(_languageNames[0], out _fallback);
        }

        public void SetCurrentToFallback()
        {
            _current = _fallback;
        }

        public bool SetLanguage(string languageName)
        {
            _current = null;
            return NameExists(languageName) && ReadLanguage(languageName, out _current);
        }

        /// <summary>
        /// Drops the loaded languages, so only the registered defaults are used.
        /// </summary>
        public void UseDefault()
        {
            _current = null;
            _fallback = null;
            _languageNames.Clear();
        }

        /// <summary>
        /// Counts, and lists in the debug log, the defaults missing from the fallback language, the
        /// fallback tags with no default and the current language's tags with no default. The last
        /// is -1 when no current language is loaded.
        /// </summary>
        public void CheckDatabase(out int missingFallbacks, out int missingDefaults, out int missingFromCurrent)
        {
            Dictionary<string, string> none = new Dictionary<string, string>();
            missingFallbacks = 0;
            foreach (string tag in _defaults.Keys)
            {
                if (!(_fallback ?? none).ContainsKey(tag))
                {
                    _swDebugLogFile.Write("Missing fallback: " + tag);
                    missingFallbacks++;
                }
            }
            missingDefaults = CountMissingDefaults(_fallback ?? none, "fallback");
            missingFromCurrent = _current == null ? -1 : CountMissingDefaults(_current, "current");
        }

        private int CountMissingDefaults(Dictionary<string, string> language, string which)
        {
            int count = 0;
            foreach (string tag in language.Keys)
            {
                if (!_defaults.ContainsKey(tag))
                {
                    _swDebugLogFile.Write("Missing default for " + which + " language tag: " + tag);
                    count++;
                }
            }
            return count;
        }

        private bool ReadLanguage(string languageName, out Dictionary<string, string> strings)
        {
            Dictionary<string, string> s = new Dictionary<string, string>();
            strings = Query("SELECT Tag, Text FROM Strings WHERE Language = @Name;", languageName, r => s[r.GetString(0)] = r.IsDBNull(1) ? "" : r.GetString(1)) ? s : null;
            return strings != null;
        }

        private bool Query(string sql, string languageName, Action<SQLiteDataReader> row)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection("Data Source=" + _languagesDBPath + ";Version=3;FailIfMissing=True;"))
                {
                    cn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, cn))
                    {
                        cmd.Parameters.AddWithValue("@Name", languageName);
                        using (SQLiteDataReader r = cmd.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                row(r);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _swDebugLogFile.Write("Language database read error " + _languagesDBPath, ex);
                return false;
            }
            return true;
        }
    }
}
