/*
 * Checks and splits a connection string of exactly three ';'-separated parts: the word Ethernet in
 * any case, a non-empty host and a port. Connection.Connect uses TryParse, and IsValid only runs
 * it and drops the values.
 */
using System;
using System.Globalization;
using System.Net;

namespace Rendatro.Communication
{
    /// <summary>
    /// Analizuje napis połączenia w formie "Ethernet;host;port".
    /// </summary>
    public static class ConnectionStringBuilder
    {
        public const string ETHERNET = "Ethernet";
        public const char SEPARATOR = ';';

        /// <summary>
        /// Sprawdza czy napis połączenia ma poprawny format.
        /// </summary>
        public static bool IsValid(string connectionString)
        {
            string host;
            int port;
            return TryParse(connectionString, out host, out port);
        }

        /// <summary>
        /// Odczytuje adres i port z napisu połączenia.
        /// </summary>
        internal static bool TryParse(string connectionString, out string host, out int port)
        {
            host = null;
            port = 0;
            if (string.IsNullOrEmpty(connectionString))
                return false;

            string[] parts = connectionString.Split(SEPARATOR);
            if (parts.Length != 3 || !parts[0].Trim().Equals(ETHERNET, StringComparison.OrdinalIgnoreCase))
                return false;

            // On failure host may already hold this text, so use the out values only when true is
            // returned.
            host = parts[1].Trim();
            if (host.Length == 0)
                return false;

            // NumberStyles.None rejects signs and separators, so "+80" and "-1" fail. The port
            // must be 1 to 65535.
            return int.TryParse(parts[2].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out port)
                && port > 0 && port <= IPEndPoint.MaxPort;
        }
    }
}
