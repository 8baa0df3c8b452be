/*
 * Exception type for this library's failures, such as a certificate thumbprint that matches no
 * certificate.
 */
using System;

namespace Alnotor.Markirovka
{
    public class MarkirovkaException : Exception
    {
        public MarkirovkaException()
        {}

        public MarkirovkaException(string message) : base(message)
        {}

        public MarkirovkaException(string message, Exception inner) : base(message, inner)
        {}
    }
}
