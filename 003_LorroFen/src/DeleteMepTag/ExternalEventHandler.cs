/*
 * Runs inside Revit's API context when the external event is raised. In one transaction it deletes
 * every id in the shared list that resolves to an IndependentTag, then empties the list. Ids that
 * no longer resolve, or that belong to other element kinds, are skipped.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

namespace DeleteMepTag
{
	public class ExternalEventHandler : IExternalEventHandler
	{
		/// <summary>
		/// Filled by the form before Raise, and cleared at the end of each Execute.
		/// </summary>
		public List<ElementId> ids = new List<ElementId>();

		public double min;

		public void Execute(UIApplication app)
		{
			global::Autodesk.Revit.DB.Document document = app.ActiveUIDocument.Document;
			Transaction transaction = new Transaction(document, "刪除遺漏管件標注");
			transaction.Start();
			IEnumerator<ElementId> enumerator = this.ids.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					// GetElement yields null for ids that are already gone, and the 'as' cast
					// turns non-tag elements into null, so both cases fall through without a
					// delete.
					IndependentTag independentTag = document.GetElement(enumerator.Current) as IndependentTag;
					bool flag = independentTag != null;
					if (flag)
					{
						document.Delete(independentTag.Id);
					}
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
			transaction.Commit();
			// Clearing after the commit makes the next Raise start from an empty list.
			this.ids.Clear();
		}

		public string GetName()
		{
			// Revit uses this name to identify the external request.
			return "修改Execute事件外部请求";
		}

		private bool IsTrueTag(MEPCurve mep)
		{
			double num = (mep is FlexPipe || mep is FlexDuct) ? 0.0 : mep.Diameter;
			bool flag = mep is Conduit;
			if (flag)
			{
				num = (mep as Conduit).Diameter;
			}
			bool flag2 = num == 0.0;
			if (flag2)
			{
				double a = mep.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM).AsDouble();
				double a2 = mep.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
				bool flag3 = a.Equals(a2);
				if (flag3)
				{
					num = a;
				}
				else
				{
					num = 1.0;
				}
			}
			return mep is Wire || mep is CableTray || mep is Autodesk.Revit.DB.Mechanical.Duct || mep is Pipe || mep is Conduit;
		}
	}
}
