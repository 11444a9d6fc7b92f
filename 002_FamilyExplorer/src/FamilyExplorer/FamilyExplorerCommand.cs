using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitUtils;

namespace FamilyExplorer
{
	/// <summary>
	/// Opens the family explorer as a dialog of Revit (its handlers call the Revit API directly)
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class FamilyExplorerCommand : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			RevitTools.RevitUIApp = commandData.Application;
			ExplorerApp.SetMainForm(new FormMain(commandData, ref message, elements));
			ExplorerApp.ShowMainDialog();
			return Result.Succeeded;
		}
	}
}
