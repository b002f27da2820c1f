/*
 * Declares a debug-logging delegate taking a composite format string and its arguments.
 */
using System;

namespace RalroRa.Utils
{
    public delegate void LogDebug(string format, params Object[] args);
}
