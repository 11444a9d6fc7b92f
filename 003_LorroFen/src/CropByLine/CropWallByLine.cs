/*
 * Builds a Revit wall and a set of selected lines into a form for plane intersection. The
 * constructor reads the endpoints of the wall's location line. Only when that line is level does
 * it flatten every selected line onto the wall's elevation. The flattened lines are stored in
 * modifyLines.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Selection;

namespace CropByLine
{
    public partial class CropWallByLine
    {
        private Document doc;
        private Wall cropWall;
        private IList<Line> selectLines;
        /// <summary>
        /// This stays null when the constructor returns early for a sloped wall line.
        /// </summary>
        private IList<Line> modifyLines;
        private XYZ wallPt0;
        private XYZ wallPt1;

        public CropWallByLine(Document idoc, Element elem, IList<Line> iselectLines)
        {
            doc = idoc;
            cropWall = elem as Wall;
            selectLines = iselectLines;
            LocationCurve locationCurve = cropWall.Location as LocationCurve;
            Line lc = locationCurve.Curve as Line;
            wallPt0 = lc.GetEndPoint(0);
            wallPt1 = lc.GetEndPoint(1);
            // With endpoint Z values of 0 and 0.002, the difference exceeds 0.001, so flattening
            // is skipped.
            if (Math.Abs(wallPt1.Z - wallPt0.Z) > 0.001) return;
            modifyLineZ();
        }
        #region 裁剪墙

        /// <summary>
        /// This is the straight-line distance to wallPt0, not a distance measured along the wall.
        /// </summary>
        private double DistanceFromWallStart(XYZ point) => point.DistanceTo(wallPt0);

        /// <summary>
        /// 把所选线移到墙线高度，以求平面交点
        /// </summary>
        private void modifyLineZ()
        {
            modifyLines = new List<Line>();
            foreach (Line selectline in selectLines)
            {
                XYZ selectPt0 = selectline.GetEndPoint(0);
                XYZ selectPt1 = selectline.GetEndPoint(1);
                // Each endpoint keeps its X and Y and takes wallPt0.Z, so a vertical selected line
                // collapses to one point.
                modifyLines.Add(Line.CreateBound(new XYZ(selectPt0.X, selectPt0.Y, wallPt0.Z), new XYZ(selectPt1.X, selectPt1.Y, wallPt0.Z)));
            }
        }
    }
}

#endregion
