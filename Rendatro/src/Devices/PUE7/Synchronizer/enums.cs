using System;
using System.ComponentModel;
using Rendatro.Utils;

namespace Rendatro.Devices.PUE7.Synchronizer
{
  /// <summary>
  /// kod odpowiedzi na polecenia synchronizacji
  /// </summary>
  public enum SynchResponseState : int
  {
    /// <summary>
    /// Every code here has the same number and name as in DatabaseResponseState and ResponseState;
    /// a cast between them keeps its meaning.
    /// </summary>
    RECORD_NOT_EXIST = -1,
    STD_STAT_OK = 0,
    STD_UNKNOWN_COMMAND = -100,
    STD_TOO_FEW_PARAMETERS = -101,
    STD_BAD_PARAMETER = -102,
    STD_CMD_CANNOT_EXECUTE = -103,
    EX_NULL = -9876
  }

  /// <summary>
  /// tryb pracy urządzenia w trybie PUE-7
  /// </summary>
  public enum Pue7Mode : byte
  {
    Weights = 0,
    PCS = 1,
    Deviation = 2,
    KTP = 3,
    Comparer = 4,
    VibrDosage = 5
  }

  /// <summary>
  /// polecenia synchronizacji
  /// </summary>
  public enum SynchCommand : int
  {
    /// <summary>
    /// Codes 0 to 5 follow the same order as the methods of ISynchRequest.
    /// </summary>
    GetScaleInfo = 0,
    GetStatus = 1,
    SetTime = 2,
    SetOrder = 3,
    SendMessage = 4,
    SetGoods = 5
  }
}

namespace Rendatro.Devices.PUE7.Database
{
  /// <summary>
  /// lista opcji uprawnień użytkownika
  /// </summary>
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum EPermission : byte
  {
    None = 0,
    Oper = 1,
    OperZaawans = 2,
    Admin = 3
  };

  /// <summary>
  /// status kontroli KTP
  /// </summary>
  [Flags]
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum EStatusKontroliKTP : byte
  {
    /// <summary>
    /// Errors combine as bits, so OK only when no bit is set; e.g. ErrorT1 | ErrorAvg = 1 + 4 = 5.
    /// </summary>
    OK = 0,
    ErrorT1 = 1 << 0,
    ErrorT2 = 1 << 1,
    ErrorAvg = 1 << 2,
    ErrorInterrupted = 1 << 3
  };

  /// <summary>
  /// status wykonanej receptury
  /// </summary>
  [TypeConverter(typeof(LocalizedEnumConverter))]
  [Flags]
  public enum EStatusReceptury : byte
  {
    /// <summary>
    /// Only one bit is defined, so the value is OK or ErrorInterrupted.
    /// </summary>
    OK = 0x00,
    ErrorInterrupted = 0x01
  };

  /// <summary>
  /// typ kontroli KTP
  /// </summary>
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum ETypKontroliKTP : byte
  {
    NieniszczSredniaTara = 0,
    NieniszczPustePelne = 1,
    NiszczPelnePuste = 2,
    NiszczPustePelne = 3
  };

  /// <summary>
  /// jednostka KTP
  /// </summary>
  public enum EUnitKTP : byte
  {
    g = 0,
    ml = 1
  }

  /// <summary>
  /// operacja załadunku/rozładunku towaru
  /// </summary>
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum EDirection : byte
  {
    /// <summary>
    /// Same 0/1 layout as ELoad, but the two enums are separate types.
    /// </summary>
    Wjazd = 0,
    Wyjazd = 1
  };

  /// <summary>
  /// ocena jakościowa silosu (stan napełnienia)
  /// </summary>
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum ELandrynki : byte
  {
    None = 0,
    Min = 1,
    Ok = 2,
    Max = 3
  }

  /// <summary>
  /// określa czy jest to załadunek czy rozładunek
  /// </summary>
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum ELoad : byte
  {
    Loading = 0,
    Unloading = 1,
  }
}
