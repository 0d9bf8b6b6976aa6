namespace Rendatro.Devices.PUE7.Database
{
	/// <summary>
	/// Kod odpowiedzi.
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
  /// <td>-1</td>
  /// <td>Próba wykonanie polecenia operującego na konkretnym rekordzie zakończyła się niepowodzeniem, ponieważ podany rekord nie istnieje. W wyniku takiej sytuacji polecenie nie zostało wykonane.</td>
  /// </tr>
  /// <tr>
  /// <td>-2</td>
  /// <td>Próba wykonania polecenia dodania zakończyła się niepowodzeniem, ponieważ podany rekord już istnieje w bazie danych. W wyniku takiej sytuacji polecenie nie zostało wykonane.</td>
  /// </tr>
  /// <tr>
  /// <td>-3</td>
  /// <td>Podane polecenie nie jest wspierane dla wskazanej tabeli.</td>
  /// </tr>
  /// <tr>
  /// <td>-4</td>
  /// <td>Operacja jest niedostępna dla rekordów bez ID.</td>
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
  public enum DatabaseResponseState : int
  {
    /// <summary>
    /// Zero is success and every failure is negative; -1 to -5 are specific to table operations,
    /// and an unset DatabaseResponseState defaults to STD_STAT_OK.
    /// </summary>
    RECORD_NOT_EXIST = -1,
    RECORD_ALREADY_EXIST = -2,
    COMMAND_NOTSUPPORT_ON_TABLE = -3,
    RECORDID_ZERO_NOTSUPPORT = -4,
    RECORDID_NOT_EXIST_INCONTEXT = -5,
    STD_STAT_OK = 0,
    /// <summary>
    /// STD_STAT_OK and the -100 to -103 block use the same numbers as in ResponseState and
    /// SynchResponseState, so a code cast between these enums keeps its name; change them together.
    /// </summary>
    STD_UNKNOWN_COMMAND = -100,
    STD_TOO_FEW_PARAMETERS = -101,
    STD_BAD_PARAMETER = -102,
    STD_CMD_CANNOT_EXECUTE = -103,

    /// <summary>
    /// -9876 is also shared with the other two response enums.
    /// </summary>
    EX_NULL = -9876
  }
}
