/*
 * Builds a CSV certification report from a PLR file, test results and an optional module map.
 * Execute reads its switches first, then loads the PLR before the results, because the results
 * take the PLR by ref to mark each test as known. The file holds a summary row per suite, a blank
 * line, then one row per distinct PLR option. An option is certified when every one of its PLR
 * test cases has at least one passing run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ReportGen.DataClasses;

namespace ReportGen.CannedReports
{
    /// <summary>
    /// BL1/BL2 certification report: joins the PLR, the test results and an optional module map
    /// and writes a CSV file with a summary row per suite and a certification row per PLR option.
    /// </summary>
    public class clsCertificationReport
    {
        #region Private Member Variables
        /// <summary>
        /// Supplies the command parser (CP) and the log used by every method here.
        /// </summary>
        ReportGen _prog;
        #endregion

        #region Constructors
        public clsCertificationReport(ReportGen prog)
        {
            _prog = prog;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the report's switches, loads its inputs and writes the report file
        /// </summary>
        public void Execute()
        {
            Array cParms;
            // -plr <file> -results <path> [-deep] [-map <file>] -out <file>
            string plrFile = GetRequired("plr", "a PLR file with -plr");
            string results = GetRequired("results", "a test result file or folder with -results");
            string outFile = GetRequired("out", "an output file with -out");
            // -deep is a flag with no value, so only GetCommand returning 0 is checked and cParms
            // is ignored.
            bool deep = (0 == _prog.CP.GetCommand("deep", out cParms));

            _prog.Log.WriteLine("Loading PLR " + plrFile, true);
            clsPLR plr = new clsPLR(plrFile);

            clsModuleMap map = null;
            string mapFile = GetSwitch("map");
            if (mapFile != null)
            {
                _prog.Log.WriteLine("Loading module map " + mapFile, true);
                map = new clsModuleMap(mapFile);
            }

            _prog.Log.WriteLine("Loading test results " + results, true);
            clsTestResults tr;
            // An existing folder is read as a set of result files, including subfolders when -deep
            // is given; any other path is read as a single file.
            if (Directory.Exists(results))
                tr = new clsTestResults(new DirectoryInfo(results), ref plr, deep);
            else
                tr = new clsTestResults(results, ref plr);

            // The writer is opened before the try, so a failure to open outFile throws without
            // reaching finally; once it is open, Close runs even if writing a row fails.
            TextWriter report = new StreamWriter(outFile);
            try
            {
                report.WriteLine("Suite,Display Name,Source,Total,Passed,Failed,Known,Unsupported,Crashed,Completed");
                foreach (clsTestResultSummaryItem s in tr.SummaryTable)
                {
                    string displayName = null;
                    string source = null;
                    if (map != null)
                    {
                        // An XML map keys its folders by display name, a .pl map by module
                        displayName = map.GetDisplayName(s.Suite);
                        // For example, a suite whose map display name is "Y" looks up its source
                        // with GetMod("Y"); with no display name the suite name itself is the key.
                        source = map.GetMod(displayName != null ? displayName : s.Suite);
                    }
                    // A missing display name or source becomes an empty field, so every row keeps
                    // the header's ten columns.
                    report.WriteLine(String.Join(",", s.Suite, displayName ?? "", source ?? "",
                        s.Total, s.Passed, s.Failed, s.Known, s.Unsupported, s.Crashed, s.Completed));
                }

                report.WriteLine();
                report.WriteLine("Option,Test Cases,Passed,Failed,Not Run,Result");
                // Distinct gives one row per option, in the order each option first appears in the
                // PLR.
                foreach (string option in plr.Table.Select(p => p.Option).Distinct())
                {
                    int cases = 0, passed = 0, failed = 0;
                    foreach (clsPLRItem p in plr.Table.Where(p => p.Option == option))
                    {
                        // Runs match on suite equal to the PLR test module and the same test case;
                        // a case run several times contributes every result.
                        List<TestResult> runs = tr.Table.Where(t => t.Suite == p.TestModule && t.TestCase == p.TestCase)
                                                        .Select(t => t.Result).ToList();
                        cases++;
                        // A pass wins over a fail, so a case with one pass and one fail counts as
                        // passed. A case with no runs, or only Unknown results, counts as neither
                        // and lands in Not Run. For example, 4 cases with 2 passed and 1 failed
                        // give Not Run 1 and "Not certified".
                        if (runs.Contains(TestResult.Pass))
                            passed++;
                        else if (runs.Contains(TestResult.Fail))
                            failed++;
                    }
                    string result = (passed == cases ? "Certified" : "Not certified");
                    report.WriteLine(String.Join(",", option, cases, passed, failed, cases - passed - failed, result));
                    _prog.Log.WriteLine(option + ": " + passed + " of " + cases + " test cases passed - " + result, false);
                }
            }
            finally
            {
                report.Close();
            }
            _prog.Log.WriteLine("Certification report written to " + outFile, false);
        }

        /// <summary>
        /// Prints the report's switches. The log is not set up when help runs, so this only uses
        /// the console.
        /// </summary>
        public void DoHelpCommand()
        {
            Console.WriteLine("");
            Console.WriteLine("  CertificationReport options:");
            Console.WriteLine("  -plr <file>           : PLR XML file with the classes, options and test");
            Console.WriteLine("                          cases to certify.");
            Console.WriteLine("  -results <path>       : Test result file (.log or .xml) or a folder of them.");
            Console.WriteLine("  -deep                 : (Optional) Also read the subfolders of a -results");
            Console.WriteLine("                          folder.");
            Console.WriteLine("  -map <file>           : (Optional) Module map (.pl or .xml) giving each");
            Console.WriteLine("                          suite's display name and source folder.");
            Console.WriteLine("  -out <file>           : CSV file the report is written to.");
        }
        #endregion

        #region Private Methods
        // Returns the first value of a switch, or null when it is missing or has no value
        private string GetSwitch(string name)
        {
            Array cParms;
            // A return of 0 means the switch is present; a switch given without a value still
            // returns null, which GetRequired treats as missing.
            if (0 == _prog.CP.GetCommand(name, out cParms) && cParms.Length > 0)
                return cParms.GetValue(0).ToString();
            return null;
        }
        private string GetRequired(string name, string what)
        {
            string value = GetSwitch(name);
            if (value == null)
            {
                // The three required switches are read before any input is loaded, so this throws
                // before any file is opened.
                Exception ecmd = new Exception("Error: You must specify " + what + " for CertificationReport.");
                throw ecmd;
            }
            return value;
        }
        #endregion
    }
}
