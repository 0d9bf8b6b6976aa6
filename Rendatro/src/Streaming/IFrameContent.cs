namespace Rendatro.Streaming
{
  /// <summary>
  /// zawartość ramki komunikacyjnej
  /// </summary>
  public interface IFrameContent
  {
    /// <summary>
    /// zawartość jako napis
    /// </summary>
    string AsString { get; }

    /// <summary>
    /// zawartość jako zbiór bajtów
    /// </summary>
    byte[] AsBinary { get; }
  }
}
