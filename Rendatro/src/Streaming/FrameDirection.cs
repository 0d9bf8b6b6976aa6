namespace Rendatro.Streaming
{
  /// <summary>
  /// kierunek ramki komunikacyjnej
  /// </summary>
  public enum FrameDirection : byte
  {
    /// <summary>
    /// zapytanie
    /// </summary>
    Request = 6,

    /// <summary>
    /// odpowiedź
    /// </summary>
    Response = 7,

    /// <summary>
    /// górna granica kierunków
    /// </summary>
    NetCount = Response
  }
}
