using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitUtils
{
	/// <summary>
	/// Parameter table of a family: row 0 is the header, each further row one family type
	/// </summary>
	public class FamilyParametersTable
	{
		readonly List<string[]> _rows;

		public FamilyParametersTable(List<string[]> rows)
		{
			_rows = rows;
		}

		public IEnumerable<string> Title
		{
			get { return _rows.Count > 0 ? _rows[0] : new string[0]; }
		}

		public int DataCount
		{
			get { return _rows.Count > 0 ? _rows.Count - 1 : 0; }
		}

		public List<string> this[int index]
		{
			get { return _rows[index + 1].ToList(); }
		}
	}

	/// <summary>
	/// Parameters of a family symbol
	/// </summary>
	public class ParaSet
	{
		public List<KeyValuePair> List { get; } = new List<KeyValuePair>();

		public class KeyValuePair
		{
			public string Key { get; set; }
			public string Group { get; set; }
			public string Value { get; set; }
		}
	}

	/// <summary>
	/// A view of a family document with its name
	/// </summary>
	public class MyViewData
	{
		public string Name { get; set; }
		public View Value { get; set; }
	}
}
