using System;
using System.Runtime.InteropServices;

namespace Alnotor
{
  /// <summary>
  /// The exception that is thrown for a known error.
  /// </summary>
  [ComVisible(false)]
  public class KnownException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="KnownException" /> class with an error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public KnownException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="KnownException" /> class with an error message and inner exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">Inner exception.</param>
    public KnownException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
