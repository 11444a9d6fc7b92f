/*
 * Revit external command that lets the user pick elements and passes them to
 * FreedomDim.AutoDimension. The work runs inside one transaction group, so every transaction the
 * dimensioning commits becomes a single undo step, or is all undone on error.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;

namespace BRABETRA
{
    /// <summary>
    /// Manual mode lets the command and FreedomDim open their own transactions.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class FreedomDimCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            TransactionGroup grp = new TransactionGroup(doc);
            Transaction trans = new Transaction(doc);
            Selection selection = null;
            List<Element> lstEnt = new List<Element>();
            try
            {
                grp.Start("group autoDim");
                // This transaction is committed and released before AutoDimension, whose own
                // transactions cannot start while it is open.
                trans.Start("create autoDime");
                //设置样式
                double mep_dist = 2;//墙与构件间的距离

                selection = uiDoc.Selection;
                // Pressing Esc makes PickObjects throw; the catch then returns Succeeded and
                // finally rolls the group back.
                IList<Reference> refPickedList = selection.PickObjects(ObjectType.Element);

                foreach (var r in refPickedList)
                {
                    Element id = doc.GetElement(r.ElementId) as Element;
                    lstEnt.Add(id);
                }
                trans.Commit();
                trans.Dispose();
                trans = null;
                FreedomDim dim = new FreedomDim();
                dim.DimEnts = lstEnt;
                dim.Doc = doc;
                // AutoDimension recomputes the distance and replaces this value.
                dim.Dist = mep_dist;
                dim.AutoDimension(uiDoc);
                // Assimilate merges the inner transactions into one undo entry and ends the group,
                // so finally only disposes it.
                grp.Assimilate();
            }
            catch(Exception ex)
            {
                // On any error the group is still started, so finally rolls it back, undoing
                // dimensions and planes already committed.
                return Result.Succeeded;
            }
            finally
            {
                // trans was nulled after its commit, so this only rolls back a transaction left
                // open by a failed pick.
                if (trans != null && trans.HasStarted())
                {
                    trans.RollBack();
                }
                if (grp != null && grp.IsValidObject)
                {
                    if (grp.HasStarted())
                    {
                        grp.RollBack();
                    }
                    grp.Dispose();
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Accepts mechanical-equipment elements only and never sub-element references.
        /// </summary>
        private class WallGridFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                if (elem.Category == null)
                {
                    return false;
                }
                else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment)
                {
                    return true;
                }
                else return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
    }
}
