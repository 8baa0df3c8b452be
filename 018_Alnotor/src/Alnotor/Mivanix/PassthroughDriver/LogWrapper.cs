/*
 * Forwards log text to Alnotor.Log.Write; the exception overload appends a line break and the
 * exception's string form.
 */
using System;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// Static forwarder to Alnotor.Log.Write.
    /// </summary>
    public class LogWrapper
    {
        public static void Log(string text)
        {
            Alnotor.Log.Write(text);
        }

        internal static void Log(string text, Exception ex)
        {
            Alnotor.Log.Write(text + Environment.NewLine + ex);
        }
    }
}
