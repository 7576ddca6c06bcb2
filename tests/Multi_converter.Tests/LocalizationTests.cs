/*
 * Tests the localization lookup by writing a small string file into a temporary host-like
 * directory, pointing XS_LANGUAGE and XS_DIR at it, and reading keys through Tools.Localization.
 * The cached Tools._localization and both variables are reset around each test.
 */
using System;
using System.IO;
using Multi_converter;
using Xunit;

namespace Multi_converter.Tests
{
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps runs from sharing one directory.
        /// </summary>
        private readonly string ownXsDir = Path.Combine(Path.GetTempPath(), "MultiConverterTests_" + Guid.NewGuid().ToString("N"));

        public LocalizationTests()
        {
            Tools._localization = null;
            // The string file goes under Environments/common/extensions/MultiConverter beneath the
            // root later passed as XS_DIR, with one key holding an enu and a fra entry.
            string folder = Path.Combine(ownXsDir, "Environments", "common", "extensions", "MultiConverter");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "MultiConverter.ail"),
                "string MultiConverter.albl_Convert\n{\n    entry = (\"enu\", \"Convert\");\n    entry = (\"fra\", \"Convertir\");\n};\n");
        }

        public void Dispose()
        {
            Tools._localization = null;
            Environment.SetEnvironmentVariable("XS_LANGUAGE", null);
            Environment.SetEnvironmentVariable("XS_DIR", null);
            Directory.Delete(ownXsDir, true);
        }

        private static string TextFor(string language, string xsDir, string key)
        {
            Environment.SetEnvironmentVariable("XS_LANGUAGE", language);
            Environment.SetEnvironmentVariable("XS_DIR", xsDir);
            return Tools.Localization.GetText(key);
        }

        [Fact]
        public void ShippedStringFileGivesTheEnglishLabels()
        {
            Assert.Equal("1 file by part mark", TextFor("ENGLISH", AppDomain.CurrentDomain.BaseDirectory, "MultiConverter.albl_1_file_by_part_mark"));
        }

        [Fact]
        public void HostLanguagePicksItsEntry()
        {
            Assert.Equal("Convertir", TextFor("FRENCH", ownXsDir, "MultiConverter.albl_Convert"));
            Assert.Equal("fra", Tools.language);
        }

        [Fact]
        public void UnknownLanguageFallsBackToEnglish()
        {
            // KLINGON matches no entry, so the lookup returns the enu text and Tools.language
            // reports enu.
            Assert.Equal("Convert", TextFor("KLINGON", ownXsDir, "MultiConverter.albl_Convert"));
            Assert.Equal("enu", Tools.language);
        }
    }
}
