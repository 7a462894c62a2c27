/*
 * Reads the embedded string table into a dictionary once, on first use of the class; GetString
 * then looks ids up and returns an empty string for unknown ones.
 */
namespace App.RemoteConnections
{
    using System.Collections.Generic;
    using System.IO;

    // The string table: Strings.txt, shipped in this assembly, holds one "id<TAB>text" a line;
    // "\n" in a text stands for a line break.
    public static class LocalizedStrings
    {
        /// <summary>
        /// A missing resource or a non-numeric id throws during static initialization, so every
        /// later use of the class fails with TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<int, string> strings = Load();

        private static Dictionary<int, string> Load()
        {
            var table = new Dictionary<int, string>();
            using (var stream = typeof(LocalizedStrings).Assembly.GetManifestResourceStream("Services.Strings.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int tab = line.IndexOf('\t');
                    // Lines with no tab, or starting with one, are skipped; a repeated id keeps
                    // its last text.
                    if (tab > 0)
                    {
                        table[int.Parse(line.Substring(0, tab))] = line.Substring(tab + 1).Replace("\\n", "\n");
                    }
                }
            }
            return table;
        }

        public static string GetString(int id)
        {
            string text;
            return strings.TryGetValue(id, out text) ? text : string.Empty;
        }
    }
}
