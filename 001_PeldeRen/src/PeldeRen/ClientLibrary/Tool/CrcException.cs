/*
 * Exception that Crc32 throws when an element can't be converted, keeping the cause as inner.
 */
using System;

namespace PeldeRen.ClientLibrary.Tool
{
    public class CrcException : Exception
    {
        public CrcException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
