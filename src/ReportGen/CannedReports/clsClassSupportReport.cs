using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ReportGen.DataClasses;

namespace ReportGen.CannedReports
{
    /// <summary>
    /// Class support report: sorts the device's classes into supported, unsupported and
    /// unverified (not in the full list of class IDs) and writes one CSV file for each.
    /// </summary>
    public class clsClassSupportReport
    {
        #region Private Member Variables
        ReportGen _prog;
        #endregion

        #region Constructors
        public clsClassSupportReport(ReportGen prog)
        {
            _prog = prog;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the report's switches over the Options defaults, sorts the classes and writes the
        /// three lists
        /// </summary>
        public void Execute()
        {
            // -device <file> [-ids <file>] [-out <folder>]
            Options opt = new Options();
            opt.device_report = GetSwitch("device") ?? opt.device_report;
            opt.all_bmp_ids = GetSwitch("ids") ?? opt.all_bmp_ids;
            opt.class_support = GetSwitch("out") ?? opt.class_support;
            if (opt.device_report == null)
            {
                Exception ecmd = new Exception("Error: You must specify a device report with -device for ClassSupportReport.");
                throw ecmd;
            }

            clsSupportedClasses device = new clsSupportedClasses(opt.device_report);
            HashSet<string> allIds = new HashSet<string>(new clsSupportedClasses(opt.all_bmp_ids).Table
                                                             .Select(c => c.ClassId.ToLower()));
            List<clsSupportedClassItem> supported = new List<clsSupportedClassItem>();
            List<clsSupportedClassItem> unsupported = new List<clsSupportedClassItem>();
            List<clsSupportedClassItem> unverified = new List<clsSupportedClassItem>();
            foreach (clsSupportedClassItem c in device.Table)
            {
                if (!allIds.Contains(c.ClassId.ToLower()))
                    unverified.Add(c);
                else if (c.IsSupported)
                    supported.Add(c);
                else
                    unsupported.Add(c);
            }

            Directory.CreateDirectory(opt.class_support);
            WriteList(Path.Combine(opt.class_support, "Supported.csv"), supported);
            WriteList(Path.Combine(opt.class_support, "Unsupported.csv"), unsupported);
            WriteList(Path.Combine(opt.class_support, "Unverified.csv"), unverified);
            _prog.Log.WriteLine("Supported: " + supported.Count + ", Unsupported: " + unsupported.Count +
                                ", Unverified: " + unverified.Count, false);
            _prog.Log.WriteLine("Class support report written to " + opt.class_support, false);
        }

        /// <summary>
        /// Prints the report's switches. The log is not set up when help runs, so this only uses
        /// the console.
        /// </summary>
        public void DoHelpCommand()
        {
            Console.WriteLine("");
            Console.WriteLine("  ClassSupportReport options:");
            Console.WriteLine("  -device <file>        : Device class list (.csv or .xml).");
            Console.WriteLine("  -ids <file>           : (Optional) Full list of class IDs (.xml or .csv).");
            Console.WriteLine("                          Default: %BREWMP_TOOLSET%\\bin\\AllBMPIDs.xml");
            Console.WriteLine("  -out <folder>         : (Optional) Folder for Supported.csv, Unsupported.csv");
            Console.WriteLine("                          and Unverified.csv. Default: %USERPROFILE%\\ClsSupRpt");
        }
        #endregion

        #region Private Methods
        // Returns the first value of a switch, or null when it is missing or has no value
        private string GetSwitch(string name)
        {
            Array cParms;
            if (0 == _prog.CP.GetCommand(name, out cParms) && cParms.Length > 0)
                return cParms.GetValue(0).ToString();
            return null;
        }
        private void WriteList(string file, List<clsSupportedClassItem> classes)
        {
            TextWriter list = new StreamWriter(file);
            try
            {
                list.WriteLine("Name,ClassId,Family,SubFamily");
                foreach (clsSupportedClassItem c in classes)
                    list.WriteLine(String.Join(",", c.Name, c.ClassId, c.Family, c.SubFamily));
            }
            finally
            {
                list.Close();
            }
        }
        #endregion
    }
}
