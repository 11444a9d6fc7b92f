/*
 * Finds the walls, floors and beams that picked reference planes, grids, model lines, detail lines
 * or faces cut through, and records for each element hit the segment that cuts it. Each cutter is
 * reduced to one straight segment. CreateSolid sweeps that segment into a thin vertical slab, and
 * getInterElemBySolid collects the elements intersecting the slab, keeping only the kinds switched
 * on by selWall, selFloor and selBeam. getCropDicDate drives this for every cutter and groups the
 * segments by element id in cropDic. doc, showForm and both selection lists must be assigned
 * before these methods run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

namespace CropByLine
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this command, so any change to the document
    /// needs a Transaction started by the command itself.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CmdCropElem : IExternalCommand
    {
        private UIApplication revitApp = null;
        private Document doc = null;
        private Form1 showForm = null;

        /// <summary>
        /// Levels sorted by ascending elevation. getLevelInfos fills this list, and getSelectHeight
        /// looks level names up in it, so getLevelInfos must run first.
        /// </summary>
        private IList<Element> allLevelElems = null;
        /// <summary>
        /// Picked cutting elements. getCropDicDate handles ReferencePlane, Grid, ModelLine and
        /// DetailLine entries and passes over any other type without a result.
        /// </summary>
        private IList<Element> allSelectLines = null;
        /// <summary>
        /// Picked faces. getCropDicDate reads both this list and allSelectLines, so neither may be
        /// null when it runs.
        /// </summary>
        private IList<Face> allSelectFaces = null;

        /// <summary>
        /// Maps the id of each wall, floor or beam that was hit to every cutting segment crossing
        /// it, so an element crossed by two cutters has two lines in its list.
        /// </summary>
        private Dictionary<ElementId, IList<Line>> cropDic = null;

        /// <summary>
        /// Elevations of the lower and upper chosen levels. getSelectHeight orders them so that
        /// diHeight is never above gaoHeight.
        /// </summary>
        private double diHeight;
        private double gaoHeight;

        /// <summary>
        /// Category switches read by panduanCategory. All three start false, so no element is kept
        /// until at least one of them is set.
        /// </summary>
        public bool selWall = false;
        public bool selFloor = false;
        public bool selBeam = false;

        Result IExternalCommand.Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// Collects every Level instance, leaving out level types, sorts them by Elevation and
        /// stores them. It then hands their names to the form in that same order, so the names run
        /// from the lowest level to the highest.
        /// </summary>
        public void getLevelInfos()
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            allLevelElems = collector
                .OfCategory(BuiltInCategory.OST_Levels)
                .WhereElementIsNotElementType()
                .ToElements()
                .OrderBy(elem => (elem as Level).Elevation)
                .ToList();
            foreach (Element elem in allLevelElems)
            {
                showForm.getLevelNames().Add(elem.Name);
            }
        }

        /// <summary>
        /// Looks up the two level names chosen on the form by exact, case-sensitive match against
        /// allLevelElems and takes the first match for each. A name with no match leaves the Level
        /// null, and reading its Elevation then throws.
        /// </summary>
        public void getSelectHeight()
        {
            // Extracting level height information from selected information boxes

            string gaoLevelName = showForm.getSelectGaoText();
            string diLevelName = showForm.getSelectDiText();
            IEnumerable<Element> levelElems = from elem in allLevelElems
                                              where elem.Name.Equals(gaoLevelName)
                                              select elem;

            Element topLevelElem = levelElems.FirstOrDefault<Element>();
            Level topLevelEntity = topLevelElem as Level;
            gaoHeight = topLevelEntity.Elevation;

            IEnumerable<Element> levelElems1 = from elem in allLevelElems
                                               where elem.Name.Equals(diLevelName)
                                               select elem;

            Element bottomLevelElem = levelElems1.FirstOrDefault<Element>();
            Level bottomLevelEntity = bottomLevelElem as Level;

            diHeight = bottomLevelEntity.Elevation;

            // Sort level heights from lowest to highest

            if (diHeight > gaoHeight)
            {
                // Example: a top level at 0.0 and a bottom level at 12.0 give gaoHeight 0.0 and
                // diHeight 12.0. The swap turns this into diHeight 0.0 and gaoHeight 12.0.
                double templeval = gaoHeight;
                gaoHeight = diHeight;
                diHeight = templeval;
            }
        }

        /// <summary>
        /// Returns true only when the element's type matches a flag that is switched on. Any
        /// FamilyInstance counts under selBeam. In getInterElemBySolid, though, instances reach
        /// this check only from the structural framing collector.
        /// </summary>
        public bool panduanCategory(Element elem)
        {

            if ((elem is Wall && selWall == true)
                || (elem is Floor && selFloor == true)
                || (elem is FamilyInstance && selBeam == true))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds cropDic. Each picked line or face becomes one segment, the elements crossed by
        /// that segment are found, and the segment is appended under each of their ids. The
        /// dictionary is created on first use and kept afterwards, so a second call appends the
        /// same segments again instead of starting over.
        /// </summary>
        public void getCropDicDate()
        {
            if (cropDic == null)
            {
                cropDic = new Dictionary<ElementId, IList<Line>>();
            }

            foreach (Element selelem in allSelectLines)
            {
                IList<Element> selectLineInterElem = null;
                Line resultLine = null;

                if (selelem is ReferencePlane)
                {
                    selectLineInterElem = getPlaneInterElems(selelem, out resultLine);
                }
                else if (selelem is Grid)
                {
                    selectLineInterElem = getGridInterElems(selelem, out resultLine);
                }
                else if (selelem is ModelLine)
                {
                    selectLineInterElem = getModelLineInterElems(selelem, out resultLine);
                }
                else if (selelem is DetailLine)
                {
                    selectLineInterElem = getDetailLineInterElems(selelem, out resultLine);
                }

                // Skips cutters of an unsupported type, and grids with no straight extent in the
                // active view. Both cases leave resultLine null.
                if (selectLineInterElem == null || resultLine == null)
                {
                    continue;
                }

                foreach (Element interelem in selectLineInterElem)
                {
                    // The first hit creates the list, and later hits from other cutters add to it.
                    // An element crossed by both a grid and a face therefore ends up with two
                    // lines.
                    if (!cropDic.ContainsKey(interelem.Id))
                    {
                        IList<Line> interLines = new List<Line>();
                        interLines.Add(resultLine);
                        cropDic.Add(interelem.Id, interLines);
                    }
                    else
                    {
                        cropDic[interelem.Id].Add(resultLine);
                    }
                }
            }

            // Faces are grouped the same way, but a face only counts when getFaceInterElems can
            // reduce its outer boundary to one segment.
            foreach (Face selface in allSelectFaces)
            {
                Line resultLine = null;
                IList<Element> selectFaceInterElem = getFaceInterElems(selface, out resultLine);

                if (selectFaceInterElem == null || resultLine == null)
                {
                    continue;
                }

                foreach (Element interelem in selectFaceInterElem)
                {
                    if (!cropDic.ContainsKey(interelem.Id))
                    {
                        IList<Line> FaceLines = new List<Line>();
                        FaceLines.Add(resultLine);
                        cropDic.Add(interelem.Id, FaceLines);
                    }
                    else
                    {
                        cropDic[interelem.Id].Add(resultLine);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a segment that starts at the plane's bubble end and points toward its free end.
        /// Its length is 10000.0 / 304.79998779296875, about 32.81 internal units, whatever the
        /// plane's drawn length. Returns the elements crossed by the slab over that segment.
        /// Anything that is not a ReferencePlane returns null and leaves elemLine null.
        /// </summary>
        public IList<Element> getPlaneInterElems(
            Element elem,
            out Line elemLine)
        {
            elemLine = null;

            if (elem is ReferencePlane)
            {
                ReferencePlane reference = elem as ReferencePlane;
                XYZ tanXYZ = reference.Direction;
                XYZ crossXYZ = (reference.FreeEnd - reference.BubbleEnd).Normalize();
                XYZ pt0 = reference.BubbleEnd;
                XYZ pt1 = pt0 + 10000.0 / 304.79998779296875 * crossXYZ;
                elemLine = Line.CreateBound(pt0, pt1);

                IList<Element> result;
                result = getInterElemBySolid(
                    pt0,
                    pt1,
                    XYZ.BasisZ);
                return result;
            }
            return null;
        }

        public IList<Element> getGridInterElems(
            Element elem,
            out Line elemLine)
        {
            elemLine = null;

            if (elem is Grid)
            {
                Grid griditem = elem as Grid;
                // Uses the grid's extents as drawn in the active view, so the result depends on
                // which view is open. Only the first curve is used, and a grid whose first curve
                // is not straight returns null.
                Line gridLine = griditem.GetCurvesInView(DatumExtentType.ViewSpecific, doc.ActiveView).FirstOrDefault() as Line;
                if (gridLine == null)
                {
                    return null;
                }
                XYZ pt0 = gridLine.GetEndPoint(0);
                XYZ pt1 = gridLine.GetEndPoint(1);
                elemLine = Line.CreateBound(pt0, pt1);

                IList<Element> result;
                result = getInterElemBySolid(
                    pt0,
                    pt1,
                    XYZ.BasisZ);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Takes the end points of the model line's location curve as a straight segment, then
        /// finds the elements crossed by the slab over it.
        /// </summary>
        public IList<Element> getModelLineInterElems(
            Element elem,
            out Line elemLine)
        {
            elemLine = null;

            if (elem is ModelLine)
            {
                ModelLine griditem = elem as ModelLine;
                LocationCurve LC = (griditem.Location as LocationCurve);
                Line curveitem = LC.Curve as Line;
                XYZ pt0 = curveitem.GetEndPoint(0);
                XYZ pt1 = curveitem.GetEndPoint(1);
                elemLine = Line.CreateBound(pt0, pt1);

                IList<Element> result;
                result = getInterElemBySolid(
                    pt0,
                    pt1,
                    XYZ.BasisZ);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Same steps as for model lines, applied to the detail line's location curve.
        /// </summary>
        public IList<Element> getDetailLineInterElems(
            Element elem,
            out Line elemLine)
        {
            elemLine = null;

            if (elem is DetailLine)
            {
                DetailLine griditem = elem as DetailLine;
                LocationCurve LC = (griditem.Location as LocationCurve);
                Line curveitem = LC.Curve as Line;
                XYZ pt0 = curveitem.GetEndPoint(0);
                XYZ pt1 = curveitem.GetEndPoint(1);
                elemLine = Line.CreateBound(pt0, pt1);

                IList<Element> result;
                result = getInterElemBySolid(
                    pt0,
                    pt1,
                    XYZ.BasisZ);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Reduces a face to one cutting segment using the first edge loop of the face, then finds
        /// the elements that segment crosses. With four edges, the first edge is used as it is and
        /// must be straight. With two edges, neither may be straight or an arc, and the longest
        /// span between their four end points is used. Any other edge count, or a rejected shape,
        /// returns null.
        /// </summary>
        public IList<Element> getFaceInterElems(
            Face aface,
            out Line elemLine)
        {
            elemLine = null;
            XYZ normal = XYZ.BasisZ;
            EdgeArrayArray CurveArray = aface.EdgeLoops;
            IList<Curve> curveList = CurveArray.get_Item(0).Cast<Edge>().Select(q => q.AsCurve()).ToList();
            bool isFour = false;

            if (curveList.Count == 4)
            {
                // Only the first of the four edges is used, so which side of a four-edged face
                // becomes the cut depends on the order of edges in the loop.
                Line tempLine = curveList[0]  as Line;
                if (tempLine == null) 
                {
                    return null;
                }
                isFour = true;
                elemLine = tempLine;
            }else if (curveList.Count == 2)
            {
                Line tempLine = curveList[0] as Line;
                if (tempLine != null)
                {
                    return null;
                }
                foreach (Curve tempcrv in curveList)
                {
                    if (tempcrv is Arc)
                    {
                        return null;
                    }
                }

                Curve firstCurve = curveList[0];
                Curve secCurve = curveList[1];
                XYZ fristP0 = firstCurve.GetEndPoint(0);
                XYZ fristP1 = firstCurve.GetEndPoint(1);
                XYZ secP0 = secCurve.GetEndPoint(0);
                XYZ secP1 = secCurve.GetEndPoint(1);

                // Get Max Line
                List<double> allDistance = new List<double>();
                // The six distances cover every pairing of the four end points, in the order the
                // switch below depends on. Index 0 is the first curve's own chord, indexes 1 to 4
                // join the first curve to the second, and index 5 is the second curve's chord.
                allDistance.Add(fristP0.DistanceTo(fristP1));
                allDistance.Add(fristP0.DistanceTo(secP0));
                allDistance.Add(fristP0.DistanceTo(secP1));
                allDistance.Add(fristP1.DistanceTo(secP0));
                allDistance.Add(fristP1.DistanceTo(secP1));
                allDistance.Add(secP0.DistanceTo(secP1));

                // IndexOf returns the first maximum, so on a tie the earlier pairing wins.
                // Example: a first curve from (0,0) to (4,0) and a second from (4,0) to (0,0) give
                // distances 4, 4, 0, 0, 4, 4, and index 0 is chosen.
                int indexOfMax = allDistance.IndexOf(allDistance.Max());

                switch (indexOfMax)
                {
                    case 0:
                        elemLine = Line.CreateBound(curveList[0].GetEndPoint(0), curveList[0].GetEndPoint(1));
                        break;
                    case 1:
                        elemLine = Line.CreateBound(curveList[0].GetEndPoint(0), curveList[1].GetEndPoint(0));
                        break;
                    case 2:
                        elemLine = Line.CreateBound(curveList[0].GetEndPoint(0), curveList[1].GetEndPoint(1));
                        break;
                    case 3:
                        elemLine = Line.CreateBound(curveList[0].GetEndPoint(1), curveList[1].GetEndPoint(0));
                        break;
                    case 4:
                        elemLine = Line.CreateBound(curveList[0].GetEndPoint(1), curveList[1].GetEndPoint(1));
                        break;
                    case 5:
                        elemLine = Line.CreateBound(curveList[1].GetEndPoint(0), curveList[1].GetEndPoint(1));
                        break;
                }
                // isFour now marks that a segment was chosen, whether the face had four edges or
                // two.
                isFour = true;
            }
        

            if (isFour == true)
            {
                XYZ pt0 = elemLine.GetEndPoint(0);
                XYZ pt1 = elemLine.GetEndPoint(1);
                IList<Element> result;
                result = getInterElemBySolid(
                    pt0,
                    pt1,
                    XYZ.BasisZ);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Runs three category-limited collectors with the same solid filter, merges their results,
        /// and drops any element whose category flag is off. An element counts when its geometry
        /// intersects the slab from CreateSolid. The normal argument only sets the slab's sideways
        /// direction; the extrusion itself always runs along world Z.
        /// </summary>
        public IList<Element> getInterElemBySolid(
            XYZ pt0,
            XYZ pt1,
            XYZ normal)
        { 
            Solid solid = CreateSolid(pt0, pt1, normal);

            ElementIntersectsSolidFilter solidfilter = new ElementIntersectsSolidFilter(solid);

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> result = collector.OfCategory(BuiltInCategory.OST_Walls)
                                        .WherePasses(solidfilter)
                                        .ToElements();
   
            FilteredElementCollector collector1 = new FilteredElementCollector(doc);
            IList<Element> result1 = collector1.OfCategory(BuiltInCategory.OST_Floors)
                                               .WherePasses(solidfilter)
                                               .ToElements();
            FilteredElementCollector collector2 = new FilteredElementCollector(doc);
            IList<Element> result2 = collector2.OfCategory(BuiltInCategory.OST_StructuralFraming)
                    .WherePasses(solidfilter)
                    .ToElements();

            IList<Element> allInterElems = (
                from elem in result
                    .Concat<Element>(result1)
                    .Concat<Element>(result2)
                where panduanCategory(elem)
                select elem
                ).ToList();

            return allInterElems;
        }

        /// <summary>
        /// Builds a slab 0.001 thick along the segment. A rectangular profile is placed in a frame
        /// whose X axis is the segment direction, extruded 10 up and 10 down along world Z, and the
        /// two halves are united. Example: pt0 (0,0,0), pt1 (10,0,0) and normal Z give sdXYZ = Y,
        /// upXYZ = Z, width 4.991 and origin (5,0,5). The profile then lies at z = 0 from x = 0.009
        /// to x = 9.991, and the solid spans z = -10 to 10.
        /// </summary>
        public Solid CreateSolid(XYZ pt0, XYZ pt1, XYZ normal)
        {
            double width = pt0.DistanceTo(pt1) / 2 + 0.001;
            XYZ directionXYZ = (pt1 - pt0).Normalize();
            XYZ sdXYZ = normal.CrossProduct(directionXYZ).Normalize();
            XYZ upXYZ = directionXYZ.CrossProduct(sdXYZ).Normalize();

            // Pulling each end in by 0.01 and then widening by 0.001 leaves the slab 0.009 short
            // of each end point. Elements met only at the segment's end points therefore fall
            // outside it.
            XYZ npt0 = pt0 + 0.01 * directionXYZ;
            XYZ npt1 = pt1 - 0.01 * directionXYZ;

            width = npt0.DistanceTo(npt1) / 2 + 0.001;
            double height = 10.0;
            double thickness = 0.001;


            Transform ts = Transform.Identity;
            // Placing the origin height/2 along upXYZ and the profile at local z = -height/2 puts
            // the profile back in the plane of the segment whenever upXYZ is world Z.
            ts.Origin = (npt0 + npt1) / 2 + upXYZ * height / 2;
            ts.BasisX = directionXYZ;
            ts.BasisY = sdXYZ;
            ts.BasisZ = upXYZ;

            Line linetop = Line.CreateBound(ts.OfPoint(new XYZ(-width, -thickness / 2, -height / 2)), ts.OfPoint(new XYZ(width, -thickness / 2, -height / 2)));
            Line linebottom = Line.CreateBound(ts.OfPoint(new XYZ(width, thickness / 2, -height / 2)), ts.OfPoint(new XYZ(-width, thickness / 2, -height / 2)));

            Line lleft = Line.CreateBound(ts.OfPoint(new XYZ(-width, thickness / 2, -height / 2)), ts.OfPoint(new XYZ(-width, -thickness / 2, -height / 2)));
            Line lright = Line.CreateBound(ts.OfPoint(new XYZ(width, -thickness / 2, -height / 2)), ts.OfPoint(new XYZ(width, thickness / 2, -height / 2)));

            // The four edges are appended head to tail (bottom, left, top, right), so the loop is
            // closed and contiguous as the extrusion requires.
            CurveLoop citem = new CurveLoop();
            citem.Append(linebottom);
            citem.Append(lleft);
            citem.Append(linetop);
            citem.Append(lright);

            List<CurveLoop> sd = new List<CurveLoop>();
            sd.Add(citem);
            XYZ pt = new XYZ(0, 0, 1);
            // Extruding both ways from the same profile and uniting the two halves gives a slab 20
            // tall, centred on the segment's height.
            Solid sp1 = GeometryCreationUtilities.CreateExtrusionGeometry(sd, pt, height);

            Solid sp2 = GeometryCreationUtilities.CreateExtrusionGeometry(sd, -1.0 * pt, height);

            Solid result = BooleanOperationsUtils.ExecuteBooleanOperation(sp1, sp2, BooleanOperationsType.Union);
            return result;
        }

    /// <summary>
    /// Selection filter for picking cutters. It accepts only ModelLine and DetailLine elements, and
    /// AllowReference rejects every reference.
    /// </summary>
    public class LineSelectionFilter: ISelectionFilter
        {
            public bool AllowElement(Autodesk.Revit.DB.Element element)
            {
                if (element is ModelLine 
                    || element is DetailLine)
                {
                    return true;
                }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }
    }
}
