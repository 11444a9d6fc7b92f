/*
 * Splits picked beams wherever a taller picked beam crosses them. Execute checks a license and
 * then calls CropBeams, which lets the user pick elements through BeamSelectionFilter and passes
 * them to Modify_beam when at least two are picked. For each picked beam, Modify_beam finds the
 * taller beams that intersect it and works out where their faces meet it. It sorts these crossings
 * by distance from the beam's start, then in one transaction replaces the beam with in-place
 * copies trimmed to the gaps. CropBeams must run first because it sets both RevitApp and the
 * static doc that Modify_beam reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace Crop_Beam
{
    [Transaction(TransactionMode.Manual)]
    public class BeamCropCommand : IExternalCommand
    {
        /// <summary>
        /// Assigned in CropBeams and read again by Modify_beam when it builds the middle segments,
        /// so Modify_beam depends on CropBeams having run.
        /// </summary>
        private UIApplication RevitApp = null;
        /// <summary>
        /// Static so Modify_beam can reach the document set in CropBeams; it is overwritten on every
        /// run.
        /// </summary>
        private static Document doc;
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            // A failed license check ends the command before any selection prompt is shown.
            if (!License.HasADVGracePeriod())
                return Autodesk.Revit.UI.Result.Failed;

            return CropBeams(commandData, ref messages);
        }

        internal Autodesk.Revit.UI.Result CropBeams(ExternalCommandData commandData, ref string messages)
        {
            RevitApp = commandData.Application;
            doc = RevitApp.ActiveUIDocument.Document;
            IList<Reference> References = new List<Reference>();
            ISelectionFilter selFilterBeam = new BeamSelectionFilter();
            try
            {
                // The prompt asks the user to select beams so that main beams can cut secondary
                // beams.
                References = RevitApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, selFilterBeam, "请选择梁来执行主梁切分次梁");
                // With fewer than two picks nothing can intersect anything, so the command ends as
                // Succeeded without changes.
                if (References.Count() >= 2)
                {
                    //市政钢构拓展命令要求，当选择钢构次梁时，中间有重叠钢构主梁执行切分
                    Modify_beam(References);
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Cancelling the pick throws, and that case returns Succeeded.
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Any other failure is reported to the user.
                messages = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        public class BeamSelectionFilter : ISelectionFilter
        {
            /// <summary>
            /// Only elements whose category id equals this fixed integer can be picked.
            /// </summary>
            public bool AllowElement(Element element)
            {
                if (-2001320 == element.Category.Id.IntegerValue)
                    return true;
                else
                    return false;
            }
            /// <summary>
            /// Returning false rejects every sub-element reference, so picking works purely through
            /// AllowElement.
            /// </summary>
            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }
        public void Modify_beam(IList<Reference> beamArray)
        {
            // Holds the ids of every picked beam. Copies created later are added and deleted
            // originals removed, so each later pass searches the current set of beams.
            IList<ElementId> Id_List = new List<ElementId>();
            foreach (Reference refer in beamArray)
            {
                Id_List.Add(refer.ElementId);
            }
            foreach (Reference ref_beam in beamArray)
            {
                Element elem_beam = doc.GetElement(ref_beam);
                // The search is limited to Id_List, so only picked beams and copies made earlier
                // in this call can act as cutters.
                FilteredElementCollector cols = new FilteredElementCollector(doc, Id_List);
                ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(elem_beam, false);
                cols.WherePasses(filter);
                List<ElementId> excludeId_List = new List<ElementId>();
                excludeId_List.Add(elem_beam.Id);
                // Excluding the beam itself leaves only the other beams that touch it.
                cols.Excluding(excludeId_List);   //除去层数正确的梁
                IList<Element> sectionIs_wrong_beam_List = new List<Element>();//所有层数不正确的梁
                sectionIs_wrong_beam_List = cols.ToElements();
                IList<Element> wrong_beam = new List<Element>();//层数正确的梁
                if (sectionIs_wrong_beam_List.Count() != 0 )
                {
                    
                    var view = doc.ActiveView;
                    var bb = elem_beam.get_BoundingBox(view);
                    // Height is measured from the bounding box in the active view and is the test
                    // for which beam cuts which.
                    double baseBeam_high = bb.Max.Z - bb.Min.Z;
                    foreach (Element beam in sectionIs_wrong_beam_List)
                    {
                        var bb_1 = beam.get_BoundingBox(view);
                        double beam_high = bb_1.Max.Z - bb_1.Min.Z;
                        // Only strictly taller beams cut this one. With a 0.6 high base beam, a
                        // 0.9 high crossing beam is kept and a 0.4 or 0.6 high one is ignored.
                        if(beam_high > baseBeam_high)
                        {
                            wrong_beam.Add(beam);
                        }
                    }
                }
                
                //以下为获取层数正确的主梁，获取梁的起点终点，根据底端面和端点的距离获取相交位置，推送数据，切分这根梁，删除切分前的梁
                if (wrong_beam.Count() > 0)
                {
                    // Start and end points of the beam being cut become the outer ends of the
                    // first and last new segments.
                    LocationCurve location = (elem_beam.Location as LocationCurve);
                    Curve currentLocatinCurve = location.Curve;
                    XYZ startPoint = VerTools.GetCurveEndPoint(currentLocatinCurve, 0);
                    XYZ endPoint = VerTools.GetCurveEndPoint(currentLocatinCurve, 1);
                    IList<mainBeam_Info> _mainBeam_infos = new List<mainBeam_Info>();
                    foreach (Element wrong_beam_1 in wrong_beam)
                    {
                        LocationCurve locationWrone = (wrong_beam_1.Location as LocationCurve);
                        Curve Locatincurve = locationWrone.Curve;
                        // Distance from the cutter's location curve to this beam's start point. It
                        // is only a sort key that orders the cutters along the beam.
                        double sonBeam_distance = Locatincurve.Project(startPoint).Distance;
                        mainBeam_Info mainBeam_data = new mainBeam_Info();
                        mainBeam_data.beam = wrong_beam_1;
                        mainBeam_data.distance = sonBeam_distance;
                        
                        IList<Face> allFaces = new List<Face>();
                        FamilyInstance familyBeam = wrong_beam_1 as FamilyInstance;
                        //filter这个过滤器可以设置需要得到的梁的几何信息
                        Options op = new Options();
                        op.ComputeReferences = true;
                        op.DetailLevel = ViewDetailLevel.Medium;
                        GeometryElement geomElem = familyBeam.get_Geometry(op);
                        foreach (GeometryObject geomObjElem in VerTools.GetGeometryElement(geomElem))
                        {

                            if (geomObjElem is Solid)
                            {
                                Solid S = geomObjElem as Solid;
                                //循环体里的每个表面
                                foreach (Face aFace in S.Faces)
                                {

                                    // Face.Project returns null when the point's projection falls
                                    // outside the face, which filters out faces not facing the
                                    // start point.
                                    if (aFace.Project(startPoint) != null)
                                    {
                                        allFaces.Add(aFace);
                                    }
                                }
                            }
                            else if (geomObjElem is GeometryInstance)
                            {
                                GeometryInstance GI = geomObjElem as GeometryInstance;
                                // Family instances can hold their solids inside a
                                // GeometryInstance, so that geometry is opened and searched the
                                // same way.
                                GeometryElement ge = GI.GetInstanceGeometry();
                                foreach (GeometryObject go in VerTools.GetGeometryElement(ge))
                                {
                                    if (go is Solid)
                                    {
                                        Solid S = go as Solid;
                                        if (S.Faces.Size > 0)
                                        {
                                            foreach (Face aFace in S.Faces)
                                            {
                                                if (aFace.Project(startPoint) != null)
                                                {
                                                    allFaces.Add(aFace);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        // The first two collected faces are compared. The nearer projection of the
                        // start point becomes the near cut point and the farther one the far cut
                        // point, so a segment ends at the near face and the next begins after the
                        // far face.
                        if(allFaces[0].Project(startPoint).Distance < allFaces[1].Project(startPoint).Distance)
                        {
                            mainBeam_data.jiaoPoint_from_ptStart = allFaces[0].Project(startPoint).XYZPoint;
                            mainBeam_data.jiaoPoint_from_ptEnd = allFaces[1].Project(startPoint).XYZPoint;
                        }
                        else if(allFaces[0].Project(startPoint).Distance > allFaces[1].Project(startPoint).Distance)
                        {
                            mainBeam_data.jiaoPoint_from_ptStart = allFaces[1].Project(startPoint).XYZPoint;
                            mainBeam_data.jiaoPoint_from_ptEnd = allFaces[0].Project(startPoint).XYZPoint;
                        }
                        _mainBeam_infos.Add(mainBeam_data);
                    }

                    //冒泡排序
                    int count = _mainBeam_infos.Count();
                    // Bubble sort orders the cutters by ascending distance from the start point.
                    // Cutters at distances 10 and 5 end up as 5, 10.
                    for (int i = 0; i < count - 1; i++)
                    {
                        for (int j = 0; j < (count - 1) - i; j++)
                        {
                            mainBeam_Info temp_pre = _mainBeam_infos[j];
                            mainBeam_Info temp_next = _mainBeam_infos[j + 1];
                            if (temp_pre.distance > temp_next.distance)
                            {
                                mainBeam_Info temp = new mainBeam_Info();
                                temp = _mainBeam_infos[j];
                                _mainBeam_infos[j] = _mainBeam_infos[j + 1];
                                _mainBeam_infos[j + 1] = temp;
                            }
                        }
                    }
                    
                    Autodesk.Revit.DB.Transaction trans = new Transaction(doc);
                    trans.Start("Crop Beam");

                    // With k cutters this loop makes k-1 middle segments, each running from cutter
                    // n's far face to cutter n+1's near face. The start and end pieces below bring
                    // the total to k+1.
                    for (int n = 0; n < _mainBeam_infos.Count - 1; n++)
                    {
                        // A copy at zero offset keeps the original's type and parameters, and only
                        // its location curve is then replaced.
                        ElementId copyBeam_id = ElementTransformUtils.CopyElement(doc, elem_beam.Id, XYZ.Zero).First();
                        Id_List.Add(copyBeam_id);
                        Element copyBeam = VerTools.GetElement(doc, copyBeam_id);
                        LocationCurve location_new_beam = (copyBeam.Location as LocationCurve);
                        location_new_beam.Curve = VerTools.CreateLineBound(RevitApp.Application.Create, _mainBeam_infos[n].jiaoPoint_from_ptEnd, _mainBeam_infos[n + 1].jiaoPoint_from_ptStart);
                    }

                    
                    // Example: a beam from x=0 to x=20 with cutter faces at 4.8/5.2 and 9.8/10.2
                    // yields 0–4.8, 5.2–9.8 and 10.2–20.
                    ElementId copyBeam_id_start = ElementTransformUtils.CopyElement(doc, elem_beam.Id, XYZ.Zero).First();
                    Id_List.Add(copyBeam_id_start);
                    Element copyBeam_start = VerTools.GetElement(doc, copyBeam_id_start);
                    LocationCurve location_new_beam_start = (copyBeam_start.Location as LocationCurve);
                    location_new_beam_start.Curve = VerTools.CreateLineBound(doc.Application.Create, startPoint, _mainBeam_infos[0].jiaoPoint_from_ptStart);

                    ElementId copyBeam_id_end = ElementTransformUtils.CopyElement(doc, elem_beam.Id, XYZ.Zero).First();
                    Id_List.Add(copyBeam_id_end);
                    Element copyBeam_end = VerTools.GetElement(doc, copyBeam_id_end);
                    LocationCurve location_new_beam_end = (copyBeam_end.Location as LocationCurve);
                    location_new_beam_end.Curve = VerTools.CreateLineBound(doc.Application.Create, _mainBeam_infos.Last().jiaoPoint_from_ptEnd, endPoint);

                    // The id is removed before deletion so later passes do not collect a deleted
                    // element.
                    Id_List.Remove(elem_beam.Id);
                    doc.Delete(elem_beam.Id);
                    // Each cut beam commits its own transaction, so beams already split stay split
                    // if a later pass throws.
                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// 错误提示方法
        /// </summary>
        public void Mistake_Message(string mainText, string mistakeText)
        {
            // Shows the main text first. Only clicking the command link opens a second dialog with
            // the detailed error text.
            TaskDialog mesDialog = new TaskDialog("提示");
            mesDialog.MainInstruction = mainText;
            mesDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "查看程序异常信息", "点击即可查看有关程序异常的具体信息");
            mesDialog.CommonButtons = TaskDialogCommonButtons.Close;
            mesDialog.DefaultButton = TaskDialogResult.Close;
            mesDialog.MainIcon = TaskDialogIcon.TaskDialogIconNone;
            TaskDialogResult tResult = mesDialog.Show();
            if (TaskDialogResult.CommandLink1 == tResult)
            {
                TaskDialog.Show("提示", mistakeText);
            }
        }
        /// <summary>
        /// Holds one cutting beam's data for the beam being split. distance is the sort key, and
        /// the two points are where the near and far faces of that cutter bound the gap.
        /// </summary>
        private class mainBeam_Info
        {
            public Element beam = null;
            public double distance = 0;
            public XYZ jiaoPoint_from_ptStart = null;
            public XYZ jiaoPoint_from_ptEnd = null;
        }
    }
}
