/*
 * Splits one beam into pieces wherever the given lines cross its location curve. modifyLineZ first
 * moves every line to the Z of the beam's start point, so that plan lines can meet the beam in 3D.
 * cropAllBeams then intersects these lines with the beam, keeps the crossing points that lie away
 * from the ends and from each other, and orders them along the curve. One copy of the beam is made
 * per kept point and given the next piece, while the original is left with the last piece.
 * executeCrop runs the two steps in that order, and the caller must have a transaction open for
 * the copies and curve changes.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CropByLine
{
    public class CropBeamByLine
    {
        private Autodesk.Revit.DB.Document doc;
        private FamilyInstance cropBeam;
        private IList<Line> selectLines;
        /// <summary>
        /// Filled by modifyLineZ and read by cropAllBeams. It is never cleared, so running
        /// executeCrop twice intersects the same lines twice.
        /// </summary>
        private IList<Line> modifyModelCurves;

        public CropBeamByLine(Autodesk.Revit.DB.Document idoc, Element elem, IList<Line> iselectLines)
        { 
            doc = idoc;
            cropBeam = elem as FamilyInstance;
            selectLines = iselectLines;
            modifyModelCurves = new List<Line>();
        }

        public void executeCrop()
        {
            modifyLineZ();
            cropAllBeams();
        }


        /// <summary>
        /// Example: a selected line from (0,0,0) to (0,5,0) and a beam starting at z = 12 give a
        /// line from (0,0,12) to (0,5,12). Only the start point's Z is used.
        /// </summary>
        public void modifyLineZ()
        {
            Curve beamCurve = (cropBeam.Location as LocationCurve).Curve;
            double beamZ = beamCurve.GetEndPoint(0).Z;
            foreach (Line selectline in selectLines)
            {
                XYZ selectPt0 = selectline.GetEndPoint(0);
                XYZ selectPt1 = selectline.GetEndPoint(1);
                XYZ modPt0 = new XYZ(selectPt0.X, selectPt0.Y, beamZ);
                XYZ modPt1 = new XYZ(selectPt1.X, selectPt1.Y, beamZ);
                Line modline = Line.CreateBound(modPt0, modPt1);
                modifyModelCurves.Add(modline);
            }
        }

        public void cropAllBeams()
        {
            Curve beamCurve = (cropBeam.Location as LocationCurve).Curve;
            XYZ beamPt0 = beamCurve.GetEndPoint(0);
            XYZ beamPt1 = beamCurve.GetEndPoint(1);
            IList<XYZ> allIntersectPt = new List<XYZ>();
            foreach (Line selectLine in modifyModelCurves)
            {
                IntersectionResultArray resultArray = null;
                SetComparisonResult result = beamCurve.Intersect(selectLine,
                    out resultArray);
                // Only the first intersection point of each line is used.
                if (result == SetComparisonResult.Overlap && resultArray != null && resultArray.Size > 0)
                {
                    XYZ pt0 = resultArray.get_Item(0).XYZPoint;
                    bool boolEqERR = false;
                    double dl = Math.Abs(pt0.DistanceTo(beamPt0));
                    double dl1 = Math.Abs(pt0.DistanceTo(beamPt1));

                    // A point within UtilityTool.cutBeamOffErr of either beam end, or of a point
                    // already kept, is dropped. No piece shorter than that tolerance is made, and
                    // two lines through the same spot produce one cut.
                    if (dl < UtilityTool.cutBeamOffErr || dl1 < UtilityTool.cutBeamOffErr)
                    {
                        boolEqERR = true;
                    }

                    foreach (XYZ op in allIntersectPt)
                    {
                        if (Math.Abs(pt0.DistanceTo(op)) < UtilityTool.cutBeamOffErr)
                        {
                            boolEqERR = true;
                            break;
                        }
                    }

                    if (!boolEqERR)
                    {
                        allIntersectPt.Add(pt0);
                    }
                }
            }

            // Sorting by position along the curve makes the pieces chain end to end. For a beam
            // from 0 to 10 cut at 6 and 3, the copies get 0–3 and 3–6, and the original keeps
            // 6–10.
            IList<XYZ> allIntersectPtList = allIntersectPt.OrderBy(ao => beamCurve.Project(ao).Parameter).ToList();

            XYZ startPt = beamPt0;
            foreach (XYZ nowptin in allIntersectPtList)
            {
                // Copying with a zero offset gives an identical beam in the same place. Its curve
                // is then replaced by the piece running from the previous cut, or from the start,
                // up to this cut.
                ElementId newBeamId = ElementTransformUtils.CopyElement(doc, cropBeam.Id, XYZ.Zero).First();
                Element newBeam = doc.GetElement(newBeamId);
                LocationCurve newBeamLocation = newBeam.Location as LocationCurve;
                newBeamLocation.Curve = boundPiece(beamCurve, startPt, nowptin);
                startPt = nowptin;
            }

            // With no kept points, the original beam is left untouched.
            if (allIntersectPtList.Count > 0)
            {
                (cropBeam.Location as LocationCurve).Curve = boundPiece(beamCurve, startPt, beamPt1);
            }
        }

        /// <summary>
        /// Clones the full curve and bounds the clone between the parameters of the two projected
        /// points. beamCurve is read before any change and the original's curve is replaced only
        /// after all copies exist, so every piece is cut from the same uncut curve.
        /// </summary>
        private Curve boundPiece(Curve curve, XYZ from, XYZ to)
        {
            Curve piece = curve.Clone();
            piece.MakeBound(curve.Project(from).Parameter, curve.Project(to).Parameter);
            return piece;
        }
    }
}
