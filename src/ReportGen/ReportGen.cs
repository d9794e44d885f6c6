/*
 * Command-line front end that turns arguments into a report run. Main builds the command parser
 * from the raw arguments, and Execute then merges ini file commands and handles help. Execute next
 * sets verbose and silent modes, opens the log and creates the shared command executor. It finally
 * dispatches each requested canned report, which is handed this object to read those settings. Any
 * exception from Execute prints its message followed by the full help text, and the log is closed
 * before exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using WelvoFen;
using ReportGen.CannedReports;
using ReportGen.DataClasses;
using System.IO;
using System.Text.RegularExpressions;


namespace ReportGen
{
    public class ReportGen
    {
        #region Private Member Variables
        /// <summary>
        /// Created in Execute after the log because it is given the log, so it is null until then.
        /// </summary>
        clsCLExec _cl;
        clsCmdParser _cp;
        clsLog _log;
        string _logFile;
        /// <summary>
        /// Set from -silent/-s and -verbose/-v; silent wins because setting it clears verbose.
        /// </summary>
        bool _bSilent;
        bool _bVerbose;
        #endregion

        #region Main Entry Point
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        /// 
        static void Main(string[] args)
        {
            // The constructor only splits arguments into commands, and all checks and work happen
            // in Execute inside the try below.
            ReportGen prog = new ReportGen(args);

            try
            {
                prog.Execute();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine("");                
                // An empty parameter array makes DoHelpCommand print every section.
                prog.DoHelpCommand(new String[0]);
            }
            // Log is still null when Execute failed before reaching the log setup, for example on
            // a bad -ini file.
            if (prog.Log != null)
                prog.Log.CloseLog();
        }
        #endregion

        #region Constructors
        public ReportGen(string[] args)
        {
            _cp = new clsCmdParser(ref args);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Exposes Command Line Exec Interface
        /// </summary>
        public clsCLExec CL
        {
            get { return _cl; }
        }
        /// <summary>
        /// Exposes the Command Line Parser
        /// </summary>
        public clsCmdParser CP
        {
            get { return _cp; }
        }
        /// <summary>
        /// Exposes log
        /// </summary>
        public clsLog Log
        {
            get { return _log; }
        }
        /// <summary>
        /// Enables controlling silent mode
        /// </summary>
        public bool SilentMode
        {
            get { return _bSilent; }
            set
            {
                // Only turning silent on changes verbose, and turning it off later leaves verbose
                // false.
                if (value)  // Turn off verbose mode when in silent mode
                    VerboseMode = false;
                _bSilent = value;
            }
        }
        /// <summary>
        /// Enables controlling verbose mode
        /// </summary>
        public bool VerboseMode
        {
            get { return _bVerbose; }
            set { _bVerbose = value; }
        }
        /// <summary>
        /// Returns log file string
        /// </summary>
        public string LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Executes the command in the command line
        /// </summary>
        public void Execute()
        {
            // Reused for each lookup, and GetCommand sets it to null when the command is absent.
            Array cParms;

            // Execute ini command first since command line values should override ini values
            if (0 == this.CP.GetCommand("ini", out cParms))
                this.DoIniCommand(cParms);

            // Do help first, so nothing else is executed
            if (0 == this.CP.GetCommand("help", out cParms) ||
                0 == this.CP.GetCommand("h", out cParms))
            {
                this.DoHelpCommand(cParms);
                return;
            }

            // Execute remaining commands
            if (0 == this.CP.GetCommand("verbose", out cParms) ||
                0 == this.CP.GetCommand("v", out cParms))
            {
                this.VerboseMode = true;
            }
            if (0 == this.CP.GetCommand("silent", out cParms) ||
                0 == this.CP.GetCommand("s", out cParms))
            {
                // Checked after verbose so that -s with -v ends in silent mode, as the help text
                // states.
                this.SilentMode = true;
            }
            if (0 == this.CP.GetCommand("log", out cParms))
            {
                // -log <file> [append]
                bool append = false;
                if (cParms.Length > 0)
                {
                    FileInfo logFile = new FileInfo(cParms.GetValue(0).ToString());
                    // The folder is created first so the StreamWriter in clsLog can create the
                    // file.
                    if (logFile.Directory.Exists == false)
                        System.IO.Directory.CreateDirectory(logFile.DirectoryName);
                    if (cParms.Length > 1)
                    {
                        // Append is on only when the second argument reads "append" in any case,
                        // ignoring surrounding spaces; any other word overwrites the file.
                        append = ("append" == cParms.GetValue(1).ToString().Trim().ToLower());
                    }
                    // A file log starts non-silent even when -s was given, since this clsLog
                    // constructor takes no silent flag.
                    this._log = new clsLog(logFile.FullName, append, VerboseMode);
                }
                else
                {
                    Exception ecmd = new Exception("Error: You must specify an output file for -log command.");
                    throw ecmd;
                }
            }
            else
            {
                // Without -log, messages go to the console only, filtered by the modes set above.
                this._log = new clsLog(SilentMode, VerboseMode);
            }

            // Must follow the log setup so the executor gets the log chosen above.
            this._cl = new clsCLExec(Log);

            // -report <ReportName>
            if (0 == this.CP.GetCommand("report", out cParms))
            {
                // Names match case-sensitively, and both reports may be given: CertificationReport
                // runs before ClassSupportReport. A list naming neither runs nothing and raises no
                // error.
                ArrayList reports = new System.Collections.ArrayList(cParms);
                if (reports.Count == 0)
                {
                    Exception ecmd = new Exception("Error: You must specify a report for -report command.");
                    throw ecmd;
                }
                if (reports.Contains("CertificationReport"))
                {
                    clsCertificationReport r = new clsCertificationReport(this);
                    r.Execute();
                }
                if (reports.Contains("ClassSupportReport"))
                {
                    clsClassSupportReport r = new clsClassSupportReport(this);
                    r.Execute();
                }
            }
            else
            {
                // Every run needs -report unless help was requested, because the help branch
                // returns earlier.
                Exception ecmd = new Exception("Error: You must specify a -report command.");
                throw ecmd;
            }
        }
        #endregion

        #region Private Methods
        // Process "-ini" command, import ini commands 
        private void DoIniCommand(Array parms)
        {
            // Only the first parameter is used as the ini path, and any further ones are ignored.
            if (parms.Length > 0)
            {
                clsIniParser ini;
                try
                {
                    ini = new clsIniParser(parms.GetValue(0).ToString());
                }
                catch (Exception e)
                {
                    // Errors such as the FileNotFoundException from clsIniParser or a duplicate
                    // key are rethrown with a -ini prefix for Main to print.
                    Exception eini = new Exception("Error: [-ini] " + e.Message);
                    throw eini;
                }
                // The command line was parsed in the constructor, and AddCommand discards a
                // command that already exists. A command given on both the command line and in the
                // ini therefore keeps its command-line parameters.
                this.ImportIniCommands(ref ini, ref this._cp);
            }
            else
            {
                Exception ecmd = new Exception("Error: No INI file specified for -ini command.");
                throw ecmd;
            }
        }
        // Process "-help" command
        private void DoHelpCommand(Array parms)
        {
            // A section prints when no parameter was given, or when its command name in long or
            // short form is among the parameters. For example, "reportgen -help log" prints the
            // usage line and the -log section.
            ArrayList lstParms = new ArrayList(parms);

            Console.WriteLine("Usage: reportgen -report <report> [option]...");
            Console.WriteLine("");
            if (lstParms.Count == 0 ||
                lstParms.Contains("help") ||
                lstParms.Contains("h"))
            {
                Console.WriteLine("  -help or -h [command] : Displays utility help in the command window.");
                Console.WriteLine("                          Note: Nothing else will be performed.");
            }
            if (lstParms.Count == 0 ||
                lstParms.Contains("verbose") ||
                lstParms.Contains("v"))
            {
                Console.WriteLine("  -v or -verbose        : (Optional) Enables verbose messages from the");
                Console.WriteLine("                          project creation process.");
            }
            if (lstParms.Count == 0 ||
                lstParms.Contains("silent") ||
                lstParms.Contains("s"))
            {
                Console.WriteLine("                          Note: if -v and -s are used at the same time -s");
                Console.WriteLine("                          overrides -v.");
            }
            if (lstParms.Count == 0 ||
                lstParms.Contains("log"))
            {
                Console.WriteLine("  -log <file> [append]  : (Optional) Write all status messages, errors, etc.");
                Console.WriteLine("                          to a log file where <file> is the full path to the");
                Console.WriteLine("                          file where logging output is to be stored.");
                Console.WriteLine("                          Note: Specify 'append' if the logging output from");
                Console.WriteLine("                          previous runs is to be preserved.");
            }
            if (lstParms.Count == 0 ||
                lstParms.Contains("ini"))
            {
                Console.WriteLine("  -ini <file>           : (Optional) Allows for the specification of an ini");
                Console.WriteLine("                          file which contains commands to be passed to");
                Console.WriteLine("                          reportgen where <file> is the full path to the");
                Console.WriteLine("                          ini file to be used.");
            }
            if (lstParms.Count == 0 ||
                lstParms.Contains("report"))
            {
                Console.WriteLine("  -report <report>      : Report for reportgen to generate. Where <report> is");
                Console.WriteLine("                          one of the following:");
                Console.WriteLine("  CertificationReport - BL1/BL2 Certification report.");
                Console.WriteLine("  ClassSupportReport  - List supported, unsupported, and unverified classes.");
            }

            // Provide additional help if reportgen is supplied a report
            if (lstParms.Count > 0 && lstParms.Contains("CertificationReport"))
            {
                // Report help needs this object, just like a report run.
                clsCertificationReport r = new clsCertificationReport(this);
                r.DoHelpCommand();
            }
            if (lstParms.Count > 0 && lstParms.Contains("ClassSupportReport"))
            {
                clsClassSupportReport r = new clsClassSupportReport(this);
                r.DoHelpCommand();
            }
        }
        // Imports command line parameters from an ini file
        private void ImportIniCommands(ref clsIniParser ip, ref clsCmdParser cp)
        {
            // Parse command line again by treating commands we read from ini file
            // as a command line using same commandline parser class
            // This makes our "-ini" logic very simple
            RegexOptions options = RegexOptions.None;
            // A token is either a double-quoted run, with its quotes dropped and ending at the
            // first quote not preceded by a backslash, or a run of word characters; everything
            // else is skipped. For example, "c:\logs\run.log" append yields c:\logs\run.log and
            // append, while an unquoted c:\logs\run.log yields c, logs, run and log.
            Regex regex = new Regex(@"((""((?<token>.*?)(?<!\\)"")|(?<token>[\w]+))(\s)*)", options);
            // Only keys of the REPORTGEN section are read, matched case-sensitively, and each key
            // becomes a command name; report=CertificationReport adds -report CertificationReport.
            foreach (string key in ip.GetKeys("REPORTGEN"))
            {
                string value = ip.Get("REPORTGEN", key);
                // A key with no value gets a null value from Get, and Matches then throws, which
                // ends the run through the handler in Main.
                List<string> tokens = (from m in regex.Matches(value).Cast<Match>()
                                       where m.Groups["token"].Success
                                       select m.Groups["token"].Value).ToList();
                cp.AddCommand(key, tokens.ToArray());
            }
        }
        #endregion
    }
}
