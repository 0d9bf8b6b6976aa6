namespace Rendatro.Streaming
{
  /// <summary>
  /// rodzaj błędu podczas analizowania ramki komunikacyjnej
  /// </summary>
  public enum FrameError : int
  {
    /// <summary>
    /// A default FrameError reads as ArgumentIsNull, because it is 0.
    /// </summary>
    ArgumentIsNull = 0,
    OutOfRange = 1,
    EndOfFrame = 2,
    Direction = 3,
    CheckSum = 4,
    DeviceAddress = 5
  }
}
