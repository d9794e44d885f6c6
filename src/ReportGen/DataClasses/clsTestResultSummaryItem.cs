/*
 * Holds the pass, fail, known, unsupported and crash counts for one test suite run, together with
 * the suite name, a time stamp and whether the run finished. One constructor parses the plain-text
 * summary lines of a nightly log, and another reads the attributes of an XML status node. The
 * empty constructor starts every count at zero for callers that fill in the fields themselves, as
 * the crash entries do. None of the constructors sets Found.
 */
using System;
using System.Xml;

namespace ReportGen.DataClasses
{
	/// <summary>
	/// Covers each result summary block in a log. Total this block for top-level summary
	/// </summary>
	public class clsTestResultSummaryItem
	{
		#region Fields (11) 

		private bool _completed;
		private uint _counted;
		private uint _crashed;
		private uint _failed;
		private uint _found;
		private uint _passed;
		private uint _total;
		private uint _unsupported;
		private uint _known;
		private string _suite;
		private DateTime _stamp;

		#endregion Fields 

		#region Constructors (3) 

		/// <summary>
		/// Stamp is not set here and stays DateTime.MinValue.
		/// </summary>
		public clsTestResultSummaryItem()
		{
			_suite = "";
			_total = 0;
			_found = 0;
			_passed = 0;
			_failed = 0;
			_known = 0;
			_unsupported = 0;
			_crashed = 0;
			_completed = false;
			_counted = 0;
		}

		/// <summary>
		/// for use with nightly logs
		/// </summary>
		public clsTestResultSummaryItem(String suite, DateTime stamp, uint known, uint count, bool completed, String part)
		{
			this.Crashed = 0;
			this.Suite = suite;
			this.Stamp = stamp;
			this.Completed = completed;
			this.Counted = count;
			this.Known = known;
			// Rows are matched by substring anywhere in the line and checked in this order, so a
			// row containing "# Tests" is never read as a pass row. Rows that match none are
			// ignored, and their counts stay 0. For "Foo # Pass: 8", the text after the first
			// colon is trimmed to "8" and Passed becomes 8.
			String[] rows = part.Split('\n');
			foreach (String line in rows)
			{
				if (line.Contains("# Tests"))
				{
					String[] sterms = line.Split(':');
					// A matching row without a colon throws IndexOutOfRangeException, and a
					// negative or non-numeric value throws from ToUInt32.
					this.Total = Convert.ToUInt32(sterms[1].Trim());
				}
				else if (line.Contains("# Pass"))
				{
					String[] pterms = line.Split(':');
					this.Passed = Convert.ToUInt32(pterms[1].Trim());
				}
				else if (line.Contains("# Fail"))
				{
					String[] fterms = line.Split(':');
					this.Failed = Convert.ToUInt32(fterms[1].Trim());
				}
				else if (line.Contains("# Unsupported"))
				{
					String[] uterms = line.Split(':');
					this.Unsupported = Convert.ToUInt32(uterms[1].Trim());
				}
			}
		}

		/// <summary>
		/// for use with automated logs
		/// </summary>
        public clsTestResultSummaryItem(String suite, DateTime stamp, uint count, bool completed, XmlNode node)
		{
			this.Crashed = 0;
			this.Suite = suite;
			this.Stamp = stamp;
			this.Completed = completed;
			this.Counted = count;
			// Total is the caller's function count; it is not read from the node.
			this.Total = count;
            // Each attribute is required. An absent one makes GetNamedItem return null so .Value
            // throws, and a null node throws as well.
            this.Passed = Convert.ToUInt32(node.Attributes.GetNamedItem("passed").Value);
            this.Failed = Convert.ToUInt32(node.Attributes.GetNamedItem("failed").Value);
            this.Known = Convert.ToUInt32(node.Attributes.GetNamedItem("known").Value);
            this.Unsupported = Convert.ToUInt32(node.Attributes.GetNamedItem("unsupported").Value);
		}

		#endregion Constructors 

		#region Properties (11) 

		public String Suite
		{
			get { return this._suite; }
			set { this._suite = value; }
		}

		public DateTime Stamp
		{
			get { return this._stamp; }
			set { this._stamp = value; }
		}

		public uint Total
		{
			get { return this._total; }
			set { this._total = value; }
		}

		public uint Found
		{
			get { return this._found; }
			set { this._found = value; }
		}

		public uint Passed
		{
			get { return this._passed; }
			set { this._passed = value; }
		}

		public uint Failed
		{
			get { return this._failed; }
			set { this._failed = value; }
		}

		public uint Known
		{
			get { return this._known; }
			set { this._known = value; }
		}

		public uint Unsupported
		{
			get { return this._unsupported; }
			set { this._unsupported = value; }
		}

		public uint Crashed
		{
			get { return this._crashed; }
			set { this._crashed = value; }
		}

		public bool Completed
		{
			get { return this._completed; }
			set { this._completed = value; }
		}

		public uint Counted
		{
			get { return this._counted; }
			set { this._counted = value; }
		}


		#endregion Properties 

	}
}
