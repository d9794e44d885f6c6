/*
 * Flattens a PLR XML file into a list of rows, one per test case, each copying the attributes of
 * every level above it. The clsPLR constructor does all the work. It walks the class, option,
 * feature, subfeature, method and testcase levels, re-parsing each element's inner XML as a
 * separate document, and appends a clsPLRItem to Table for each test case reached. A
 * case-insensitive cache of test module names makes differently cased spellings of one module
 * resolve to the first spelling seen. A missing attribute at any level aborts the load through
 * GetAttribute.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;

//This tool is going to extract following fields from PLR:
//        1. Class Name
//        2. Family
//        3. Sub Family
//        4. Option
//        5. Feature
//        6. Test Module
//        7. Sub Feature
//        8. Method
//        9. Test case 
namespace ReportGen.DataClasses
{
    /// <summary>
    /// Holds one flattened row, and every field starts as an empty string rather than null.
    /// </summary>
    public class clsPLRItem
    {
        #region Private Member Variables
        private string _classid;
        private string _class;
        private string _family;
        private string _subfamily;
        private string _option;
        private string _feature;
        private string _testmodule;
        private string _subfeature;
        private string _method;
        private string _testcase;
        #endregion

        #region Constructor
        public clsPLRItem()
        {
            _classid = "";
            _class = "";
            _family = "";
            _subfamily = "";
            _option = "";
            _feature = "";
            _testmodule = "";
            _subfeature = "";
            _method = "";
            _testcase = "";
        }
        #endregion

        #region Public Properties
        public string ClassId
        {
            get { return _classid; }
            set { _classid = value; }
        }
        public string Class
        {
            get { return _class; }
            set { _class = value; }
        }
        public string Family
        {
            get { return _family; }
            set { _family = value; }
        }
        public string SubFamily
        {
            get { return _subfamily; }
            set { _subfamily = value; }
        }
        public string Option
        {
            get { return _option; }
            set { _option = value; }
        }
        public string Feature
        {
            get { return _feature; }
            set { _feature = value; }
        }
        public string TestModule
        {
            get { return _testmodule; }
            set { _testmodule = value; }
        }
        public string SubFeature
        {
            get { return _subfeature; }
            set { _subfeature = value; }
        }
        public string Method
        {
            get { return _method; }
            set { _method = value; }
        }
        public string TestCase
        {
            get { return _testcase; }
            set { _testcase = value; }
        }
        #endregion
    }

    public class clsPLR
    {
        #region Private Member Variables
        private string _name;
        private List<clsPLRItem> _data;
        /// <summary>
        /// Maps a lowercased test module name to the spelling first encountered, and lasts for one
        /// file.
        /// </summary>
        private Hashtable _testmodules;
        #endregion

        #region Constructor
        public clsPLR(string sourceFile)
        {
            _data = new List<clsPLRItem>();
            _testmodules = new Hashtable();
            XmlDocument plr = new XmlDocument();
            // Load throws on a missing or malformed file, so the constructor fails before any rows
            // exist.
            plr.Load(sourceFile);

            // Get PLR Attributes from the root element, whatever declaration or comments come first
            XmlNode PLRelement = plr.DocumentElement;
            // The root must carry a name attribute, or GetAttribute throws.
            _name = GetAttribute(PLRelement, "name");

            // Classes are found from the document root, so rows come only when the root is PLR
            // with a classes child. A different root yields an empty Table rather than an error.
            XmlNodeList plrClasses = plr.SelectNodes("/PLR/classes/class");
            // If we have classes then pull important information
            foreach (XmlNode plrClass in plrClasses)
            {
                string classid = GetAttribute(plrClass, "id");
                string classname = GetAttribute(plrClass, "name");
                string family = GetAttribute(plrClass, "family");
                string subfamily = GetAttribute(plrClass, "subfamily");

                XmlDocument xmlOptions = new XmlDocument();
                // The class element's inner XML is loaded as its own document, so it must form a
                // single root element, and that root must be options for any option to match. For
                // example, a class containing <options><option name="A">…</option></options>
                // yields option A. A class with no child content makes LoadXml throw for lack of a
                // root. The same rule holds at each deeper level.
                xmlOptions.LoadXml(plrClass.InnerXml);
                XmlNodeList options = xmlOptions.SelectNodes("/options/option");
                foreach (XmlNode option in options)
                {
                    string optionname = GetAttribute(option, "name");

                    XmlDocument xmlFeatures = new XmlDocument();
                    xmlFeatures.LoadXml(option.InnerXml);
                    XmlNodeList features = xmlFeatures.SelectNodes("/features/feature");
                    foreach (XmlNode feature in features)
                    {
                        string featurename = GetAttribute(feature, "value");
                        string testmodule = GetAttribute(feature, "testModule");
                        string resolvedmodule;

                        // It is possible that PLR has entry like (env.cfg, =, path to env.cfg)". Since there are many
                        // such entries and Report Generator doesnt really need that info, we are dropping it at
                        // Hashtable of reslved names.
                        try
                        {
                            // On a first sighting the indexer returns null and ToString throws, so
                            // the catch stores this spelling. Later features with the same name in
                            // any case reuse it, so "BT_Mod" then "bt_mod" both resolve to
                            // "BT_Mod".
                            resolvedmodule = _testmodules[testmodule.ToLower()].ToString();
                        }
                        catch
                        {
                            resolvedmodule = testmodule;
                            _testmodules.Add(testmodule.ToLower(), testmodule);
                        }

                        XmlDocument xmlSubFeatures = new XmlDocument();
                        xmlSubFeatures.LoadXml(feature.InnerXml);
                        XmlNodeList subfeatures = xmlSubFeatures.SelectNodes("/subfeatures/subfeature");
                        foreach (XmlNode subfeature in subfeatures)
                        {
                            string subfeaturename = GetAttribute(subfeature, "name");

                            XmlDocument xmlMethods = new XmlDocument();
                            xmlMethods.LoadXml(subfeature.InnerXml);
                            XmlNodeList methods = xmlMethods.SelectNodes("/methods/method");
                            foreach (XmlNode method in methods)
                            {
                                string methodname = GetAttribute(method, "name");

                                XmlDocument xmlTestCases = new XmlDocument();
                                xmlTestCases.LoadXml(method.InnerXml);
                                XmlNodeList testcases = xmlTestCases.SelectNodes("/testcases/testcase");
                                // Rows are created only at this innermost level, so a method,
                                // subfeature, feature, option or class with no test cases adds
                                // nothing to Table.
                                foreach (XmlNode testcase in testcases)
                                {
                                    string testcasename = GetAttribute(testcase, "name");
                                    clsPLRItem plrI = new clsPLRItem();
                                    plrI.ClassId = classid;
                                    plrI.Class = classname;
                                    plrI.Family = family;
                                    plrI.SubFamily = subfamily;
                                    plrI.Option = optionname;
                                    plrI.Feature = featurename;
                                    plrI.TestModule = resolvedmodule;
                                    plrI.SubFeature = subfeaturename;
                                    plrI.Method = methodname;
                                    plrI.TestCase = testcasename;
                                    // Table returns the list held in _data, so rows accumulate in
                                    // document order, classes first and test cases last.
                                    Table.Add(plrI);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Public Properties
        public string Name
        {
            get { return _name; }
        }
        public List<clsPLRItem> Table
        {
            get { return _data; }
        }
        #endregion

        #region Generic Utilities
        /// <summary>
        /// A missing attribute makes GetNamedItem return null and the Value access throw. The new
        /// exception keeps that one as its inner exception and names the element and attribute in
        /// its message.
        /// </summary>
        private string GetAttribute(XmlNode node, string name)
        {
            string retString = "";

            try
            {
                retString = node.Attributes.GetNamedItem(name).Value;
            }
            catch (Exception e)
            {
                Exception eclass = new Exception("Error: PLR XML node '" + node.Name + "' is missing '" + name + "' attribute.", e);
                throw eclass;
            }
            return (retString);
        }
        #endregion
    }
}
