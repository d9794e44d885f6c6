/*
 * Shared test data and a runner for the tests. Write puts a fixed set of inputs into a new folder:
 * a PLR, a nightly log and an automated log, a module map, a device class list and an ID list. Run
 * builds ReportGen from the given arguments and runs it the way Main does. It returns what was
 * printed to the console and always restores the console and closes the log.
 */
using System;
using System.IO;
using Xunit;

// The tests swap Console.Out, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportGenTests
{
    /// <summary>
    /// Writes small input files and runs the program the way Main does.
    /// </summary>
    static class TestData
    {
        /// <summary>
        /// The PLR has two options under one class. BL1 maps to bt_padradd with tc_add_1 and
        /// tc_add_2, and BL2 maps to bt_call with tc_dial_1 and tc_dial_2.
        /// </summary>
        public const string PLR = @"<?xml version=""1.0"" encoding=""utf-8""?>
<PLR name=""Handset PLR""><classes><class id=""0x0101"" name=""CLSID_ADDRBOOK"" family=""Contacts"" subfamily=""AddrBook""><options>
 <option name=""BL1""><features><feature value=""Address Book"" testModule=""bt_padradd""><subfeatures><subfeature name=""Add""><methods><method name=""Add"">
  <testcases><testcase name=""tc_add_1""/><testcase name=""tc_add_2""/></testcases></method></methods></subfeature></subfeatures></feature></features></option>
 <option name=""BL2""><features><feature value=""Calls"" testModule=""bt_call""><subfeatures><subfeature name=""Dial""><methods><method name=""Dial"">
  <testcases><testcase name=""tc_dial_1""/><testcase name=""tc_dial_2""/></testcases></method></methods></subfeature></subfeatures></feature></features></option>
</options></class></classes></PLR>";

        /// <summary>
        /// The second result is written as uppercase PASS so that the case-insensitive result
        /// parsing gets tested. The crash test also relies on it being the only uppercase PASS,
        /// when it turns that result into Fail.
        /// </summary>
        public const string Log = "Suite: c:\\kit\\mod\\bt_padradd\nTime: 2026-12-01 10:00:00\n" +
                                  "Test: tc_add_1\nResult: Pass\nTest: tc_add_2\nResult: PASS\n";
        /// <summary>
        /// This is the summary block for a completed suite. Leaving it out is what makes the crash
        /// test's suite count as crashed.
        /// </summary>
        public const string LogSummary = "bt_padradd Result Summary:\nbt_padradd # Tests: 2\nbt_padradd # Pass: 2\n" +
                                         "bt_padradd # Fail: 0\nbt_padradd # Unsupported: 0\nEnd of suite\n";

        // Paths start with neither '/' nor '-', and the module map's path is lowercase: the program
        // lowercases it before opening it.
        public static string Write()
        {
            // A new folder under the working directory for each call keeps the tests' files apart.
            string dir = "t_" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(dir + "/results");
            File.WriteAllText(dir + "/plr.xml", PLR);
            File.WriteAllText(dir + "/results/nightly.log", Log + LogSummary);
            // The automated log runs only tc_dial_1, and it fails. That leaves tc_dial_2 not run
            // for BL2.
            File.WriteAllText(dir + "/results/auto.xml", @"<?xml version=""1.0""?>
<TestRun><TestRunLog><TestSuite name=""bt_call"" time=""2026-12-02 09:00:00"">
 <TestFunction name=""tc_dial_1"" result=""fail""/><TestSuiteStatus passed=""0"" failed=""1"" known=""1"" unsupported=""0""/>
</TestSuite></TestRunLog></TestRun>");
            File.WriteAllText(dir + "/map.xml",
                @"<TestKit><TestModule DisplayName=""Add Address Req"" ModuleName=""bt_padradd"" Path=""c:/kit/mod/bt_padradd""/>" +
                @"<TestModule DisplayName=""Dial Req"" ModuleName=""bt_call"" Path=""c:\kit\mod\bt_call""/></TestKit>");
            // The class list has no header row. Of the four classes, CLSID_NEW uses an ID that
            // ids.xml does not contain.
            File.WriteAllText(dir + "/device.csv",
                "CLSID_ADDRBOOK,0x0101,Contacts,AddrBook,Active,AddrBook.h,,Primary,1\n" +
                "CLSID_CALL,0x0102,Calls,Dial,Active,Call.h,,Primary,1\n" +
                "CLSID_OLD,0x0103,Calls,Old,Deprecated,Old.h,,Secondary,0\n" +
                "CLSID_NEW,0x0199,Misc,New,Active,New.h,,Primary,1\n");
            // The second value uses an uppercase X so the test can check that ID matching ignores
            // case.
            File.WriteAllText(dir + "/ids.xml", @"<BMPIds>
 <BMPId name=""CLSID_ADDRBOOK"" value=""0x0101"" family=""Contacts"" subfamily=""AddrBook"" path=""yes""/>
 <BMPId name=""CLSID_CALL"" value=""0X0102"" family=""Calls"" subfamily=""Dial"" path=""yes""/>
 <BMPId name=""CLSID_OLD"" value=""0x0103"" family=""Calls"" subfamily=""Old"" path=""yes""/></BMPIds>");
            return dir;
        }

        // Runs the program and returns what it printed to the console
        public static string Run(params string[] args)
        {
            // Keep the real console so the finally block can put it back.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // The program is built before the try block, so it can be used in finally even when
            // Execute throws.
            ReportGen.ReportGen prog = new ReportGen.ReportGen(args);
            try
            {
                prog.Execute();
            }
            finally
            {
                // Log stays null on runs that never set it up, such as help. Closing it here, even
                // when Execute throws, lets a test read the log file and run again with the same
                // path.
                if (prog.Log != null)
                    prog.Log.CloseLog();
                // Putting the console back even after an exception keeps later tests and the test
                // runner writing to the real console.
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
