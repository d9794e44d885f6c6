/*
 * Loads a list of supported-class records from a CSV or XML file into memory. clsSupportedClasses
 * picks a loader from the file extension. It then builds one clsSupportedClassItem per CSV line or
 * per BMPId element and appends each to Table in file order. Each item holds a name, class id,
 * family, subfamily, two state enums and a supported flag. The CSV path fills every field, while
 * the XML path leaves Header empty and both states Unknown. A missing file, an unknown extension
 * or a malformed record throws from the constructor, so no partly built object is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ReportGen.DataClasses 
{
    /// <summary>
    /// Supported classes information object. Holds a single object and its properties
    /// </summary>
	public class clsSupportedClassItem
	{
        #region Enums (2) 

        /// <summary>
        /// Unknown is what ToActiveState returns for any text other than active or deprecated, and
        /// it is what the XML constructor sets.
        /// </summary>
        public enum ActiveState
        {
            Unknown,
            Active,
            Deprecated
        }

        /// <summary>
        /// Unknown covers any text other than primary or secondary, and it is also the XML
        /// constructor's value.
        /// </summary>
        public enum PrimaryState
        {
            Unknown,
            Primary,
            Secondary
        }

        #endregion Enums 

        #region Fields (9) 

        private ActiveState _active;
        private string _classid;
        private string _family;
		private string _header;
        private bool _issupported;
        private string _name;
        private PrimaryState _primary;
        private string _subfamily;
        /// <summary>
        /// Holds the seventh CSV field; no property exposes it, and it is empty for XML items.
        /// </summary>
        private string _unknown;

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// called from a text (csv) file 
        /// </summary>
		public clsSupportedClassItem(String line)
		{
			// Every comma splits, so a line needs at least nine fields. With fewer, the indexing
			// below throws IndexOutOfRangeException, and any fields past the ninth are ignored.
			String[] parts = line.Split(',');

			Name = parts[0];
			ClassId = parts[1];
			Family = parts[2];
            SubFamily = parts[3];
            // Matching ignores case, so "Active" and "ACTIVE" both map to ActiveState.Active.
            Active = ToActiveState(parts[4]);
			Header = parts[5];
            _unknown = parts[6];
            Primary = ToPrimaryState(parts[7]);
            // The ninth field must be an integer in Int16 range. Any nonzero value is true and
            // zero is false, so "1" gives true and "0" gives false, while "yes" throws
            // FormatException.
            IsSupported = Convert.ToBoolean(Convert.ToInt16(parts[8]));
		}

        /// <summary>
        /// called from an XML node
        /// </summary>
		public clsSupportedClassItem(System.Xml.XmlNode node)
		{
			// GetNamedItem returns null for an absent attribute, so a node lacking name, value,
			// family, subfamily or path throws NullReferenceException on .Value.
			Name = node.Attributes.GetNamedItem("name").Value;
			ClassId = node.Attributes.GetNamedItem("value").Value;
			Family = node.Attributes.GetNamedItem("family").Value;
			SubFamily = node.Attributes.GetNamedItem("subfamily").Value;
            Active = ActiveState.Unknown;
			Header = "";
            _unknown = "";
            Primary = PrimaryState.Unknown;
            // The item is supported only when the path attribute is "yes" in any letter case.
            // Every other value, including "no" or an empty string, gives false.
            IsSupported = (node.Attributes.GetNamedItem("path").Value.ToLower() == "yes" ? true : false);
        }

        #endregion Constructors 

        #region Properties (8) 

        public ActiveState Active
        {
            get { return this._active; }
            set { this._active = value; }
        }

        public String ClassId
        {
            get { return this._classid; }
            set { this._classid = value; }
        }

        public String Family
        {
            get { return this._family; }
            set { this._family = value; }
        }

        public String Header
        {
            get { return this._header; }
            set { this._header = value; }
        }

        public bool IsSupported
        {
            get { return this._issupported; }
            set { this._issupported = value; }
        }

        public String Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public PrimaryState Primary
        {
            get { return this._primary; }
            set { this._primary = value; }
        }

        public String SubFamily
        {
            get { return this._subfamily; }
            set { this._subfamily = value; }
        }

        #endregion Properties 

        #region Methods (2) 

        // Public Methods (2) 

        public ActiveState ToActiveState(String value)
        {
            ActiveState rv = ActiveState.Unknown;

            // ToLower throws on a null value. Any unmatched string, including an empty one, falls
            // to the default and yields Unknown.
            switch (value.ToLower())
            {
                case "active":
                    rv = ActiveState.Active;
                    break;
                case "deprecated":
                    rv = ActiveState.Deprecated;
                    break;
                default:
                    rv = ActiveState.Unknown;
                    break;
            }
            return rv;
        }

        public PrimaryState ToPrimaryState(String value)
        {
            PrimaryState rv = PrimaryState.Unknown;

            // Follows the same rules as ToActiveState: the match ignores case, null throws, and
            // anything else is Unknown.
            switch (value.ToLower())
            {
                case "primary":
                    rv = PrimaryState.Primary;
                    break;
                case "secondary":
                    rv = PrimaryState.Secondary;
                    break;
                default:
                    rv = PrimaryState.Unknown;
                    break;
            }
            return rv;
        }

        #endregion Methods 

    }

    public class clsSupportedClasses
    {
        #region Fields (1) 

        /// <summary>
        /// Filled only during construction. Table hands out this same list, so callers that add or
        /// remove items change it directly.
        /// </summary>
        private List<clsSupportedClassItem> _data = new List<clsSupportedClassItem>();

        #endregion Fields 

        #region Constructors (1) 

        public clsSupportedClasses(String sourceFile)
        {
            FileInfo source = new FileInfo(sourceFile);
            if (source.Exists)
            {
                // The extension match ignores case, so data.CSV loads as CSV; the extension
                // includes its leading dot.
                switch (source.Extension.ToLower())
                {
                    case ".csv":
                        this.LoadFromCSV(source);
                        break;
                    case ".xml":
                        this.LoadFromXML(source);
                        break;
                    default:
                        // Thrown as a plain Exception, so callers cannot tell it apart from other
                        // failures by type.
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

        #endregion Constructors 

        #region Properties (1) 

        public List<clsSupportedClassItem> Table
        {
            get { return this._data; }
        }

        #endregion Properties 

        #region Methods (2) 

        #region Private (2) 

        private void LoadFromCSV(FileInfo source)
        {
            using TextReader tr = new StreamReader(source.FullName);
            String line;
            // Every line becomes an item, including a header row or a blank line, and either of
            // those makes the item constructor throw; the using closes the file then too.
            while ((line = tr.ReadLine()) != null)
            {
                clsSupportedClassItem newItem = new clsSupportedClassItem(line);
                this.Table.Add(newItem);
            }
            tr.Close();
        }

        private void LoadFromXML(FileInfo source)
        {
            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
            xDoc.XmlResolver = null;
            // With XmlResolver null, no external DTDs or entities are fetched while loading.
            xDoc.Load(source.FullName);
            // BMPId elements are collected at any depth, in document order.
            foreach (System.Xml.XmlNode node in xDoc.GetElementsByTagName("BMPId"))
            {
                clsSupportedClassItem newitem = new clsSupportedClassItem(node);
                this.Table.Add(newitem);
            }
        }

        #endregion Private 

        #endregion Methods 
    }
}
