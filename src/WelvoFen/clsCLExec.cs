using System;

namespace WelvoFen
{
    /// <summary>
    /// Command line exec interface that ReportGen exposes through its CL property. It holds the
    /// run's log.
    /// </summary>
    public class clsCLExec
    {
        #region Data Members
        private clsLog log;
        #endregion

        #region Constructors
        public clsCLExec(clsLog log)
        {
            this.log = log;
        }
        #endregion
    }
}
