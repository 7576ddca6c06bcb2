// Stand-in for the host CAD program's API (Tekla.Structures.Dialog): the string files (.ail)
// and the property file folders, read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tekla.Structures.Dialog
{
    /// <summary>
    /// Texts from .ail files, one block a key:
    /// string KEY { entry = ("enu", "Text"); entry = ("fra", "Texte"); };
    /// </summary>
    public class Localization
    {
        private static readonly Regex Block = new Regex(@"string\s+(\S+)\s*\{(.*?)\}\s*;", RegexOptions.Singleline);
        private static readonly Regex Entry = new Regex(@"entry\s*=\s*\(\s*""([^""]*)""\s*,\s*""([^""]*)""\s*\)\s*;");

        private readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        public string Language { get; set; }

        /// <summary>Reads the blocks of a .ail file; a missing file is skipped.</summary>
        public void LoadFile(string fileName)
        {
            if (!File.Exists(fileName)) return;
            foreach (Match block in Block.Matches(File.ReadAllText(fileName)))
            {
                Dictionary<string, string> entries;
                if (!texts.TryGetValue(block.Groups[1].Value, out entries))
                {
                    entries = new Dictionary<string, string>();
                    texts.Add(block.Groups[1].Value, entries);
                }
                foreach (Match entry in Entry.Matches(block.Groups[2].Value))
                    entries[entry.Groups[1].Value] = entry.Groups[2].Value;
            }
        }

        /// <summary>The text in Language, else in English ("enu"), else the key itself.</summary>
        public string GetText(string key)
        {
            Dictionary<string, string> entries;
            string text;
            if (!texts.TryGetValue(key, out entries)) return key;
            if (Language != null && entries.TryGetValue(Language, out text)) return text;
            if (entries.TryGetValue("enu", out text)) return text;
            return key;
        }
    }
}

namespace Tekla.Structures.Dialog.UIControls
{
    public static class EnvironmentFiles
    {
        /// <summary>The model folder's "attributes" folder and the XS_SYSTEM folder, those that exist.</summary>
        public static List<string> GetStandardPropertyFileDirectories()
        {
            string system = string.Empty;
            TeklaStructuresSettings.GetAdvancedOption("XS_SYSTEM", ref system);
            return new[] { Path.Combine(new Model.Model().GetInfo().ModelPath, "attributes"), system }
                .Where(directory => directory != string.Empty && Directory.Exists(directory)).ToList();
        }

        /// <summary>The names of the files "NAME.extension" in those folders, without ".extension", once each.</summary>
        public static List<string> GetMultiDirectoryFileList(List<string> directories, string extension)
        {
            return directories
                .SelectMany(directory => Directory.GetFiles(directory, "*." + extension))
                .Select(file => Path.GetFileName(file))
                .Where(file => file.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase))
                .Select(file => file.Substring(0, file.Length - extension.Length - 1))
                .Distinct().ToList();
        }
    }
}
