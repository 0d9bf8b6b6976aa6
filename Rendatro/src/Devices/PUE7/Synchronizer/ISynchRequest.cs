using Rendatro.Streaming;
using System;

namespace Rendatro.Devices.PUE7.Synchronizer
{
  /// <summary>
  /// polecenia wykorzystujące rozszerzenie trybu komunikacji
  /// </summary>
  public interface ISynchRequest
  {
    /// <summary>
    /// Odczytuje dane przesyłane w repozytorium przez zapis jeżeli dane w ramce w polu statusu są
    /// nieaktualne.
    /// </summary>
    /// <param name="timeout">Maksymalny czas odpowiedzi w milisekundach.</param>
    /// <returns>Struktura z danymi.</returns>
    SynchContext GetScaleInfo(int timeout);

    /// <summary>
    /// Odczytuje aktualne informacje o urządzeniu.
    /// </summary>
    /// <param name="timeout">Maksymalny czas odpowiedzi w milisekundach.</param>
    /// <returns>Struktura z danymi.</returns>
    SynchContext GetStatus(int timeout);

    /// <summary>
    /// Ustawia datę i czas w urządzeniu.
    /// </summary>
    /// <param name="value">Nowa data.</param>
    /// <param name="timeout">Maksymalny czas odpowiedzi w milisekundach.</param>
    /// <returns>Struktura z danymi.</returns>
    SynchContext SetTime(DateTime value, int timeout);

    /// <summary>
    /// Ustaw ID karty zlecenia.
    /// </summary>
    /// <param name="id">ID karty zlecenia.</param>
    /// <param name="timeout">Maksymalny czas odpowiedzi w milisekundach.</param>
    /// <returns>Struktura z danymi.</returns>
    SynchContext SetOrder(uint id, int timeout);

    /// <summary>
    /// Wysyła krótką wiadomość do urządzenia.
    /// </summary>
    /// <param name="text">Tekst widomości. Maks. długość 50 znaków.</param>
    /// <param name="millisecondsShow">Czas wyświetlania w milisekundach. Maks. 65535 ms (65.5 s).</param>
    /// <param name="timeout">Maksymalny czas odpowiedzi w milisekundach.</param>
    /// <returns>Struktura z danymi.</returns>
    SynchContext SendMessage(string text, uint millisecondsShow, int timeout);

    /// <summary>
    /// Ustawia zdefinowany towar i niepewności pomiaru.
    /// </summary>
    /// <param name="id">ID towaru.</param>
    /// <param name="thresholdMin">Graniczna wartość minimum.</param>
    /// <param name="thresholdMax">Graniczna wartość maksimum.</param>
    /// <param name="timeout">Maksymalny czas odpowiedzi w milisekundach.</param>
    /// <returns>Struktura z danymi.</returns>
    SynchContext SetGoods(uint id, double thresholdMin, double thresholdMax, int timeout);
  }
}
