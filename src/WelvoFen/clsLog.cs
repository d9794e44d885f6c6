/*
 * Writes status messages to the console and, when a file is open, to the log file as well. Silent
 * and verbose flags set at construction filter what is written. WriteLine stamps each message with
 * the current local time and skips blank ones, while Write passes text through unchanged. CloseLog
 * flushes and releases the file and is also run by the finalizer.
 */
using System;
using System.IO;

namespace WelvoFen
{
    public class clsLog
    {
        #region Data Members
        private bool silent;
        private bool verbose;
        private string logfilename;
        private TextWriter logfile;
        #endregion

        #region Constructor\Destructor
        ~clsLog()
        {
            CloseLog();
        }
        #endregion

        #region Constructors
        public clsLog(bool bIsSilentMode, bool bIsVerboseMode)
        {
            silent = bIsSilentMode;
            verbose = bIsVerboseMode;
        }
        /// <summary>
        /// A file log starts non-silent whatever silent mode the caller uses, and the verbose flag
        /// still applies.
        /// </summary>
        public clsLog(string filename, bool bAppend, bool bIsVerboseMode)
        {
            // Open log object in default non-silent mode.
            silent = false;
            verbose = bIsVerboseMode;
            OpenLog(filename, bAppend);
        }
        #endregion
        #region Public Methods
        public void OpenLog(string filename, bool bAppend)
        {
            logfilename = filename;
            // Open file, create if file doesn't exist
            try
            {
                logfile = new StreamWriter(filename, bAppend);
            }
            catch (Exception e)
            {
                Exception m = new Exception("ERROR: [" + e.Message + "] Cannot open " + filename);
                throw m;
            }
        }
        /// <summary>
        /// Exceptions are swallowed, so calling it with no file open, or a second time, just leaves
        /// logfile null.
        /// </summary>
        public void CloseLog()
        {
            try
            {
                logfile.Flush();
                logfile.Close();
            }
            catch { }
            logfile = null;
        }

        public void WriteLine(string sMsg, bool bIsVerboseMsg)
        {
            DateTime d = DateTime.Now;
            // Blank messages are dropped first. A silent log then drops everything, and a verbose
            // message needs verbose mode.
            if ((sMsg == null) || ("" == sMsg.Trim()))
                return;
            if (silent)
                return;
            if (!verbose)
            {
                if (bIsVerboseMsg)
                    return;
            }
            // The timestamp format follows the current culture's date and time pattern.
            sMsg = d.ToString() + " " + sMsg;
            Console.WriteLine(sMsg);
            if (logfile != null)
                logfile.WriteLine(sMsg);
        }

        /// <summary>
        /// Unlike WriteLine it adds no timestamp and no blank check, so a line can be built up in
        /// pieces.
        /// </summary>
        public void Write(string sMsg, bool bIsVerboseMsg)
        {
            if (silent)
                return;
            if (!verbose)
            {
                if (bIsVerboseMsg)
                    return;
            }
            Console.Write(sMsg);
            if (logfile != null)
                logfile.Write(sMsg);
        }
        #endregion
    }
}
