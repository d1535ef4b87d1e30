/*
 * Logs one format string and its arguments from the command line at message, warning and error
 * level, printing each event the logger raises. A format the arguments can't fill is logged as an
 * exception instead.
 */
#:project ../src/SmartInspectLogging.csproj
using System;

namespace SmartInspectLogging.Example
{
    // Logs the format and arguments given on the command line and prints the events.
    public static class Example
    {
        static void Main(string[] args)
        {
            SiLogger.OnLogMessage += (sender, e) => Console.WriteLine($"OnLogMessage: {e.Message}");
            SiLogger.OnLogError += (sender, e) => Console.WriteLine($"OnLogError: {e.Message}");
            SiLogger.OnLogException += (sender, e) => Console.WriteLine($"OnLogException: {e.Title}: {e.Ex.Message}");

            string format = args[0];
            // The slice is a string[] that converts to object[] through array covariance; with one
            // argument it is empty.
            object[] values = args[1..];
            try
            {
                SiLogger.LogMessage(format, values);
                SiLogger.LogWarning(format, values);
                SiLogger.LogError(format, values);
            }
            catch (FormatException e)
            {
                // A format such as {1} with a single value throws at the first call, so the
                // warning and error are skipped.
                SiLogger.LogException(format, e);
            }
            SiLogger.LogMsgNoFmt(format);
        }
    }
}
