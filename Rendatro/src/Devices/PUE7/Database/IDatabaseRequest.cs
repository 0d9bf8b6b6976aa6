using Rendatro.Streaming;

namespace Rendatro.Devices.PUE7.Database
{
  /// <summary>
  /// operacje służące do zarządzania bazą danych w urządzeniach PUE-7
  /// </summary>
  public interface IDatabaseRequest
  {
    /// <summary>
    /// dodaj rekord
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="recordBase64">rekord w formie Base64</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext Add(TablesReadWrite table, string recordBase64, int timeout);

    /// <summary>
    /// dodaj rekord
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="dataRecord">rekord serializowalny</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext Add(TablesReadWrite table, SequentialSerializer dataRecord, int timeout);

    /// <summary>
    /// usuwa rekord na konkretnej pozycji
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="position">pozycja</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext DeleteByPosition(TablesReadWrite table, int position, int timeout);

    /// <summary>
    /// usuwa rekord o konkretnym indentyfikatorze
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="id">identyfikator rekordu</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext DeleteByID(TablesReadWrite table, int id, int timeout);

    /// <summary>
    /// odczytuje rekord na konkretnej pozycji
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="position">pozycja</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext ReadByPosition(TablesForRead table, int position, int timeout);

    /// <summary>
    /// odczytuje rekord konkretny indentyfikatorze
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="id">identyfikator rekordu</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext ReadByID(TablesForRead table, int id, int timeout);

    /// <summary>
    /// zamienia istniejący rekord na nowy
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="recordBase64">nowy rekord</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext Replace(TablesReadWrite table, string recordBase64, int timeout);

    /// <summary>
    /// zamienia istniejący rekord na nowy
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="dataRecord">nowy rekord-serializowalny</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext Replace(TablesReadWrite table, SequentialSerializer dataRecord, int timeout);

    /// <summary>
    /// zwraca liczbę rekordów
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext Count(TablesForRead table, int timeout);

    /// <summary>
    /// usuwa zawartość całej tabeli
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext Erase(TablesReadWrite table, int timeout);

    /// <summary>
    /// aktualizuje listę danych (receptury)
    /// </summary>
    /// <param name="table">tabela</param>
    /// <param name="timeout">maksymalny czas odpowiedzi w milisekundach</param>
    /// <returns>struktura z danymi</returns>
    DatabaseContext Update(TablesReadWrite table, int timeout);
  }
}
