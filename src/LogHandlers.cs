/*
 * Callback signatures for subscribers to the static logger's events.
 */
namespace SmartInspectLogging
{
    public delegate void LogMessageHandler(object sender, LogMessageEventArgs e);
    public delegate void LogExceptionHandler(object sender, LogExceptionEventArgs e);
}
