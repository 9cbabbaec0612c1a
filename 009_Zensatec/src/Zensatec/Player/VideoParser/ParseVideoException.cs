/*
 * Wraps an underlying exception, with an optional message, as a video parsing error.
 */
using System;

namespace Zensatec.Player.VideoParser
{
  public class ParseVideoException : Exception
  {
    public ParseVideoException(Exception originalException, string message = null) : base(message, originalException)
    {
    }
  }
}
