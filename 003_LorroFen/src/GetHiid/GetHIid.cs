using System.Windows.Forms;

// The using declarations bring in namespaces which encapsulate
// the types we need to access:

using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace GetHiid
{
    /// <summary>
    /// Manual mode means any model change here must open its own Transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class GetHIid : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            // Reports success without touching the model, so message and elements are left unused.
            return Result.Succeeded;
        }
    }
}
