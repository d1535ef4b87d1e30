// Stand-in for the SmartInspect logging library, which no registry here serves: only the members
// that SiLogger uses. Entries become text lines, sent to the file and pipe connections.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.RegularExpressions;

namespace Gurock.SmartInspect
{
    /// <summary>
    /// The real library's Level also has Verbose, Fatal and Control; this stub has only these four.
    /// </summary>
    public enum Level { Debug, Message, Warning, Error }

    /// <summary>
    /// Empty here; the real ConfigurationTimer reloads a configuration file when it changes.
    /// </summary>
    public class ConfigurationTimer { }

    public static class SiAuto
    {
        public static SmartInspect Si = new SmartInspect();
        public static Session Main = new Session(Si, "Main");
    }

    public class SmartInspect
    {
        NamedPipeClientStream _pipe;

        public string AppName { get; set; }
        public string Connections { get; set; }
        public Level Level { get; set; }
        public bool Enabled { get; set; }

        // Takes connections, appname, level and enabled from key = value lines.
        public void LoadConfiguration(string fileName)
        {
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] pair = line.Split('=', 2);
                string value = pair.Length == 2 ? pair[1].Trim() : null;
                switch (pair[0].Trim().ToLowerInvariant())
                {
                    case "connections": Connections = value; break;
                    case "appname": AppName = value; break;
                    case "level": Level = Enum.Parse<Level>(value, true); break;
                    case "enabled": Enabled = bool.Parse(value); break;
                }
            }
        }

        internal void Write(string session, Level level, string title)
        {
            if (!Enabled || level < Level)
                return;
            // The real library sends binary packets to files and pipes; this stub writes each
            // entry as one tab-separated text line.
            string entry = $"{DateTime.Now:O}\t{AppName}\t{session}\t{level}\t{title}\n";
            foreach (Match connection in Regex.Matches(Connections ?? "", @"(\w+)\(([^)]*)\)"))
            {
                if (connection.Groups[1].Value == "file")
                    File.AppendAllText(Regex.Match(connection.Groups[2].Value, @"filename=""?([^"",]*)").Groups[1].Value, entry);
                else if (connection.Groups[1].Value == "pipe")
                    WritePipe(entry);
            }
        }

        // With no reader, the entry is dropped and the next one connects again.
        void WritePipe(string entry)
        {
            try
            {
                if (_pipe == null)
                {
                    _pipe = new NamedPipeClientStream(".", "smartinspect", PipeDirection.Out);
                    _pipe.Connect(0);
                }
                _pipe.Write(Encoding.UTF8.GetBytes(entry));
                _pipe.Flush();
            }
            catch (Exception e) when (e is IOException or TimeoutException)
            {
                _pipe.Dispose();
                _pipe = null;
            }
        }
    }

    public class Session(SmartInspect parent, string name)
    {
        public void LogMessage(string title) => parent.Write(name, Level.Message, title);
        public void LogWarning(string title) => parent.Write(name, Level.Warning, title);
        public void LogError(string title) => parent.Write(name, Level.Error, title);
        public void LogException(string title, Exception e) => parent.Write(name, Level.Error, $"{title}: {e}");
    }
}
