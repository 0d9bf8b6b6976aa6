/*
 * Carries one failed CSV row import: the exception, the Table, the line number and the raw line
 * text. All four are fixed at construction, since every setter is private.
 */
using System;

namespace Rendatro.Pue7
{
    /// <summary>
    /// Błąd importu wiersza z pliku CSV tabeli.
    /// </summary>
    public class ImportErrorEventArgs : EventArgs
    {
        public ImportErrorEventArgs(Exception exception, Table table, int lineNumber, string line)
        {
            Exception = exception;
            Table = table;
            LineNumber = lineNumber;
            Line = line;
        }

        public Exception Exception { get; private set; }

        public Table Table { get; private set; }

        public int LineNumber { get; private set; }

        public string Line { get; private set; }
    }
}
