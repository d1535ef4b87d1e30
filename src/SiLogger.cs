/*
 * Configures SmartInspect once, in the static constructor, then offers static methods that format
 * text, write it to SiAuto.Main and notify subscribers through static events. A configuration file
 * in the shared documents folder takes precedence; only when it is absent are the file and pipe
 * connections, debug level and enabling set in code. Messages and warnings raise OnLogMessage,
 * errors raise OnLogError and exceptions raise OnLogException, each with a null sender because the
 * class is static.
 */
using System;
using System.IO;
using Gurock.SmartInspect;

namespace SmartInspectLogging
{
    public static class SiLogger
    {
        static ConfigurationTimer _siConfigTimer;

        public static event LogMessageHandler OnLogMessage;
        public static event LogExceptionHandler OnLogException;
        public static event LogMessageHandler OnLogError;

        /// <summary>
        /// Runs before the first use of any member, so setup completes before any log call or event
        /// subscription; an IO failure here surfaces as a TypeInitializationException.
        /// </summary>
        static SiLogger()
        {
            SetupSi();
        }

        static void SetupSi()
        {
           string _siPath = @"Contoso Labs\PelreZa";
           string _siFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), _siPath);

            if (!Directory.Exists(_siFolder))
            {
                Directory.CreateDirectory(_siFolder);
            }

            string sicFile = Path.Combine(_siFolder, "SmartInspect.sic");

            // When this file exists it alone supplies the configuration; AppName, Connections,
            // Level and Enabled below are then left to it.
            if (File.Exists(sicFile))
            {
                SiAuto.Si.LoadConfiguration(sicFile);
            }
            else
            {
                string _logPath = @"Contoso Labs\PelreZa\Log Files";
                string _logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), _logPath);

                if (!Directory.Exists(_logFolder))
                {
                    Directory.CreateDirectory(_logFolder);
                }

                string _logFile = Path.Combine(_logFolder, "PelreZa.sil");
                SiAuto.Si.AppName = "PelreZa";
                // Set Connection explicitly
                string cs = $"file(append=true, filename=\"{_logFile}\", maxsize=51200, rotate=daily, maxparts=25, backlog=0, caption=DNAFusion, flushon=error, keepopen=false, level=debug, reconnect=true)";
                // The comma joins a second protocol, so entries go both to the rotating file and
                // to a named pipe.
                cs += ",pipe(reconnect=true, reconnect.interval=5s)";
                SiAuto.Si.Connections = cs;
                // Set Log Level explicitly
                SiAuto.Si.Level = Level.Debug;
                // Enable SmartInspect
                SiAuto.Si.Enabled = true;
            }
        }


        public static void LogMessage(string titleFmt, params object[] args)
        {
            // Literal braces in titleFmt must be doubled, and a placeholder with no matching
            // argument throws FormatException before anything is logged.
            string info = string.Format(titleFmt, args);
            SiAuto.Main.LogMessage(info);
            // Handlers run synchronously on the caller's thread after the entry is written.
            OnLogMessage?.Invoke(null, new LogMessageEventArgs(info));
        }

        public static void LogWarning(string titleFmt, params object[] args)
        {
            string info = string.Format(titleFmt, args);
            SiAuto.Main.LogWarning(info);
            // Warnings notify OnLogMessage subscribers, so those subscribers cannot tell them
            // apart from plain messages.
            OnLogMessage?.Invoke(null, new LogMessageEventArgs( info));
        }

        public static void LogError(string titleFmt, params object[] args)
        {
            string info = string.Format(titleFmt, args);
            SiAuto.Main.LogError(info);
            OnLogError?.Invoke(null, new LogMessageEventArgs(info));
        }

        public static void LogException(string titleFmt, Exception e)
        {
            // The title is passed through unformatted, unlike the other methods.
            SiAuto.Main.LogException(titleFmt, e);
            OnLogException?.Invoke(null, new LogExceptionEventArgs(titleFmt, e));
        }

        /// <summary>
        /// For text that may contain braces; it skips formatting and raises no event.
        /// </summary>
        public static void LogMsgNoFmt(string msg)
        {
            SiAuto.Main.LogMessage(msg);
        }
    }

    public class LogMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
        public LogMessageEventArgs(string Msg)
        {
            Message = Msg;
        }
    }

    public class LogExceptionEventArgs : EventArgs
    {
        public string Title { get; set; }
        public Exception Ex { get; set; }
        public LogExceptionEventArgs(string title, Exception e)
        {
            Title = title;
            Ex = e;
        }
    }

}
