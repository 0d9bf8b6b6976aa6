using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Rendatro.IO;

namespace Rendatro.Communication.Localization
{
    /// <summary>
    /// Tłumaczy klucze według pliku tłumaczeń obok programu (sekcja = dwuliterowa nazwa języka).
    /// </summary>
    public static class AttributeLocalizer
    {
        public const string TRANSLATIONS_FILENAME = "Rendatro.Localization.ini";

        private static readonly object sync = new object();
        private static IniFile translations;
        private static DateTime translationsTime;

        /// <summary>
        /// Zwraca tekst klucza w podanej kulturze (null - bieżąca kultura UI) lub sam klucz.
        /// </summary>
        public static string Localize(CultureInfo culture, string key)
        {
            // A null or empty key is returned unchanged.
            if (string.IsNullOrEmpty(key))
                return key;
            if (culture == null)
                culture = CultureInfo.CurrentUICulture;

            string path = Path.Combine(Application.StartupPath, TRANSLATIONS_FILENAME);
            // The lock covers both reload and lookup, because the cached file and its time are
            // shared between threads.
            lock (sync)
            {
                // The file is reloaded whenever its write time changes; a missing file maps to
                // MinValue.
                DateTime time = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (translations == null || time != translationsTime)
                {
                    translations = new IniFile(path);
                    translationsTime = time;
                }
                // The section is the two-letter language name, and the key itself is passed as the
                // default.
                return translations.Get(culture.TwoLetterISOLanguageName, key, key);
            }
        }
    }
}
