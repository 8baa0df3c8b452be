/*
 * Exception type for startup failures; its three constructors pass the message and inner exception
 * to Exception.
 */
using System;

namespace Alnotor.Requirements {
    internal class StartupException : Exception {
        public StartupException() {
        }

        public StartupException(string message)
            : base(message) {

        }

        public StartupException(string message, Exception innerException)
            : base(message, innerException) {

        }
    }
}
