#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

#endregion

namespace NorviRen
{
    // Define the selection filter Pipe, Duct and CableTray

    public class PipeDuctCableTrayFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // Only elements in these six categories can be picked.
            var res = elem.HasOwnerFamily(BuiltInCategory.OST_PipeCurves) ||
                      elem.HasOwnerFamily(BuiltInCategory.OST_FabricationPipework) ||
                      elem.HasOwnerFamily(BuiltInCategory.OST_FabricationDuctwork) ||
                      elem.HasOwnerFamily(BuiltInCategory.OST_DuctCurves) ||
                      elem.HasOwnerFamily(BuiltInCategory.OST_CableTray) ||
                      elem.HasOwnerFamily(BuiltInCategory.OST_Conduit);
            return res;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference on an allowed element passes, so the element test alone decides the
            // pick.
            return true;
        }
    }
}

// ===================================================================
// The implementation of cmd713 Revit command
// ===================================================================

namespace NorviRen
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public partial class cmd713 : IExternalCommand
    {
        /// <summary>
        /// Implement this method as an external command for Revit.
        /// </summary>
        /// <param name="commandData">An object that is passed to the external application
        /// which contains data related to the command, 
        /// such as the application object and active view.</param>
        /// <param name="messages">A message that can be set by the external application 
        /// which will be displayed if a failure or cancellation is returned by 
        /// the external command.</param>
        /// <param name="elements">A set of elements to which the external application 
        /// can add elements that are to be highlighted in case of failure or cancellation.</param>
        /// <returns>Return the status of the external command. 
        /// A result of Succeeded means that the API external method functioned as expected. 
        /// Cancelled can be used to signify that the user cancelled the external operation 
        /// at some point. Failure should be returned if the application is unable to proceed with 
        /// the operation.</returns>
        public Result Execute(ExternalCommandData commandData,
          ref string messages, ElementSet elements)
        {
            try
            {
                UIDocument uiDoc = commandData.Application.ActiveUIDocument;
                Document doc = uiDoc.Document;
                var route1 = PickOnePipe(uiDoc);
                Util.SuppressErrors(uiDoc.Application);
                // Stop if user cancels the operation
                if (route1 == null)
                {
                    return Result.Failed;
                }
                Reference pickedRef = route1;

                var route2 = PickOnePipe(uiDoc);
                Util.SuppressErrors(uiDoc.Application);
                // Stop if user cancels the operation
                if (route2 == null)
                {
                    return Result.Failed;
                }
                Reference pickedRef2 = route2;

                // Get access to the selected elements
                Element selectedElem = doc.GetElement(pickedRef);
                Element selectedElem2 = doc.GetElement(pickedRef2);

                // Get the location of each selected point
                XYZ newPt1 = pickedRef.GlobalPoint;
                XYZ newPt2 = pickedRef2.GlobalPoint;

                // Get the connectors
                ConnectorSet connectorSet = null;
                ConnectorSet connectorSet2 = null;
                // A family instance exposes connectors through its MEPModel, which can be null; in
                // that case the set stays null and the check below stops the command.
                if (selectedElem is FamilyInstance)
                {
                    MEPModel mepModel = ((FamilyInstance)selectedElem).MEPModel;
                    if (null != mepModel)
                    {
                        connectorSet = mepModel.ConnectorManager.Connectors;
                    }
                }
                else if (selectedElem is MEPCurve)
                {
                    connectorSet = ((MEPCurve)selectedElem).ConnectorManager.Connectors;
                }

                if (selectedElem2 is FamilyInstance)
                {
                    MEPModel mepModel = ((FamilyInstance)selectedElem2).MEPModel;
                    if (null != mepModel)
                    {
                        connectorSet2 = mepModel.ConnectorManager.Connectors;
                    }
                }
                else if (selectedElem2 is MEPCurve)
                {
                    connectorSet2 = ((MEPCurve)selectedElem2).ConnectorManager.Connectors;
                }

                // Both picks must yield a connector set before the nearest-connector search can
                // run.
                if (connectorSet == null || connectorSet2 == null)
                {
                    TaskDialog.Show("Break MEP Curve", "No connectors in element!");
                    return Result.Failed;

                }

                Connector connNearest = null;
                Connector connNearest2 = null;

                // Find the connector nearest to the selected point

                double shortestDist = 0;
                double shortestDist2 = 0;

                foreach (Connector currConn in connectorSet)
                {
                    XYZ currPoint = currConn.Origin;
                    double currDist = currPoint.DistanceTo(newPt1);
                    // The null test lets the first connector seed the minimum, so the starting 0
                    // never wins; on a tie the earlier connector is kept.
                    if (connNearest == null || shortestDist > currDist)
                    {
                        connNearest = currConn;
                        shortestDist = currDist;
                    }
                }

                foreach (Connector currConn in connectorSet2)
                {
                    XYZ currPoint = currConn.Origin;
                    double currDist = currPoint.DistanceTo(newPt2);
                    if (connNearest2 == null || shortestDist2 > currDist)
                    {
                        connNearest2 = currConn;
                        shortestDist2 = currDist;
                    }
                }

                // Routing preferences, system type and level all come from the first picked
                // element only; the second run supplies just its connector and point.
                RoutingPreferenceManager mgr = ((MEPCurveType)doc.GetElement(selectedElem.GetTypeId())).RoutingPreferenceManager;
                // Segment rules are read in index order, so First below picks the lowest-index
                // rule that has a part.
                IList<RoutingPreferenceRule> rules = Enumerable.Range(0, mgr.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments))
                    .Select(i => mgr.GetRule(RoutingPreferenceRuleGroupType.Segments, i)).ToList();
                // First throws when no segment rule names a part; the catch below turns that into
                // Failed with the exception message.
                RoutingPreferenceRule rule = rules.Where(r => r.MEPPartId != ElementId.InvalidElementId).First();
                ElementId id = rule.MEPPartId;
                // Only criterion 0 of that first rule is read, and the cast to int truncates
                // toward zero, so a minimum size of 0.75 becomes 0 and 1.9 becomes 1.
                int minsize = (int)((PrimarySizeCriterion)rule.GetCriterion(0)).MinimumSize;
                Element e = doc.GetElement(id);

                // If the parameter's element is not a PipingSystemType, the as cast yields null
                // instead of throwing.
                PipingSystemType systemType = doc.GetElement(selectedElem.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsElementId()) as PipingSystemType;
                Level level = Util.GetLevel(doc, selectedElem.LevelId);
                // Both runs are joined at this one elevation, taken from the first element's
                // level.
                double heightOffset = Util.GetElevation(doc, level);
                CreateUPipes(doc, systemType, level, newPt1, newPt2, connNearest, connNearest2, (PipeType)doc.GetElement(selectedElem.GetTypeId()), heightOffset, minsize);
                return Result.Succeeded;
            }

            catch (Exception ex)
            {
                // Any exception from the steps above ends the command as Failed, with its message
                // shown to the user.
                messages = ex.Message;
                return Result.Failed;
            }
        }
    } // class
} // namespace
