/*
 * Tests for the canned reports and the result parsing under them. Each test works on a fresh
 * folder from TestData.Write. The expected counts follow from that data: bt_padradd passes both of
 * its cases in the nightly log, while bt_call's automated log fails one case and never runs the
 * other.
 */
using System;
using System.IO;
using System.Linq;
using ReportGen.DataClasses;
using Xunit;

namespace ReportGenTests
{
    public class ReportTests
    {
        [Fact]
        public void CertificationReportWritesSuiteAndOptionRows()
        {
            string dir = TestData.Write();

            TestData.Run("-report", "CertificationReport", "-plr", dir + "/plr.xml", "-results", dir + "/results",
                          "-map", dir + "/map.xml", "-out", dir + "/cert.csv");

            string[] lines = File.ReadAllLines(dir + "/cert.csv");
            // The file has seven lines: a header, two suite rows, a blank line, a second header,
            // and one row each for BL1 and BL2.
            Assert.Equal(7, lines.Length);
            Assert.Equal("Suite,Display Name,Source,Total,Passed,Failed,Known,Unsupported,Crashed,Completed", lines[0]);
            Assert.Contains(@"bt_padradd,Add Address Req,c:\kit\src\bt_padradd,2,2,0,2,0,0,True", lines);
            Assert.Contains(@"bt_call,Dial Req,c:\kit\src\bt_call,1,0,1,1,0,0,True", lines);
            // A blank line separates the suite table from the option table.
            Assert.Equal("", lines[3]);
            Assert.Equal("Option,Test Cases,Passed,Failed,Not Run,Result", lines[4]);
            // BL1 covers tc_add_1 and tc_add_2, and both pass, so it is Certified.
            Assert.Equal("BL1,2,2,0,0,Certified", lines[5]);
            // BL2 lists tc_dial_1, which fails, and tc_dial_2, which appears in no log. That gives
            // 0 passed, 1 failed and 1 not run, so the option is Not certified.
            Assert.Equal("BL2,2,0,1,1,Not certified", lines[6]);
        }

        [Fact]
        public void CertificationReportNeedsPlr()
        {
            // The run stops on the missing -plr before it reads the results or writes any output.
            Exception e = Assert.Throws<Exception>(() => TestData.Run("-report", "CertificationReport", "-results", "x.log", "-out", "x.csv"));
            Assert.Equal("Error: You must specify a PLR file with -plr for CertificationReport.", e.Message);
        }

        [Fact]
        public void SummariesKeepTheLogTime()
        {
            string dir = TestData.Write();
            clsPLR plr = new clsPLR(dir + "/plr.xml");

            // The time for each suite's summary comes from its own log. The nightly log gives it
            // on a Time: line, and the automated log gives it as the TestSuite time attribute.
            clsTestResults results = new clsTestResults(new DirectoryInfo(dir + "/results"), ref plr, false);

            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), results.SummaryTable.Single(s => s.Suite == "bt_padradd").Stamp);
            Assert.Equal(new DateTime(2026, 12, 2, 9, 0, 0), results.SummaryTable.Single(s => s.Suite == "bt_call").Stamp);
        }

        [Fact]
        public void NightlyLogWithoutSummaryIsCrashed()
        {
            string dir = TestData.Write();
            // Replace matches case, so only the PASS result of tc_add_2 becomes Fail; tc_add_1
            // keeps Pass. The summary block is left out of the file.
            File.WriteAllText(dir + "/crashed.log", TestData.Log.Replace("PASS", "Fail"));
            clsPLR plr = new clsPLR(dir + "/plr.xml");

            clsTestResults results = new clsTestResults(dir + "/crashed.log", ref plr);

            // Without its summary block, the suite is counted as not completed and crashed once.
            // Its counts are still 1 passed and 1 failed.
            clsTestResultSummaryItem s = Assert.Single(results.SummaryTable);
            Assert.Equal("bt_padradd", s.Suite);
            Assert.False(s.Completed);
            Assert.Equal(1u, s.Crashed);
            Assert.Equal(1u, s.Passed);
            Assert.Equal(1u, s.Failed);
        }

        [Fact]
        public void ClassSupportReportSortsClasses()
        {
            string dir = TestData.Write();

            TestData.Run("-report", "ClassSupportReport", "-device", dir + "/device.csv", "-ids", dir + "/ids.xml", "-out", dir + "/out");

            // 0X0102 in ids.xml still matches 0x0102, because Execute lowercases both sides before
            // comparing.
            Assert.Equal(new[] { "Name,ClassId,Family,SubFamily", "CLSID_ADDRBOOK,0x0101,Contacts,AddrBook", "CLSID_CALL,0x0102,Calls,Dial" },
                         File.ReadAllLines(dir + "/out/Supported.csv"));
            // CLSID_OLD is in the ID list but the device marks it as not supported, so it lands
            // here instead of in Unverified.
            Assert.Equal(new[] { "Name,ClassId,Family,SubFamily", "CLSID_OLD,0x0103,Calls,Old" },
                         File.ReadAllLines(dir + "/out/Unsupported.csv"));
            // 0x0199 is not in ids.xml, so CLSID_NEW is unverified even though it is marked as
            // supported.
            Assert.Equal(new[] { "Name,ClassId,Family,SubFamily", "CLSID_NEW,0x0199,Misc,New" },
                         File.ReadAllLines(dir + "/out/Unverified.csv"));
        }

        [Fact]
        public void ClassSupportReportNeedsDevice()
        {
            // With no -device switch, Execute throws before it reads any file.
            Exception e = Assert.Throws<Exception>(() => TestData.Run("-report", "ClassSupportReport"));
            Assert.Equal("Error: You must specify a device report with -device for ClassSupportReport.", e.Message);
        }
    }
}
