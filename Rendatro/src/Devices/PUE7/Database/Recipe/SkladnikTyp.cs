using System.ComponentModel;
using Rendatro.Utils;

namespace Rendatro.Devices.PUE7.Database.Recipe
{
  /// <summary>
  /// typ akcji do wykonania w recepturze
  /// </summary>
  [TypeConverter(typeof(LocalizedEnumConverter))]
  public enum SkladnikTyp : byte
  {
    /// <summary>
    /// dozuj ręcznie na obecnym składniku (!albo nic nie rób)
    /// </summary>
    DozujRecznie = 0,

    /// <summary>
    /// dozuj automatycznie przez zawory na obecnym składniku
    /// </summary>
    DozujAuto = 1,

    /// <summary>
    /// uaktywnij wyjścia zdefiniowane przez operatora
    /// </summary>
    Wyjscia = 2,

    /// <summary>
    /// opóźnienie czasowe
    /// </summary>
    Opoznienie = 3,

    /// <summary>
    /// wykonaj zerowanie wagi
    /// </summary>
    ActionZeroing = 4,

    /// <summary>
    /// wykonaj tarowanie wagi
    /// </summary>
    ActionTarring = 5,

    /// <summary>
    /// wykonaj ustawienie uwzględnionej tary
    /// </summary>
    ActionSetTare = 6,

    /// <summary>
    /// czekaj na uzyskanie stabilizacji wagi lub obciążenia
    /// </summary>
    WarunekMasy = 7,

    /// <summary>
    /// czekaj na zamknięcia wejść
    /// </summary>
    WarunekWejsc = 8,

    /// <summary>
    /// podaj uzyskaną masę
    /// </summary>
    PodajMase = 9,

    /// <summary>
    /// podaj automatycznie liczbę porcji
    /// </summary>
    PodajLiczbePorcji = 10,

    /// <summary>
    /// ustaw flagi dostępnych wyjśc - flagi są wykorzystywane w niestandardowej logice sterującej
    /// </summary>
    UstawFlagi = 11,
    /// <summary>
    /// sprawdź flagi dostępnych wyjśc - flagi są wykorzystywane w niestandardowej logice sterującej
    /// </summary>
    WarunekFlag = 12
  };
}
