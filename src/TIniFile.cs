using System;
using System.Collections.Generic;
using System.IO;

namespace Export_System_Information
{
    /// <summary>
    /// INI file of plain [section] and key=value lines. Section and key names match without regard
    /// to case. Every call reads the file again, and every write reaches the file at once.
    /// </summary>
    class TIniFile
    {
        private string FileName;

        public TIniFile(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Returns the value of the key, or Default when the file, the section or the key is missing.
        /// </summary>
        public string ReadString(string Section, string Ident, string Default)
        {
            List<string> lines = Load();
            int n = FindKey(lines, Section, Ident);
            if (n < 0)
            {
                return Default;
            }
            return lines[n].Substring(lines[n].IndexOf('=') + 1).Trim();
        }

        public void WriteString(string Section, string Ident, string Value)
        {
            List<string> lines = Load();
            int n = FindKey(lines, Section, Ident);
            if (n >= 0)
            {
                lines[n] = Ident + "=" + Value;
            }
            else
            {
                // A missing section is added at the end of the file, a missing key at the end of
                // its section.
                int s = FindSection(lines, Section);
                if (s < 0)
                {
                    lines.Add("[" + Section + "]");
                    s = lines.Count - 1;
                }
                lines.Insert(SectionEnd(lines, s), Ident + "=" + Value);
            }
            Save(lines);
        }

        public void DeleteKey(string Section, string Ident)
        {
            List<string> lines = Load();
            int n = FindKey(lines, Section, Ident);
            if (n >= 0)
            {
                lines.RemoveAt(n);
                Save(lines);
            }
        }

        /// <summary>
        /// Removes the section with its header and all of its keys.
        /// </summary>
        public void EraseSection(string Section)
        {
            List<string> lines = Load();
            int s = FindSection(lines, Section);
            if (s >= 0)
            {
                lines.RemoveRange(s, SectionEnd(lines, s) - s);
                Save(lines);
            }
        }

        public void Close()
        {
            // Nothing is held open: every write has already reached the file.
        }

        private List<string> Load()
        {
            if (File.Exists(FileName))
            {
                return new List<string>(File.ReadAllLines(FileName));
            }
            return new List<string>();
        }

        private void Save(List<string> lines)
        {
            File.WriteAllLines(FileName, lines.ToArray());
        }

        private static int FindSection(List<string> lines, string Section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]")
                    && string.Equals(line.Substring(1, line.Length - 2).Trim(), Section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        // The line after the last line of the section that starts at line s.
        private static int SectionEnd(List<string> lines, int s)
        {
            int i = s + 1;
            while (i < lines.Count && !lines[i].Trim().StartsWith("["))
            {
                i++;
            }
            return i;
        }

        private static int FindKey(List<string> lines, string Section, string Ident)
        {
            int s = FindSection(lines, Section);
            if (s < 0)
            {
                return -1;
            }
            int end = SectionEnd(lines, s);
            for (int i = s + 1; i < end; i++)
            {
                int n = lines[i].IndexOf('=');
                if (n >= 0 && string.Equals(lines[i].Substring(0, n).Trim(), Ident, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
