/*
 * Opens the block-to-family dialog for the active document as a Revit command. It refuses to start
 * while the document is already modifiable, or when DllTool rejects the feature for this document.
 * The form then drives all further work.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;

using BRABETRA.Properties;

namespace BRABETRA
{
    [Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class BlockGenFamily : Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            // IsModifiable is true while a transaction is open in the document, so the command
            // shows the lock message and fails rather than open its form.
            if(doc.IsModifiable == true)
            {
                MessageBox.Show(Resources.ActiveModelLockMsg_Feng, Resources.UserInstrutionCaption_Feng);
                return Autodesk.Revit.UI.Result.Failed;
            }

            DllTool dllTool = new DllTool();
            // On a false result the command returns Failed without setting message.
            if (dllTool.isUseable("基于CAD块参照生成族", doc) == false)
                return Result.Failed;

            // Show() is modeless, so Execute returns Succeeded at once while the form stays open,
            // whatever the form later does.
            FormBlockGenFamily BlockGenFamilyForm = new FormBlockGenFamily(uidoc);
            BlockGenFamilyForm.Show();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
