/*
 * Tests for the program's switch handling: help output, values from an ini file, the log file, and
 * verbosity. Each test builds a ReportGen through TestData.Run. Run captures the console, so the
 * assertions check both the printed text and the files a run leaves behind.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ReportGenTests
{
    public class ProgramTests
    {
        [Fact]
        public void HelpPrintsAllSectionsOrOnlyTheNamedOne()
        {
            // With no section name, help prints the general switches and every report's help.
            string all = TestData.Run("-help");
            Assert.Contains("-log <file> [append]", all);
            Assert.Contains("-ini <file>", all);
            Assert.Contains("ClassSupportReport  - List supported", all);

            // Naming a section limits help to that section, so the ini switch text is left out.
            string log = TestData.Run("-help", "log");
            Assert.Contains("-log <file> [append]", log);
            Assert.DoesNotContain("-ini <file>", log);
        }

        [Fact]
        public void IniSuppliesSwitchesAndCommandLineWins()
        {
            string dir = TestData.Write();
            // The ini file gives the report and all of its switches, and sends output to fromini.
            File.WriteAllText(dir + "/run.ini", "[REPORTGEN]\nreport=ClassSupportReport\n" +
                "device=\"" + dir + "/device.csv\"\nids=\"" + dir + "/ids.xml\"\nout=\"" + dir + "/fromini\"\n");

            // An -out switch on the command line replaces the ini's out value. Because of that,
            // the fromini folder must never be created.
            TestData.Run("-ini", dir + "/run.ini", "-out", dir + "/fromcmd");

            Assert.True(File.Exists(dir + "/fromcmd/Supported.csv"));
            Assert.False(Directory.Exists(dir + "/fromini"));
        }

        [Fact]
        public void LogWritesMessagesToFileAndAppendKeepsThem()
        {
            string dir = TestData.Write();
            string logFile = dir + "/logs/run.log";
            string[] args = { "-report", "ClassSupportReport", "-device", dir + "/device.csv",
                              "-ids", dir + "/ids.xml", "-out", dir + "/out", "-log", logFile };

            // The second run without append starts the log over, so the file still holds the
            // message only once. EndsWith lets through any text the log writes before the message.
            TestData.Run(args);
            TestData.Run(args);
            Assert.Single(File.ReadAllLines(logFile), l => l.EndsWith("Class support report written to " + dir + "/out"));

            // With append, the third run adds to what the second run left, which makes two
            // messages.
            TestData.Run(args.Concat(new[] { "append" }).ToArray());
            Assert.Equal(2, File.ReadAllLines(logFile).Count(l => l.Contains("Class support report written")));
        }

        [Fact]
        public void LogWithoutFileThrowsItsOwnMessage()
        {
            // A bare -log with no file after it fails with its own error before any report runs.
            Exception e = Assert.Throws<Exception>(() => TestData.Run("-report", "ClassSupportReport", "-log"));
            Assert.Equal("Error: You must specify an output file for -log command.", e.Message);
        }

        [Fact]
        public void VerboseAddsMessagesAndSilentWins()
        {
            string dir = TestData.Write();
            string[] args = { "-report", "CertificationReport", "-plr", dir + "/plr.xml",
                              "-results", dir + "/results", "-out", dir + "/cert.csv" };

            // By default the run prints the final message but not the verbose loading messages.
            string plain = TestData.Run(args);
            Assert.Contains("Certification report written to", plain);
            Assert.DoesNotContain("Loading PLR", plain);

            Assert.Contains("Loading PLR " + dir + "/plr.xml", TestData.Run(args.Concat(new[] { "-v" }).ToArray()));
            // -s silences all console output, even when -v is also given.
            Assert.Equal("", TestData.Run(args.Concat(new[] { "-v", "-s" }).ToArray()));
        }
    }
}
