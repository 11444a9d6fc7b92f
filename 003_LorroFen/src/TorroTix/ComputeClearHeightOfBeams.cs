using Autodesk.Revit.UI;

namespace RenroNor
{
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public partial class ComputeClearHeightOfBeams : IExternalCommand
    {
    }
}
