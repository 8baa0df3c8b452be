/*
 * Lets an implementer receive a callback that it calls with log text.
 */
using System;

namespace Alnotor.Requirements.Problems
{
    internal interface ILoggable
    {
        void SetLogAppender(Action<string> logAppender);
    }
}
