/*
 * Sets the Above and Suffix text of dimensions to a fixed literal. It first uses dimensions
 * already in the current selection. Only if the selection holds none does it ask the user to pick
 * elements, keeping the dimensions among them. Any exception returns Failed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

namespace RevitXZ.Cmds
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class cmdChangeDimensionText: IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(
            ExternalCommandData commandData,
            ref string message,
            Autodesk.Revit.DB.ElementSet elements)
        {
            UIDocument UIdoc = commandData.Application.ActiveUIDocument;
            Document _doc = UIdoc.Document; 
            Selection sel = UIdoc.Selection;

            ElementSet eles = new ElementSet();
            List<Dimension> dims = new List<Dimension>();

            bool bAnotherOne = false;
            try
            {
                foreach (ElementId id in sel.GetElementIds())
                {
                    eles.Insert(_doc.GetElement(id));
                }
                foreach (Element ele in eles)
                {
                    Dimension dim = ele as Dimension;
                    if (dim != null)
                    {
                        dims.Add(dim);
                        // bAnotherOne records whether at least one dimension was preselected,
                        // which decides whether the pick prompt is shown.
                        bAnotherOne = true;
                    }
                }
                if (bAnotherOne == false)
                {
                    // Pressing Esc during picking throws, which the catch turns into Failed. Picks
                    // that are not dimensions are skipped without notice.
                    foreach (Reference eleRefer in sel.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element))
                    {
                        Dimension dim = _doc.GetElement(eleRefer) as Dimension;
                        if (dim != null)
                        {
                            dims.Add(dim);
                        }
                    }
                }
                // The transaction opens only after selection is finished, so a cancelled pick
                // leaves nothing to roll back. With no dimensions it commits without changes and
                // still succeeds.
                Transaction t = new Transaction(_doc, "修改尺寸文字");
                t.Start();
                foreach (Dimension dim in dims)
                {
                    dim.Above = "<>qqqqqq>>";
                    dim.Suffix= "<>qqqqqq>>";
                }
                t.Commit();
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                return Autodesk.Revit.UI.Result.Failed;
            }

        }
    }
}
