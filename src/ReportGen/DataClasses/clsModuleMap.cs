/*
 * Loads a map from module names to source directories, and from test names to directories. The
 * constructor picks the source by file extension: an XML test kit file or a Perl hash file. Both
 * importers feed AddMod and AddTest, which keep the first directory seen for a name and refresh
 * the counts. The XML importer also records a table from module name to display name. Callers then
 * look entries up by name with GetMod, GetTest and GetDisplayName, or walk modules by position
 * with GetModule.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace ReportGen.DataClasses
{
    class clsModuleMap
    {
        #region Data Members
        /// <summary>
        /// These mirror modMap.Count and testMap.Count and are refreshed after each successful
        /// insert.
        /// </summary>
        private int modCount;
        private int testCount;
        private Hashtable modMap = new Hashtable();
        private Hashtable displayName = new Hashtable();
        private Hashtable testMap = new Hashtable();
        #endregion

        #region Constructor
        /// <summary>
        /// The extension check ignores case because the path is lowercased first, and the lowered,
        /// trimmed path is the one opened. For example, " C:\Kit\Map.XML" loads "c:\kit\map.xml";
        /// any other extension throws.
        /// </summary>
        public clsModuleMap(string mapfile)
        {
            mapfile = mapfile.ToLower();
            mapfile = mapfile.Trim();
            if (mapfile.EndsWith(".pl"))
            {
                this.ImportPL(mapfile);
                return;
            }
            if (mapfile.EndsWith(".xml"))
            {
                this.ImportXML(mapfile);
                return;
            }

            Exception emapUnsupported = new Exception("Error: Unsupported file type");
            throw emapUnsupported;
        }
        #endregion

        #region Properties
        public int ModCount
        {
            get { return modCount; }
        }
        public int TestCount
        {
            get { return testCount; }
        }
        #endregion

        #region Public Methods
        // Import modlist from XML file
        //<TestModule 
        //        DisplayName="Add Address Req" 
        //        ModuleName="bt_padradd" 
        //        VerionNo="0" 
        //        MaxRetries="1" 
        //        Path="cd:\modeltest2send\testkit\mod\bt_padradd" />
        public void ImportXML(string mapfile)
        {
            XmlDocument xmlMap = new XmlDocument();
            xmlMap.Load(mapfile);

            // Only TestModule elements directly under a TestKit root are read. A missing
            // DisplayName, ModuleName or Path attribute ends the import, because the Value access
            // on the null result throws.
            XmlNodeList module = xmlMap.SelectNodes("/TestKit/TestModule");
            foreach (XmlNode n in module)
            {
                string displayName = n.Attributes.GetNamedItem("DisplayName").Value;
                string moduleName = n.Attributes.GetNamedItem("ModuleName").Value;
                string dir = n.Attributes.GetNamedItem("Path").Value;
                // Path must contain "/mod/" or "\mod\"; backslashes are turned to forward slashes
                // before the search. For example, "c:/kit/mod/bt_x" with ModuleName "bt_x" becomes
                // "c:\kit\src\bt_x".
                dir = dir.Replace('\\', '/');
                // A Path without "/mod/" makes IndexOf return -1 and Substring throw, which ends
                // the import.
                dir = dir.Substring(0, dir.IndexOf("/mod/"));
                dir = dir + "/src/" + moduleName;
                dir = dir.Replace('/', '\\');
                // The directory map is keyed by display name, while the display-name table on the
                // next line is keyed by module name. A repeated module name keeps its first
                // display name because the duplicate Add is discarded.
                this.AddMod(displayName, dir);
                try { this.displayName.Add(moduleName, displayName); }
                catch { }
            }

        }
        // Import modlist from Perl file
        public void ImportPL(string mapfile)
        {
            StreamReader reader = new StreamReader(mapfile);
            string[] splitter = { " => " };
            // These flags mark whether the current line lies inside the %ModToFilePath or the
            // %TestCaseToFilePath table. Lines outside both tables fall through every branch and
            // are ignored.
            bool bModePlace = false;
            bool bModeTest = false;

            try
            {
                do
                {
                    string strLine = reader.ReadLine();
                    if (strLine.StartsWith("#")) // skip commented lines
                    { }
                    else if (strLine.Contains("%ModToFilePath")) // beginning of ModToFilePath hash table
                        bModePlace = true;
                    else if (strLine.Contains("%TestCaseToFilePath")) // beginning of TestToFilePath hash table
                        bModeTest = true;
                    else if ((bModePlace) && (strLine.Contains(");"))) // end of hash table
                        bModePlace = false;
                    else if ((bModeTest) && (strLine.Contains(");"))) // end of hash table
                        bModeTest = false;
                    else if (bModePlace || bModeTest)
                    {
                        strLine = strLine.Trim();
                        string[] mapping = strLine.Split(splitter, 2, System.StringSplitOptions.None);
                        // Each side loses its first and last character. For a line such as "bt_x"
                        // => "c:\kit\mod\bt_x\bt_x.mod", the name becomes bt_x, and the right
                        // side, after its first character and trailing comma are cut, is
                        // c:\kit\mod\bt_x\bt_x.mod".
                        string name = mapping[0].Substring(1, mapping[0].Length - 2);
                        string dir = mapping[1].Substring(1, mapping[1].Length - 2);
                        // Cutting at the last backslash keeps the folder and drops the file name
                        // and any leftover quote, so the example gives c:\kit\mod\bt_x.
                        dir = dir.Substring(0, dir.LastIndexOf('\\'));
                        if (bModePlace)
                            this.AddMod(name, dir);
                        else
                            this.AddTest(name, dir);
                    }
                } while (reader.Peek() != -1);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                reader.Close();
            }
            return;
        }
        
        //This function extracts display name from module map
        public string GetDisplayName(string moduleName)
        {
            // Returns null for an unknown module name. ImportPL adds no display names, so modules
            // read from a Perl file have none.
            return (string)this.displayName[moduleName];
        }
        #endregion

        #region Private Methods
        // add entry into hashtable
        private void AddMod(string name, string dir)
        {
            try
            {
                // Hashtable.Add throws on a duplicate key and the catch discards it. The first
                // directory for a name therefore wins and the count is left unchanged.
                this.modMap.Add(name, dir);
                this.modCount = this.modMap.Count;
            }
            catch
            { }
        }
        // get directory of module 'name'
        public string GetMod(string name)
        {
            // Returns null for a name that was never added.
            return (string)this.modMap[name];
        }

        private void AddTest(string name, string dir)
        {
            try
            {
                this.testMap.Add(name, dir);
                this.testCount = this.testMap.Count;
            }
            catch
            { }
        }
        // get directory of test 'name'
        public string GetTest(string name)
        {
            return (string)this.testMap[name];
        }
        /// <summary>
        /// Walks the keys in Hashtable enumeration order, which is not insertion order, so an index
        /// picks an arbitrary module. An index outside 0 to ModCount-1 yields an empty string.
        /// </summary>
        public string GetModule(int index)
        {
            int i = 0;
            foreach (string key in this.modMap.Keys)
            {
                if (i == index)
                    return (key);
                i += 1;
            }
            return ("");
        }
        #endregion
    }
}
