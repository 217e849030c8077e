using System;
using System.Collections.Generic;
using System.IO;

namespace ConfigOrg
{
    /// <summary>
    /// An INI document: <c>doc[section][key]</c> gives the value of <c>key=value</c> in <c>[section]</c>.
    /// A missing file, section or key throws (FileNotFoundException, KeyNotFoundException).
    /// </summary>
    public sealed class IniDoc : Dictionary<string, Dictionary<string, string>>
    {
        /// <summary>
        /// Reads an INI file (UTF-8 unless a byte order mark says otherwise).
        /// Lines starting with ';' or '#' are comments; a value is split off at the first '='.
        /// </summary>
        public IniDoc(string path)
            : base(StringComparer.OrdinalIgnoreCase)
        {
            Path = path;

            Dictionary<string, string> section = null;

            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();

                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;

                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    string name = line.Substring(1, line.Length - 2).Trim();

                    if (!TryGetValue(name, out section))
                        this[name] = section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    continue;
                }

                int index = line.IndexOf('=');

                if (index < 0 || section == null)
                    continue;

                section[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
            }
        }

        /// <summary>
        /// Path of the file the document was read from.
        /// </summary>
        public string Path { get; private set; }
    }
}
