/*
 * Loads a cfg or ini file into memory, lets callers read, set and delete sections and keys, and
 * writes it back. Open must run before the other members. It splits the file into a preamble of
 * lines before the first header and a list of sections, each holding its lines as entries in file
 * order. Entries keep their original text until a value is set, so Save writes untouched lines
 * verbatim and rebuilds only changed ones. Lookups take the first case-insensitive match, while
 * the deletes remove every match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GaltaRa.Utilities.Systems
{
    /// <summary>
    /// A cfg/ini file: [section] headers with key=value lines. Section and key names are
    /// case-insensitive. Comments and lines that are not key=value are kept as they are on Save.
    /// </summary>
    public class INI
    {
        /// <summary>
        /// One line of a section. Key and Value stay null for comments, blank lines and other lines
        /// that are not key=value, so lookups skip them.
        /// </summary>
        private class Entry
        {
            public string Key;
            public string Value;
            /// <summary>The line as read; null once the value was changed.</summary>
            public string Line;
        }

        private class Section
        {
            public string Name;
            public List<Entry> Entries = new List<Entry>();
        }

        public string file;

        /// <summary>Lines before the first section header.</summary>
        private Section preamble = new Section();
        private List<Section> sections = new List<Section>();
        /// <summary>
        /// Starts as UTF-8 without a byte order mark. Open replaces it with the encoding the reader
        /// detected, so Save writes the file back in that encoding.
        /// </summary>
        private Encoding encoding = new UTF8Encoding(false);

        public INI(string path)
        {
            file = path;
        }

        public void Open()
        {
            preamble = new Section();
            sections = new List<Section>();
            Section current = preamble;
            using (StreamReader reader = new StreamReader(file, encoding, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string trimmed = line.Trim();
                    if (trimmed.StartsWith("[") && trimmed.Contains("]"))
                    {
                        // The name is the trimmed text between '[' and the first ']'. Anything
                        // after ']' is dropped, and Save writes the header as plain [Name].
                        current = new Section() { Name = trimmed.Substring(1, trimmed.IndexOf(']') - 1).Trim() };
                        sections.Add(current);
                    }
                    else if (trimmed.Contains("=") && !trimmed.StartsWith(";") && !trimmed.StartsWith("//"))
                    {
                        // The split uses the first '=', so a value may itself contain '='; e.g. "a
                        // = b=c" gives key "a" and value "b=c".
                        int i = line.IndexOf('=');
                        current.Entries.Add(new Entry() { Key = line.Substring(0, i).Trim(), Value = line.Substring(i + 1).Trim(), Line = line });
                    }
                    else
                    {
                        current.Entries.Add(new Entry() { Line = line });
                    }
                }
                encoding = reader.CurrentEncoding;
            }
        }

        public void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Section section in new[] { preamble }.Concat(sections))
            {
                if (section.Name != null)
                {
                    sb.Append("[" + section.Name + "]\r\n");
                }
                foreach (Entry entry in section.Entries)
                {
                    // Changed or new entries are written as Key=Value without their original
                    // spacing. Every line ends in CRLF.
                    sb.Append((entry.Line ?? entry.Key + "=" + entry.Value) + "\r\n");
                }
            }
            File.WriteAllText(file, sb.ToString(), encoding);
        }

        public IEnumerable<string> SectionNames
        {
            // Returns a copy of the names, preamble excluded, so callers may delete sections while
            // iterating it.
            get { return sections.Select(n => n.Name).ToList(); }
        }

        public bool HasSection(string section)
        {
            return findSection(section) != null;
        }

        /// <summary>
        /// The sections whose name starts with a match of the pattern, e.g. "Package.\d+" or
        /// "fltsim.".
        /// </summary>
        public List<string> GetSectionsMatching(string pattern)
        {
            // The pattern is not escaped and is anchored only at the start, so "fltsim." also
            // matches "fltsim.12" and any longer name.
            Regex regex = new Regex("^(?:" + pattern + ")", RegexOptions.IgnoreCase);
            return sections.Where(n => regex.IsMatch(n.Name)).Select(n => n.Name).ToList();
        }

        public List<string> GetAllKeyNames(string section)
        {
            Section s = findSection(section);
            return s == null ? new List<string>() : s.Entries.Where(n => n.Key != null).Select(n => n.Key).ToList();
        }

        /// <summary>
        /// The value, or null when the section or key is missing. Setting a value adds a missing
        /// section or key.
        /// </summary>
        public virtual object this[string section, string key]
        {
            get
            {
                // Keys in the preamble are never found, because the preamble is not in sections.
                Entry entry = findEntry(findSection(section), key);
                return entry == null ? null : entry.Value;
            }
            set
            {
                Section s = findSection(section);
                if (s == null)
                {
                    // A new section is appended after all others, so Save writes it last.
                    s = new Section() { Name = section };
                    sections.Add(s);
                }
                Entry entry = findEntry(s, key);
                if (entry == null)
                {
                    entry = new Entry() { Key = key };
                    // New keys go after the last key=value line, before trailing blank lines.
                    int last = s.Entries.FindLastIndex(n => n.Key != null);
                    s.Entries.Insert(last + 1, entry);
                }
                entry.Value = value == null ? "" : value.ToString();
                entry.Line = null;
            }
        }

        public void DeleteSection(string section)
        {
            sections.RemoveAll(n => n.Name.Equals(section, StringComparison.OrdinalIgnoreCase));
        }

        public void DeleteKey(string section, string key)
        {
            Section s = findSection(section);
            if (s != null)
            {
                s.Entries.RemoveAll(n => n.Key != null && n.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Renames the sections "prefix.N" in file order to prefix.0, prefix.1, ... so that the
        /// numbers have no gaps.
        /// </summary>
        public void RenumberSections(string prefix)
        {
            int i = 0;
            // Only names of exactly prefix.digits match, and each keeps its own spelling of the
            // prefix; e.g. [FLTSIM.0], [fltsim.3], [fltsim.7] become FLTSIM.0, fltsim.1, fltsim.2.
            foreach (Section s in sections.Where(n => Regex.IsMatch(n.Name, "^" + Regex.Escape(prefix) + "\\.\\d+$", RegexOptions.IgnoreCase)))
            {
                s.Name = s.Name.Substring(0, prefix.Length) + "." + i++;
            }
        }

        private Section findSection(string section)
        {
            return sections.FirstOrDefault(n => n.Name.Equals(section, StringComparison.OrdinalIgnoreCase));
        }

        private Entry findEntry(Section section, string key)
        {
            return section == null ? null : section.Entries.FirstOrDefault(n => n.Key != null && n.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
        }
    }
}
