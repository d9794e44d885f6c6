/*
 * Builds the input paths for the canned reports. The ID list path goes under the BREWMP_TOOLSET
 * folder and the class support folder goes under the user profile.
 */
using System;

namespace ReportGen.CannedReports
{
    public class Options
    {
        public string device_report;
        public string class_support;
        public string all_bmp_ids;

        public Options()
        {
            // device_report stays null, and the other two fields are filled in just below from
            // environment variables.
            device_report = null;
            class_support = null;
            all_bmp_ids = null;
            try
            {
                // This is plain concatenation: with BREWMP_TOOLSET set to c:\tools, the result is
                // c:\tools\bin\AllBMPIDs.xml.
                all_bmp_ids = Environment.GetEnvironmentVariable("BREWMP_TOOLSET") + @"\bin\AllBMPIDs.xml";
                class_support = Environment.GetEnvironmentVariable("USERPROFILE") + @"\ClsSupRpt";
            }
            catch
            {
                Exception ew = new Exception("Error: Environment variable BREWMP_TOOLSET does not exist.");
                throw ew;
            }
        }
    }
}
