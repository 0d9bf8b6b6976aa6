using Rendatro.Streaming;
using Rendatro.Utils;

namespace Rendatro.Devices.PUE7
{
  /// <summary>
  /// typy grup poleceń w trybie tekstowym
  /// </summary>
  public enum CommandGroup : int
  {
    /// <summary>
    /// polecenia do analizy i sterowania
    /// </summary>
    CmdBasic = 0,

    /// <summary>
    /// polecenia zarządzania bazą danych
    /// </summary>
    CmdDatabase = 2,

    /// <summary>
    /// polecenia do synchronizacji zbioru rejestracji
    /// </summary>
    CmdSynch = 3
  }
}
