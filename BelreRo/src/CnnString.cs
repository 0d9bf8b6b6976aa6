using System.Configuration;

namespace BelreRo
{
    /// <summary>
    /// Napisy połączenia z konfiguracji programu (connectionStrings).
    /// </summary>
    public static class CnnString
    {
        /// <summary>
        /// Nazwa połączenia z główną bazą danych.
        /// </summary>
        public const string MAIN = "main";

        /// <summary>
        /// Every caller that passes no name goes to the "main" entry.
        /// </summary>
        public static string Get()
        {
            return Get(MAIN);
        }

        public static string Get(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            // A missing entry throws instead of returning null, so a misconfigured name fails on
            // the first query.
            if (settings == null)
                throw new ConfigurationErrorsException("Brak napisu polaczenia: " + name);
            return settings.ConnectionString;
        }
    }
}
