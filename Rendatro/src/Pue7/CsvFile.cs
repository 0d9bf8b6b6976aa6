/*
 * Reads, writes, joins and splits ';'-separated lines with '"' quoting, all as UTF-8. ToLine
 * quotes a value only when it holds a separator or a quote, doubling any inner quotes, and ToArray
 * undoes this. For a non-empty array, ToArray(ToLine(v)) gives back v with null values turned into
 * empty strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Rendatro.Pue7
{
    /// <summary>
    /// Plik CSV: jedna linia na wiersz, pola w cudzysłowie gdy zawierają separator lub cudzysłów.
    /// </summary>
    public static class CsvFile
    {
        public const char SEPARATOR = ';';
        public const char QUOTE = '"';

        /// <summary>
        /// Odczytuje wszystkie linie; brak pliku daje pustą tablicę.
        /// </summary>
        public static string[] ReadAllLines(string path)
        {
            // A missing file gives an empty array instead of an exception. Other read errors still
            // throw.
            if (!File.Exists(path))
                return new string[0];
            return File.ReadAllLines(path, Encoding.UTF8);
        }

        public static void WriteAllLines(string path, string[] lines)
        {
            // Encoding.UTF8 writes a byte order mark, which ReadAllLines recognises.
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        /// <summary>
        /// Łączy wartości w jedną linię.
        /// </summary>
        public static string ToLine(string[] values)
        {
            var line = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    line.Append(SEPARATOR);

                string value = values[i] ?? string.Empty;
                // For example, a;b is written as "a;b", and say "hi" is written as "say ""hi""".
                // Null is written as nothing.
                if (value.IndexOf(SEPARATOR) < 0 && value.IndexOf(QUOTE) < 0)
                    line.Append(value);
                else
                    line.Append(QUOTE).Append(value.Replace("\"", "\"\"")).Append(QUOTE);
            }
            return line.ToString();
        }

        /// <summary>
        /// Dzieli linię na wartości.
        /// </summary>
        public static string[] ToArray(string line)
        {
            var values = new List<string>();
            var value = new StringBuilder();
            // An unclosed quote takes the rest of the line, separators included, into the last
            // value.
            bool quoted = false;

            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    // Inside quotes a doubled quote stands for one quote, a single quote ends the
                    // quoted part, and separators are kept as text.
                    if (c != QUOTE)
                        value.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == QUOTE)
                        value.Append(line[++i]);
                    else
                        quoted = false;
                }
                else if (c == QUOTE)
                    quoted = true;
                else if (c == SEPARATOR)
                {
                    values.Add(value.ToString());
                    // Setting Length to 0 empties the builder so it can be reused for the next
                    // value.
                    value.Length = 0;
                }
                else
                    value.Append(c);
            }
            // The last value is added after the loop, so a line with n separators gives n+1
            // values, and an empty line gives one empty value.
            values.Add(value.ToString());
            return values.ToArray();
        }
    }
}
