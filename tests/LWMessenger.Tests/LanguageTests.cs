/*
 * Checks the translation tables. LanguageStrings holds default strings given in code and, once a
 * language database exists, the strings of a chosen language and of the English fallback.
 * LanguageUtils sets the tables up, imports tab-separated text files into the database and
 * installs a database file. Each test works in its own temporary folder, and NewStrings always
 * registers the same three defaults, two plain tags and one generic tag, so each result shows
 * which source a translation came from.
 */
using System;
using System.IO;
using BRATEVEL.BTD.Common;
using Xunit;

namespace LW_Messenger.Tests
{
    public class LanguageTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "lwm-language-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A log with default options, used only for errors reported by the language code.
        /// </summary>
        private readonly GenericLogFile log = new GenericLogFile();
        private readonly LanguageUtils utils = new LanguageUtils();

        public LanguageTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string DBPath => Path.Combine(folder, "Languages.db");

        private LanguageStrings NewStrings()
        {
            LanguageStrings strings = new LanguageStrings(DBPath, log);
            strings.AddDefault("Form_Title", "", "Title");
            strings.AddDefault("Form_Only", "", "Only default");
            strings.GenericAddDefault("Yes", "", "Yes");
            return strings;
        }

        private string LanguageFile(params string[] lines)
        {
            // A random name, so several files in one test do not clash.
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".txt");
            // The first line is the language name; each other line is a tag, a TAB, then the text,
            // and a leading "*" marks a generic tag.
            File.WriteAllLines(path, lines);
            return path;
        }

        private LanguageStrings Load(string languageName, out bool dataBaseError, out bool missingError)
        {
            LanguageStrings strings = NewStrings();
            // languageName is passed by reference because set-up can change it to the fallback, as
            // MissingLanguageChangesToTheFallback shows.
            utils.SetupLanguageTables(ref languageName, strings, out dataBaseError, out missingError);
            return strings;
        }

        [Fact]
        public void WithoutDatabaseTheDefaultsAreUsedWithoutError()
        {
            // With no database, no language is loaded, the defaults answer and no database is
            // created.
            LanguageStrings strings = Load("French", out bool dataBaseError, out bool missingError);
            Assert.False(dataBaseError);
            Assert.False(missingError);
            Assert.Empty(strings._languageNames);
            Assert.Equal("Title", strings.Translate("Form_Title"));
            Assert.Equal("Yes", strings.GenericTranslate("Yes"));
            Assert.False(File.Exists(DBPath));
        }

        [Fact]
        public void TranslateTakesCurrentThenFallbackThenDefault()
        {
            // CreateNew makes a database whose only language is English.
            Assert.True(NewStrings().CreateNew());
            // English, the fallback, loses Form_Only; French has only Form_Title.
            Assert.True(utils.ImportLanguageFile(LanguageFile("English", "Form_Title\tEnglish title", "*Yes\tYes please"), DBPath, log));
            Assert.True(utils.ImportLanguageFile(LanguageFile("French", "Form_Title\tTitre"), DBPath, log));

            // The lower-case name still finds French.
            LanguageStrings strings = Load("french", out bool dataBaseError, out bool missingError);
            Assert.False(dataBaseError || missingError);
            Assert.Equal("Titre", strings.Translate("Form_Title"));
            // French has no generic "Yes", so the English fallback answers.
            Assert.Equal("Yes please", strings.GenericTranslate("Yes"));
            // Neither language has Form_Only, so the code default answers.
            Assert.Equal("Only default", strings.Translate("Form_Only"));
            // Generic and plain tags are apart, and an unknown tag shows itself.
            Assert.Equal("Yes", strings.Translate("Yes"));

            // UseDefault drops the loaded tables and goes back to the code defaults.
            strings.UseDefault();
            Assert.Equal("Title", strings.Translate("Form_Title"));
        }

        [Fact]
        public void DatabaseRoundTrip()
        {
            LanguageStrings strings = NewStrings();
            Assert.True(strings.CreateNew());
            // The names must be read before the fallback and the language can be set.
            Assert.True(strings.ReadLanguageNames());
            Assert.Equal(new[] { "English" }, strings._languageNames);
            Assert.True(strings.SetFallbackLanguage());
            // Name lookup ignores case.
            Assert.True(strings.NameExists("ENGLISH"));
            Assert.True(strings.SetLanguage("English"));
            Assert.Equal("Only default", strings.Translate("Form_Only"));

            // The blank line is skipped and the spaces around " Extra " are kept.
            Assert.True(utils.ImportLanguageFile(LanguageFile("Deutsch", "Form_Title\tTitel", "", "Form_Extra\t Extra ", "*Yes\tJa"), DBPath, log));
            Assert.True(strings.ReadLanguageNames());
            // Names are listed in the order the languages were added.
            Assert.Equal(new[] { "English", "Deutsch" }, strings._languageNames);
            Assert.True(strings.SetLanguage("Deutsch"));
            Assert.Equal("Titel", strings.Translate("Form_Title"));
            Assert.Equal(" Extra ", strings.Translate("Form_Extra"));
            Assert.Equal("Ja", strings.GenericTranslate("Yes"));
            Assert.False(strings.SetLanguage("Klingon"));

            // A second import of the same language replaces it; a file without a TAB is refused.
            Assert.True(utils.ImportLanguageFile(LanguageFile("deutsch", "Form_Title\tÜberschrift"), DBPath, log));
            Assert.False(utils.ImportLanguageFile(LanguageFile("Dansk", "Form_Title Titel"), DBPath, log));
            LanguageStrings reloaded = Load("Deutsch", out bool dataBaseError, out bool missingError);
            Assert.Equal(2, reloaded._languageNames.Count);
            Assert.Equal("Überschrift", reloaded.Translate("Form_Title"));
            // The new file has no "*Yes" line, so "Ja" is gone and the default answers.
            Assert.Equal("Yes", reloaded.GenericTranslate("Yes"));
        }

        [Fact]
        public void MissingLanguageChangesToTheFallback()
        {
            Assert.True(NewStrings().CreateNew());
            string languageName = "Klingon";
            LanguageStrings strings = NewStrings();
            utils.SetupLanguageTables(ref languageName, strings, out bool dataBaseError, out bool missingError);
            Assert.False(dataBaseError);
            // The missing language is reported and the name is changed to the fallback.
            Assert.True(missingError);
            Assert.Equal("English", languageName);
        }

        [Fact]
        public void UnreadableDatabaseIsAnErrorAndTheDefaultsAreUsed()
        {
            // A file that is not a database makes set-up report an error and keep the defaults.
            File.WriteAllText(DBPath, "not a database");
            LanguageStrings strings = Load("English", out bool dataBaseError, out bool missingError);
            Assert.True(dataBaseError);
            Assert.Empty(strings._languageNames);
            Assert.Equal("Title", strings.Translate("Form_Title"));
        }

        [Fact]
        public void InstallRefusesAnInvalidFile()
        {
            Assert.True(NewStrings().CreateNew());
            byte[] installed = File.ReadAllBytes(DBPath);
            // A text language file and a path to no file; each must be refused as invalid.
            foreach (string bad in new[] { LanguageFile("English", "Form_Title\tTitle"), Path.Combine(folder, "None.db") })
            {
                Assert.False(utils.InstallLanguageFile(bad, DBPath, log, out bool invalidFile));
                Assert.True(invalidFile);
                Assert.False(File.Exists(Path.Combine(folder, "None.db")));
                // A refused install must leave the installed database byte for byte unchanged.
                Assert.Equal(installed, File.ReadAllBytes(DBPath));
            }
        }
    }
}
