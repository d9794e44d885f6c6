/*
 * Gathers test results from nightly text logs and automated XML logs into two lists. Table holds
 * one clsTestResultItem per test, and SummaryTable holds one clsTestResultSummaryItem per suite. A
 * constructor stores the shared clsPLR, registers the accepted extensions, then imports a single
 * file or a directory tree. Import dispatches on extension to LoadFromLog or LoadFromXML. Both
 * loaders pass the clsPLR to every item and map suite names through FixSuite to a test module
 * listed in the clsPLR table. A suite that ends without a summary, or an XML log that fails to
 * load, still yields a summary entry carrying one crash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;

namespace ReportGen.DataClasses
{
	/// <summary>
	/// A test result object of both the Log summary block and the results
	/// </summary>
	public class clsTestResults
	{
		#region Fields (2) 

		private List<clsTestResultItem> _data = new List<clsTestResultItem>();
        private List<clsTestResultSummaryItem> _summarydata = new List<clsTestResultSummaryItem>();
        

		#endregion Fields 

		#region Constructors (2) 

        private Hashtable supportedTypes;
        /// <summary>
        /// Holds the reference passed to the constructor; FixSuite uses it, and it is handed to
        /// each clsTestResultItem.
        /// </summary>
        private clsPLR PLR;

        public clsTestResults(DirectoryInfo sourceDir, ref clsPLR plr, bool doDeepSearch)
        {
            this.PLR = plr;
            // Must run before Import, because the directory import looks extensions up in
            // supportedTypes and would throw on a null table.
            this.AddSupportedFileTypes();
            this.Import(sourceDir, doDeepSearch);
        }

        public clsTestResults(String sourceFile, ref clsPLR plr)
        {
            this.PLR = plr;
            this.AddSupportedFileTypes();
            this.Import(sourceFile);
        }

		#endregion Constructors 

		#region Properties (2) 

        /// <summary>
        /// Aggregate table object of the test results
        /// </summary>
		public List<clsTestResultItem> Table
		{
			get { return this._data; }
		}

        /// <summary>
        /// The full results including summary fields and the module tested
        /// </summary>
        public List<clsTestResultSummaryItem> SummaryTable
        {
            get { return this._summarydata; }
        }


		#endregion Properties 

		#region Methods (6) 

		#region Public (2) 

		public void Import(DirectoryInfo sourceDir, bool doDeepSearch)
		{

            // Subdirectories are imported depth first, before this directory's own files, and only
            // when doDeepSearch is true.
            DirectoryInfo[] dirs = sourceDir.GetDirectories();
            if (doDeepSearch && dirs!=null)
            {
                foreach (DirectoryInfo dir in dirs)
                {
                    this.Import(dir, doDeepSearch);
                }
            }

            FileInfo[] files = sourceDir.GetFiles();
            if (files!=null)
            {
                foreach (FileInfo file in files)
                {
                    // Only .xml and .log files, in any letter case, are imported; others are
                    // skipped silently. An exception from any one file ends the whole import but
                    // keeps the results already added.
                    if (this.supportedTypes.ContainsKey(file.Extension.ToLower()))
                    {
                        this.Import(file.FullName);
                    }
                }
            }
		}

        public void Import(String sourceFile)
        {
            FileInfo source = new FileInfo(sourceFile);
            if (source.Exists)
            {
                switch (source.Extension.ToLower())
                {
                    case ".log":
                        this.LoadFromLog(source);
                        break;
                    case ".xml":
                        this.LoadFromXML(source);
                        break;
                    default:
                        Exception ex = new Exception("Error: File format '" + source.Extension + "' is not supported.");
                        throw ex;
                }
            }
            else
            {
                Exception ex = new Exception("Error: File '" + sourceFile + "' not found.");
                throw ex;
            }
        }

		#endregion Public 

		#region Private (4) 


        /// <summary>
        /// loads from the nightly log file
        /// </summary>
        private void LoadFromLog(FileInfo source)
        {
            // The using closes the file when a line fails to parse, too.
            using TextReader tr = new StreamReader(source.FullName);
            String line;

            uint counted = 0;
            uint passed = 0;
            uint failed = 0;
            bool completed = false;
            String suite = "";
            uint known = 0;
            DateTime stamp = DateTime.Now;

            while ((line = tr.ReadLine()) != null)
            {
                if (line.StartsWith("Suite:"))
                {
                    completed = false;
                    counted = 0;
                    String part = "";
                    String summaryPart = "";
                    bool startFound = false;
                    bool summaryStart = false;

                    // The suite name is the trimmed text after the first space of the Suite: line,
                    // mapped through FixSuite.
                    suite = FixSuite(line.Substring(line.IndexOf(' ')).Trim());

                    // This inner loop runs to end of file, so only the first Suite: line opens a
                    // suite; any later one is read as an ordinary line.
                    while ((line = tr.ReadLine()) != null)
                    {
                        if (line.StartsWith("Time:"))
                        {
                            // Expects "Time: <date> <time>" with single spaces. The two words are
                            // joined and parsed, and the stamp applies to every test and summary
                            // that follows.
                            String[] parts = line.Split(' ');
                            String pt = parts[1] + " " + parts[2];
                            stamp = Convert.ToDateTime(pt);
                        }
                        if (!startFound)
                        {
                            // A test block runs from a Test: line through the next Result: line;
                            // lines before Test: are not collected.
                            startFound = (line.StartsWith("Test:") ? true : false);
                        }
                        if (startFound)
                        {
                            part += line + "\n";
                        }

                        if (line.StartsWith("Result:"))
                        {
                            // The block text, including its Result: line, goes to the item. The
                            // running tallies are then updated and the buffer is cleared for the
                            // next test.
                            clsTestResultItem newItem = new clsTestResultItem(ref this.PLR, suite, stamp, part);
                            this.Table.Add(newItem);
                            if (newItem.IsKnown) known++;
                            if (newItem.Result == TestResult.Pass) passed++;
                            if (newItem.Result == TestResult.Fail) failed++;
                            counted++;
                            startFound = false;
                            part = "";
                        }

                        // This is compared against the FixSuite name, so the summary header must
                        // use the mapped module name. For suite Foo, the lines "Foo Result
                        // Summary:", "Foo # Tests: 10" and "Foo # Pass: 8" are gathered. The first
                        // following line that does not start with Foo closes the block, giving
                        // Total 10 and Passed 8.
                        if (line.Trim() == suite + " Result Summary:")
                        {
                            summaryStart = true;
                        }
                        if (summaryStart)
                        {
                            if (line.StartsWith(suite))
                            {
                                summaryPart += line + "\n";
                            }
                        }
                        if (summaryStart)
                        {
                            if (!line.StartsWith(suite))
                            {
                                //// Summary details gathered. Saved to summary list
                                completed = true;
                                clsTestResultSummaryItem newSumItem = new clsTestResultSummaryItem(suite, stamp, known, counted, true, summaryPart);
                                this.SummaryTable.Add(newSumItem);
                                summaryPart = "";
                                summaryStart = false;
                            }
                        }
                    }
                }
            }
            tr.Close();
            // Reached when a Suite: line was seen but no summary block was closed, for example
            // when the log ended mid-suite or inside the summary. The entry records the tallied
            // passes, fails, known count and test count, with Total 0 and one crash.
            if ("" != suite)
            {
                if (!completed)
                {
                    //// Add summary detail indicating suite did not complete
                    clsTestResultSummaryItem newSumItem = new clsTestResultSummaryItem(suite, stamp, known, counted, false, "");
                    newSumItem.Crashed += 1;
                    newSumItem.Passed = passed;
                    newSumItem.Failed = failed;
                    this.SummaryTable.Add(newSumItem);
                }
            }
        }

        /// <summary>
        /// loads data from the XML (automated) test log
        /// </summary>
        private void LoadFromXML(FileInfo source)
        {
            String suite = "";
            uint count = 0;

            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(source.FullName);
            }
            catch 
            {
                // Any load failure ends here, not only malformed XML. The suite is taken from the
                // file name starting at its second underscore-separated term: "run_Foo_x.xml"
                // gives "Foo_x.xml" before FixSuite. The entry has one crash and all other counts
                // zero.
                String[] terms = source.Name.Split('_');
                // A name without an underscore is taken whole.
                suite = FixSuite(terms.Length > 1 ? source.Name.Substring(source.Name.IndexOf(terms[1])) : source.Name);
                clsTestResultSummaryItem newSumItem = new clsTestResultSummaryItem();
                newSumItem.Completed = false;
                newSumItem.Suite = suite;
                newSumItem.Crashed += 1;
                this.SummaryTable.Add(newSumItem);
                return;
            }


            foreach (System.Xml.XmlNode runLogNode in xDoc.GetElementsByTagName("TestRunLog"))
            {
                //// time stamp to record time suite completed
                DateTime stamp = DateTime.Now;

                System.Xml.XmlDocument xRunLog = new System.Xml.XmlDocument();
                xRunLog.XmlResolver = null;
                // Each TestRunLog's inner XML is parsed as its own document, so it must hold a
                // single root element or LoadXml throws.
                xRunLog.LoadXml(runLogNode.InnerXml);
                foreach (System.Xml.XmlNode suiteNode in xRunLog.GetElementsByTagName("TestSuite"))
                {
                    suite = FixSuite(suiteNode.Attributes.GetNamedItem("name").Value);
                    try
                    {
                        // A missing time attribute or an unparsable value falls back to the
                        // current time.
                        stamp = Convert.ToDateTime(suiteNode.Attributes.GetNamedItem("time").Value);
                    }
                    catch 
                    {
                        stamp = DateTime.Now;
                    }
                    count = 0;

                    // The paths are relative to the document root, so they select the single root
                    // TestSuite's functions, not suiteNode's.
                    System.Xml.XmlNodeList funcNodes = xRunLog.SelectNodes("TestSuite/TestFunction");
                    foreach (System.Xml.XmlNode funcNode in funcNodes)
                    {
                        clsTestResultItem newItem = new clsTestResultItem(ref this.PLR, suite, stamp, funcNode);
                        this.Table.Add(newItem);
                        count++;
                    }
                    // If the root has no TestSuiteStatus child, this is null and the summary
                    // constructor throws. The number of TestFunction nodes becomes the summary's
                    // Total.
                    System.Xml.XmlNode suiteStatusNode = xRunLog.SelectSingleNode("TestSuite/TestSuiteStatus");
                    clsTestResultSummaryItem newSumItem = new clsTestResultSummaryItem(suite, stamp, count, true, suiteStatusNode);
                    this.SummaryTable.Add(newSumItem);

                }
            }
        }

        private void AddSupportedFileTypes()
        {
            this.supportedTypes = new Hashtable();
            // Keys are lowercase with the leading dot, matching the lowercased extension that
            // Import looks up.
            this.supportedTypes.Add(".xml", ".xml");
            this.supportedTypes.Add(".log", ".log");
        }

        // find test modules in the path string
        private string FixSuite(string input)
        {
            string suite = input;
            // The input and the module names are matched in lowercase. When several modules match,
            // the first one found wins; with no match the input is returned unchanged.
            var SuiteNames = PLR.Table.Where(plr => input.ToLower().Contains(plr.TestModule.ToLower())).Select(plr => new { plr.TestModule }).Distinct();
            if( SuiteNames.Count() != 0 )
            {
                foreach(var names in SuiteNames)
                {
                    suite = names.TestModule;
                    break;
                }
            }
            return suite;
        }

		#endregion Private 

		#endregion Methods 
	}
}
