namespace Rendatro.Streaming
{
  /// <summary>
  /// obiekt może kodować i dekodować polecenie komunikacyjne jako ramkę/wiele ramek lub zbiór znaków ASCII
  /// </summary>
  public interface ISequentialSerializer
  {
    /// <summary>
    /// Koduje obiekt jako ramkę lub zbiór ramek.
    /// </summary>
    byte[] Serialize();

    /// <summary>
    /// Analizuje zbiór bajtów aby stworzyć i zwrócić nowy obiekt lub odnawia poprzedni.
    /// </summary>
    /// <param name="input">Ramka/zbiór ramek lub zbiór znaków ASCII.</param>
    bool Deserialize(byte[] input);

    /// <summary>
    /// Za-koduje wszystkie właściwości jako zbiór napisów.
    /// </summary>
    string[] GetValues();

    /// <summary>
    /// Odnawia wszystkie wartości na podstawie enumeratora zawierającego take same wartości jak z GetValues.
    /// </summary>
    /// <param name="values">Zbiór napisów. Musi być minimum tyle wartości ile zwraca w niezerowej tablicy.<example>GetValues()</example></param>
    bool SetValues(string[] values);
  }
}
