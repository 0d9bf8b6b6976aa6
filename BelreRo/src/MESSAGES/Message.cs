namespace BelreRo.MESSAGES
{
    /// <summary>
    /// Komunikaty i ustawienia programu z tabeli ew1_komunikaty (ladowane przez DatabaseFix.FIX).
    /// </summary>
    public static class Message
    {
        public static string Get(string key)
        {
            DataAccess da = new DataAccess();
            // Single quotes in the key are doubled so the key stays inside one SQL string literal.
            return da.GetFieldFromDB("SELECT tekst FROM dbo.ew1_komunikaty WHERE klucz = '" + (key ?? "").Replace("'", "''") + "'");
        }
    }
}
