using System;
using System.Drawing.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Drawing2D = System.Drawing.Drawing2D;

namespace RevitUtils
{
	public class RevitTools
	{
		/// <summary>
		/// UIApplication
		/// </summary>
		public static UIApplication RevitUIApp
		{
			get;
			set;
		}
		
		/// <summary>
		/// Application
		/// </summary>
		public static Autodesk.Revit.ApplicationServices.Application RevitApp
		{
			get
			{
				return RevitUIApp.Application;
			}
		}
		
		/// <summary>
		/// UIDocument
		/// </summary>
		public static UIDocument RevitUIDoc
		{
			get
			{
				return RevitUIApp.ActiveUIDocument;
			}
		}
		
		/// <summary>
		/// Document
		/// </summary>
		public static Document RevitDoc
		{
			get
			{
				
				return (RevitUIDoc != null) ? RevitUIDoc.Document : null;
			}
		}
		
		/// <summary>
		/// Do something in a Transaction, you can control the auto-commit
		/// </summary>
		/// <param name="action"></param>
		/// <param name="name"></param>
		/// <param name="autoCommit"></param>
		public static void DoTransaction(Action action, string name, bool autoCommit = true)
		{
			using (Transaction trans = new Transaction(RevitDoc, name))
			{
				try
				{
					trans.Start();
					
					action();
					
					if (autoCommit)
						trans.Commit();
				}
				catch (Exception e)
				{
					trans.RollBack();
					TaskDialog.Show("Exception", e.Message);
				}
			}
		}
		
		/// <summary>
		///  Do something in a Transaction, you can control the auto-commit
		/// </summary>
		/// <param name="action"></param>
		/// <param name="autoCommit"></param>
		public static void DoTransaction(Action action, bool autoCommit = true)
		{
			DoTransaction(action, action.Method.Name, autoCommit);
		}
		
		/// <summary>
		/// Show a TaskDialog
		/// </summary>
		/// <param name="info"></param>
		/// <param name="title"></param>
		public static void ShowMessageBox(string info, string title = "Information")
		{
			TaskDialog.Show(title, info);
		}
	}
}
