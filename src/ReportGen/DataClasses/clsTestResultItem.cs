using System;
using System.Linq;
using System.Xml;

namespace ReportGen.DataClasses
{
	public enum TestResult
	{
		Unknown,
		Pass,
		Fail
	}

	/// <summary>
	/// One test's result, from a test block of a nightly log or a TestFunction of an automated log
	/// </summary>
	public class clsTestResultItem
	{
		#region Fields (5) 

		private bool _isknown;
		private TestResult _result;
		private DateTime _stamp;
		private string _suite;
		private string _testcase;

		#endregion Fields 

		#region Constructors (2) 

		/// <summary>
		/// for use with nightly logs: part runs from the "Test:" line through the "Result:" line
		/// </summary>
		public clsTestResultItem(ref clsPLR plr, String suite, DateTime stamp, String part)
		{
			this.Suite = suite;
			this.Stamp = stamp;
			foreach (String line in part.Split('\n'))
			{
				if (line.StartsWith("Test:"))
					this.TestCase = line.Substring("Test:".Length).Trim();
				else if (line.StartsWith("Result:"))
					this.Result = ToTestResult(line.Substring("Result:".Length).Trim());
			}
			this.IsKnown = IsInPLR(plr);
		}

		/// <summary>
		/// for use with automated logs: node is a TestFunction element
		/// </summary>
		public clsTestResultItem(ref clsPLR plr, String suite, DateTime stamp, XmlNode node)
		{
			this.Suite = suite;
			this.Stamp = stamp;
			this.TestCase = node.Attributes.GetNamedItem("name").Value;
			this.Result = ToTestResult(node.Attributes.GetNamedItem("result").Value);
			this.IsKnown = IsInPLR(plr);
		}

		#endregion Constructors 

		#region Properties (5) 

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

		public String TestCase
		{
			get { return this._testcase; }
			set { this._testcase = value; }
		}

		public TestResult Result
		{
			get { return this._result; }
			set { this._result = value; }
		}

		public bool IsKnown
		{
			get { return this._isknown; }
			set { this._isknown = value; }
		}

		#endregion Properties 

		#region Methods (2) 

		public TestResult ToTestResult(String value)
		{
			TestResult rv = TestResult.Unknown;

			switch (value.ToLower())
			{
				case "pass":
					rv = TestResult.Pass;
					break;
				case "fail":
					rv = TestResult.Fail;
					break;
				default:
					rv = TestResult.Unknown;
					break;
			}
			return rv;
		}

		// A test is known when the PLR lists its test case under this suite's test module
		private bool IsInPLR(clsPLR plr)
		{
			return plr.Table.Any(p => p.TestModule == this.Suite && p.TestCase == this.TestCase);
		}

		#endregion Methods 
	}
}
