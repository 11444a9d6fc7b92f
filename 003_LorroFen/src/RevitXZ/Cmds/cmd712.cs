using Autodesk.Revit.UI;

namespace RevitXZ.Cmds
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public partial class cmd712 : IExternalCommand
    {
    }
}
