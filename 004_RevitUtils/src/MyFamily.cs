using System;
using System.IO;
using Autodesk.Revit.DB;

namespace RevitUtils
{
	/// <summary>
	/// A family of the library: its .rfa file, and the family document opened from it when asked for.
	/// </summary>
	public abstract class MyFamily
	{
		Document _familyDocument;

		protected MyFamily(string rfaFile)
		{
			FamilyRfaFile = rfaFile;
		}

		/// <summary>
		/// Family name: the .rfa file name without extension
		/// </summary>
		public string FamilyName
		{
			get { return Path.GetFileNameWithoutExtension(FamilyRfaFile); }
		}

		/// <summary>
		/// Full path of the .rfa file
		/// </summary>
		public string FamilyRfaFile { get; set; }

		/// <summary>
		/// The family document, opened from the .rfa file the first time it is asked for
		/// </summary>
		public Document FamilyDocument
		{
			get
			{
				if (_familyDocument == null || !_familyDocument.IsValidObject)
				{
					_familyDocument = RevitTools.RevitApp.OpenDocumentFile(FamilyRfaFile);
				}
				return _familyDocument;
			}
		}

		/// <summary>
		/// Close the family document if it is open, without saving
		/// </summary>
		public void CloseDocument()
		{
			if (_familyDocument != null && _familyDocument.IsValidObject)
			{
				_familyDocument.Close(false);
			}
			_familyDocument = null;
		}
	}

	/// <summary>
	/// A family that stands in the current project already
	/// </summary>
	public class LoadedFamily : MyFamily
	{
		public LoadedFamily(Family family, string rfaFile) : base(rfaFile)
		{
			Family = family;
		}

		public Family Family { get; private set; }
	}

	/// <summary>
	/// A family that is not in the current project yet
	/// </summary>
	public class UnloadedFamily : MyFamily
	{
		public UnloadedFamily(string rfaFile) : base(rfaFile)
		{
		}
	}
}
