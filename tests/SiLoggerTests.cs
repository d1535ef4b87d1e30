/*
 * Tests the logger end to end by reading back what it writes to the default log file, a named
 * pipe, or a file named in a .sic configuration. Event handlers are attached once and record into
 * a shared list. xUnit builds a new instance for every test, so the instance constructor empties
 * that list and deletes the log file. The configuration test reruns the private setup through
 * reflection, then reruns it afterwards so later tests see the defaults again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using Xunit;

namespace SmartInspectLogging.Tests
{
    // One class, so that no two tests change SiLogger's settings side by side.
    public class SiLoggerTests
    {
        const string LogFile = @"Contoso Labs\PelreZa\Log Files/PelreZa.sil";
        static readonly List<string> Events = new List<string>();

        static SiLoggerTests()
        {
            SiLogger.OnLogMessage += (sender, e) => Events.Add("message " + e.Message);
            SiLogger.OnLogError += (sender, e) => Events.Add("error " + e.Message);
            SiLogger.OnLogException += (sender, e) => Events.Add($"exception {e.Title} {e.Ex.Message}");
        }

        public SiLoggerTests()
        {
            Events.Clear();
            File.Delete(LogFile);
        }

        // What the static constructor runs; the runtime runs that only once a process.
        static void SetupSi() => typeof(SiLogger).GetMethod("SetupSi", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        [Fact]
        public void LogsFormattedTextAtItsLevelAndRaisesItsEvent()
        {
            SiLogger.LogMessage("{0} {1}", "a", 1);
            SiLogger.LogWarning("{0}", "b");
            SiLogger.LogError("{0}", "c");

            string log = File.ReadAllText(LogFile);
            // After the timestamp the fields are app name, session, level and title, so this also
            // checks the default app name PelreZa and session Main.
            Assert.Contains("\tPelreZa\tMain\tMessage\ta 1\n", log);
            Assert.Contains("\tWarning\tb\n", log);
            Assert.Contains("\tError\tc\n", log);
            // A warning raises the message event, not the error event.
            Assert.Equal(new[] { "message a 1", "message b", "error c" }, Events);
            // The format refers to a second argument but only one is given, so a FormatException
            // is expected.
            Assert.Throws<FormatException>(() => SiLogger.LogMessage("{1}", "a"));
        }

        [Fact]
        public void LogExceptionKeepsTheTitleUnformatted()
        {
            SiLogger.LogException("{0}", new InvalidOperationException("failed"));

            // The title {0} stays literal, followed by ": " and the exception's ToString, which
            // for an exception never thrown is just its type and message.
            Assert.Contains("\tError\t{0}: System.InvalidOperationException: failed\n", File.ReadAllText(LogFile));
            Assert.Equal(new[] { "exception {0} failed" }, Events);
        }

        [Fact]
        public void LogMsgNoFmtWritesBracesAndRaisesNoEvent()
        {
            SiLogger.LogMsgNoFmt("{0}");

            Assert.Contains("\tMessage\t{0}\n", File.ReadAllText(LogFile));
            Assert.Empty(Events);
        }

        [Fact]
        public void PipeReaderReceivesEntriesOnceItListens()
        {
            // With no reader the zero-timeout connect fails and this entry is dropped, so the
            // first line read below must be the later one.
            SiLogger.LogMessage("no reader");
            using var reader = new NamedPipeServerStream("smartinspect", PipeDirection.In);
            SiLogger.LogMessage("reader");
            Assert.True(reader.WaitForConnectionAsync().Wait(5000));

            Assert.EndsWith("\tMessage\treader", new StreamReader(reader).ReadLine());
        }

        [Fact]
        public void SicFileReplacesTheDefaults()
        {
            string sicFile = @"Contoso Labs\PelreZa/SmartInspect.sic";
            File.WriteAllText(sicFile, "connections = file(filename=\"sic.log\")\nlevel = Warning\nenabled = true\n");
            File.Delete("sic.log");
            try
            {
                SetupSi();
                SiLogger.LogMessage("message");
                SiLogger.LogWarning("warning");

                string log = File.ReadAllText("sic.log");
                Assert.EndsWith("\tWarning\twarning\n", log);
                // Level Warning from the .sic file filters out Message, which comes before Warning
                // in the Level enum.
                Assert.DoesNotContain("message", log);
                Assert.False(File.Exists(LogFile));
            }
            finally
            {
                File.Delete(sicFile);
                SetupSi();
            }
        }
    }
}
