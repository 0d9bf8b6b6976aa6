using Rendatro.Streaming;
using System;

namespace Rendatro.Devices.PUE7.Database
{
  public class DatabaseResponse : ResponseBase
  {
    public DatabaseResponse()
      : base()
    {
    }

    /// <summary>
    /// konwersja z RendatroFrame
    /// </summary>
    /// <param name="response">odpowiedź-ramka</param>
    public DatabaseResponse(Streaming.RendatroFrame response)
    {
      if (null == response) throw new ArgumentNullException("response");
      // Only response frames are accepted, since State reads AsResponse.Value.
      if (null == response.AsResponse) throw new Streaming.FrameException(FrameError.Direction, "require response frame");
      base.Base = response;
    }

    /// <summary>
    /// Field 0 holds the command group as decimal text, field 1 the table and field 2 the
    /// operation.
    /// </summary>
    public CommandGroup GroupCommand
    { get { return (CommandGroup)(int.Parse(Base.Fields[0])); } }

    /// <summary>
    /// Cast through byte, so only the low 8 bits are kept; for example, 258 becomes 2.
    /// </summary>
    public TablesForRead Table
    { get { return (TablesForRead)(byte)int.Parse(Base.Fields[1]); } }

    public OperationDB Operation
    { get { return (OperationDB)(int.Parse(Base.Fields[2])); } }

		/// <summary>
		/// Parametr odpowiedzi (jeżeli dostarczony).
		/// </summary>
    public object Param
    {
      get
      {
        if (Base.Fields.Length <= 4) return null;
        // A numeric parameter is returned as a boxed long, and any other text as the raw string.
        var value = ToInt64(Base.Fields[3]);
        if (null != value) return value.Value;
        return Base.Fields[3];
      }
    }

		/// <summary>
		/// Kod odpowiedzi.
		/// </summary>
    public DatabaseResponseState State
    { get { return (DatabaseResponseState)(base.Base.AsResponse.Value); } }

    public override string ToString()
    {
      return string.Format("DatabaseResponse {0}; {1}; {2}", this.Table, this.Operation, this.State);
    }

    /// <summary>
    /// funkcja sprawdza czy napis można przekonwertować na liczbę
    /// </summary>
    /// <param name="value">napis do sprawdzenia</param>
    /// <returns>true jeżeli napis ma format pasujący do tablicy</returns>
    public static bool IsNumeric(string value)
    {
      if (string.IsNullOrEmpty(value)) return false;
      var result = (long)0;
      // Accepts whatever long.TryParse accepts under the current culture, including a leading
      // sign.
      return long.TryParse(value, out result);
    }

    /// <summary>
    /// zwraca napis jako liczbę lub null
    /// </summary>
    /// <param name="value">napis do konwersji</param>
    /// <returns>null jeżeli napis nie zawiera liczby lub liczba-int64</returns>
    public static long? ToInt64(string value)
    {
      // Null, empty, non-numeric or out-of-range text gives null instead of throwing.
      var result = (long?)null;
      if (string.IsNullOrEmpty(value)) return result;
      var val = (long)0;
      if (long.TryParse(value, out val)) result = val;
      return result;
    }
  }
}
