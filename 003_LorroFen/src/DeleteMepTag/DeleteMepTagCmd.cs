/*
 * Starts a modeless tag-cleanup session. It builds the external event handler and its
 * ExternalEvent, passes both to a form that is shown without blocking, and returns at once.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace DeleteMepTag
{
	[Transaction(TransactionMode.Manual)]
	public class DeleteMepTagCmd : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			UIApplication app = commandData.Application;
			Autodesk.Revit.ApplicationServices.Application application = app.Application;
			ExternalEventHandler externalEventHandler = new ExternalEventHandler();
			externalEventHandler.min = 1323.0;
			// ExternalEvent.Create is called here, while the command runs inside Revit's API
			// context, so the modeless form can later request deletion through Raise.
			ExternalEvent externalEvent = ExternalEvent.Create(externalEventHandler);
			DeleteMepTagForm deleteMepTagForm = new DeleteMepTagForm(app, application, externalEventHandler, externalEvent);
			// The form stays open without blocking the host window so tags can be placed.
			deleteMepTagForm.Show();
			return Result.Succeeded;
		}
	}
}
