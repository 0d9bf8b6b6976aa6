namespace Rendatro.Streaming
{
  /// <summary>
  /// ogólna forma reprezentacji odpowiedzi na polecenie
  /// </summary>
  public interface IResponseState
  {
    /// <summary>
    /// wartość odpowiedzi
    /// </summary>
    int Value { get; }


    /// <summary>
    /// informuje czy odpowiedź jest poprawna
    /// </summary>
    bool IsOK { get; }

    /// <summary>
    /// interpretacja wartości jako obiektu
    /// </summary>
    ResponseState State { get; }
  }
}
