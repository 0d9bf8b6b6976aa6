namespace Rendatro.Streaming
{
  /// <summary>
  /// kod odpowiedzi komunikacji
  /// </summary>
	/// <h2>Kody wartości zwracanych</h2>
	/// <p>Kod zwrócony za poprzedzeniem znakiem (-) oznacz, że dane polecenie nie zostało poprawnie wykonane lub zwrócona została informacja nie wynikająca z poprawnej realizacji polecenia. Znak (0) przy poleceniu oznacza, że polecenie zostało poprawnie wykonane.</p>
  /// <table>
  /// <thead>
  /// <tr>
  /// <th>Wartość zwracana</th>
  /// <th>Interpretacja</th>
  /// </tr>
  /// </thead>
  /// <tbody>
  /// <tr>
  /// <td>0</td>
  /// <td>Prawidłowe wykonanie polecenia.</td>
  /// </tr>
  /// <tr>
  /// <td>-100</td>
  /// <td>Podane polecenie nie jest rozpoznawane przez wagę.</td>
  /// </tr>
  /// <tr>
  /// <td>-101</td>
  /// <td>Za mała liczba parametrów w poleceniu.</td>
  /// </tr>
  /// <tr>
  /// <td>-102</td>
  /// <td>Parametr o błędnej wartości.</td>
  /// </tr>
  /// <tr>
  /// <td>-103</td>
  /// <td>Polecenie nie może być wykonane.</td>
  /// </tr>
  /// </tbody>
  /// </table>
  public enum ResponseState : int
  {
    /// <summary>
    /// A default ResponseState reads as STD_STAT_OK, since it is 0; every failure is negative, and
    /// these numbers recur in DatabaseResponseState and SynchResponseState.
    /// </summary>
    STD_STAT_OK = 0,
    STD_UNKNOWN_COMMAND = -100,
    STD_TOO_FEW_PARAMETERS = -101,
    STD_BAD_PARAMETER = -102,
    STD_CMD_CANNOT_EXECUTE = -103,
    /// <summary>
    /// -9876 lies outside the -100 to -103 block.
    /// </summary>
    EX_NULL = -9876
  }
}
