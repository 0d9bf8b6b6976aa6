using System;
using System.Globalization;

namespace Rendatro.Streaming
{
  /// <summary>
  /// funkcje pomocnicze ramki komunikacyjnej
  /// </summary>
  public static class Utility
  {
    /// <summary>
    /// bajt jako dwie cyfry szesnastkowe
    /// </summary>
    public static string ToHex(byte value)
    {
      // This always gives two uppercase digits, e.g. 10 gives "0A".
      return value.ToString("X2", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// suma XOR wszystkich bajtów
    /// </summary>
    public static byte ComputeXOR(byte[] bytes)
    {
      return ComputeXOR(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// suma XOR bajtów z podanego zakresu
    /// </summary>
    public static byte ComputeXOR(byte[] bytes, int offset, int count)
    {
      byte result = 0;
      // No bounds check is made. A range past the array end throws, and count 0 gives 0.
      for (int i = offset; i < offset + count; i++)
        result ^= bytes[i];
      return result;
    }

    /// <summary>
    /// dwie cyfry szesnastkowe jako bajt
    /// </summary>
    public static byte GetByte(string hex)
    {
      // Exactly two characters are required. AllowHexSpecifier accepts either case ("0a" gives 10)
      // but rejects a "0x" prefix.
      if (hex == null || hex.Length != 2)
        throw new FormatException("Require two hex digits");
      return byte.Parse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// bajty jako napis Base64
    /// </summary>
    public static string Base64Encode(byte[] bytes)
    {
      return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// napis Base64 jako bajty
    /// </summary>
    public static byte[] Base64Decode(string value)
    {
      return Convert.FromBase64String(value);
    }
  }
}
