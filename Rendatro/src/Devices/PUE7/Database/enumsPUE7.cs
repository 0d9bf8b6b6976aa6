using System;
using System.ComponentModel;
using Rendatro.Utils;

namespace Rendatro.Devices.PUE7.Database
{
  #region główne

  /// <summary>
  /// jednostka wyniku ważenia
  /// </summary>
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum Unit : byte
  {
    /// <summary>
    /// Stored as one byte; values 6 to 251 are unused, and the remaining units sit at the top of
    /// the byte range.
    /// </summary>
    g = 0, //gram
    kg = 1, //kilogram
    lb = 2, //funt
    oz = 3, //uncja
    ct = 4, //karat

    N = 5, //miano
    ml = 252, //mililitr

    pcs = 253, // pieces
    proc = 254, // procent
    NoUnit = 255, // brak jednostki
  }

	/// <summary>
	/// Tabele odczytywane.
	/// </summary>
  public enum TablesForRead : byte
  {
    /// <summary>
    /// Values 0 to 3 exist only here; 10 to 17 repeat TablesReadWrite with the same numbers, so
    /// casting between the two enums keeps the table.
    /// </summary>
    Weights = 0,
    KTP_Controls = 1,
    KTP_Average_Tares = 2,
    RecipeReports = 3,
    Goods = 10,
    Operators = 11,
    Labels = 12,
    Packages = 13,
    Contractors = 14,
    StockRooms = 15,
    UniversalVariables = 16,
    Recipes = 17
  }

	/// <summary>
	/// Indeks tabeli do zapisu danych.
	/// </summary>
  public enum TablesReadWrite : byte
  { 
    /// <summary>
    /// Numbering starts at 10 to match TablesForRead, not at 0.
    /// </summary>
    Goods = 10,
    Operators = 11,
    Labels = 12,
    Packages = 13,
    Contractors = 14,
    StockRooms = 15,
    UniversalVariables = 16,
    Recipes = 17
  }

  /// <summary>
  /// Dodatkowe flagi do aktywacji sygnałów.
  /// </summary>
  [Flags]
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum EnvAlerts : uint
  {
    ENV_OK = 0,
    /// <summary>
    /// Each alert is one bit, so several can be reported at once, e.g. ENV_S1_TEMP_DRIFT |
    /// ENV_S2_TEMP_UNDER_MIN = 4 + 8 = 12; bits 15 to 27 are unused.
    /// </summary>
    ENV_S1_TEMP_UNDER_MIN = 1 << 0,
    ENV_S1_TEMP_ABOVE_MAX = 1 << 1,
    ENV_S1_TEMP_DRIFT = 1 << 2,
    ENV_S2_TEMP_UNDER_MIN = 1 << 3,
    ENV_S2_TEMP_ABOVE_MAX = 1 << 4,
    ENV_S2_TEMP_DRIFT = 1 << 5,
    ENV_S2_HUM_UNDER_MIN = 1 << 6,
    ENV_S2_HUM_ABOVE_MAX = 1 << 7,
    ENV_S2_HUM_DRIFT = 1 << 8,
    ENV_S3_TEMP_UNDER_MIN = 1 << 9,
    ENV_S3_TEMP_ABOVE_MAX = 1 << 10,
    ENV_S3_TEMP_DRIFT = 1 << 11,
    ENV_S3_HUM_UNDER_MIN = 1 << 12,
    ENV_S3_HUM_ABOVE_MAX = 1 << 13,
    ENV_S3_HUM_DRIFT = 1 << 14,
    ENV_S1_ERROR = 1 << 28,
    ENV_S2_ERROR = 1 << 29,
    ENV_S3_ERROR = 1 << 30,
    /// <summary>
    /// 1u is required, since int 1 &lt;&lt; 31 is negative and cannot be converted to this uint
    /// enum.
    /// </summary>
    ENV_S3_SET_BY_USER = 1u << 31
  };

  /// <summary>
  /// operacja realizowana na tabeli podczas komunikacji z bazą danych
  /// </summary>
  public enum OperationDB : int
  {
    /// <summary>
    /// Codes 0 to 8 follow the same order as the methods of IDatabaseRequest.
    /// </summary>
    cmdAdd= 0,              /* dodaj nowy rekord - jeżeli jako rekord podany został jest DataTable'
                               - sprawdzane czy dla zbiornika/towaru/kontrahenta, zbiór danych nie istnieje,
                               - sprawdzane czy ID nie jest podane, jeżeli jest pomijane jest sprawdzanie danych z Get*All
                               Lista możliwych zobacz: TabID */
    cmdDeleteByPosition = 1,/* usuń podany rekord (nazwa skrócona) - rekord podawany jako numer linijki na liście danej tabeli
                               Lista możliwych zobacz: TabID */
    cmdDeleteByID = 2,      /* usuń podany rekord (nazwa skrócona) - rekord podawany jako ID (identyfikator) rekordu
                               Lista możliwych zobacz: TabID */
    cmdReadByPosition = 3,  /* coś w stylu rekord.GetByID(id). Szuka w podanej tabeli rekord o podanej pozycji. Nie wymagana
                               deklaracja, ale bez niej zwraca domyślne wartości. Lista możliwych zobacz: TabID  */
    cmdReadByID = 4,        /* coś w stylu rekord.GetByPos(pos). Szuka w podanej tabeli rekord o podanym ID. Nie wymagana
                               deklaracja, ale bez niej zwraca domyślne wartości. Lista możliwych zobacz: TabID  */
    cmdReplace = 5,         /* podmienia istniejący rekord na rekord nową wartość, podany jako
                               jedyny parametr. Lista możliwych zobacz: TabID */
    cmdCount = 6,           /* zwraca ilość rekordów w tabeli - odpowiednik tabliczy[TabID].Count */
	  cmdErase = 7,						/* usuwa wszystkie rekordy z tabeli */
    cmdUpdate = 8           /* aktualizuje listę tabeli - receptury mogą wykrywać obecność towaru */
  };

  #endregion
}
