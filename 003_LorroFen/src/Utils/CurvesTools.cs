/*
 * Builds new Revit Line and Arc geometry from model curves on one line style. It either cuts a
 * picked curve into pieces offset sideways by a given distance, or redraws a selected set of
 * curves. CalculateGridSegments works from one picked curve and point; it gets its anchor points
 * as PointOnCurve lists from FindThreePoints, FindCloseAndFarIntersections or
 * GetSortedIntersectingPoints. CalculateGridSegmentsWindow works over a list of curves through
 * GetEnds and GetSortedIntersectingPointsSelection. Anchor lists are sorted and used as
 * consecutive pairs, and each arc is rebuilt through three points found by cutting a circle with
 * lines from its centre. The static LayerNameOfCurve must be set before the methods that query the
 * document run.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Utils
{
  /// <summary>
  /// All members are static, and the only state they share is LayerNameOfCurve, which both
  /// document-querying methods read.
  /// </summary>
  internal class CurvesTools
  {
    /// <summary>
    /// Line-style name that picks which CurveElements count as neighbouring curves; a null value
    /// matches no element, since string.Equals(null) returns false.
    /// </summary>
    public static string LayerNameOfCurve;

    /// <summary>
    /// The curve that ends a piece at the point: the neighbouring curve stored for it, or, where
    /// that is the arc itself, the ray from the arc's centre through the point.
    /// </summary>
    static Curve NeighbourOrRay(Document doc, Arc arc, PointOnCurve point)
    {
      // Points whose grid matches the picked arc are its own end points, so no neighbour exists
      // there. The ray is unbounded, so it reaches the offset circle whether the radius grew or
      // shrank.
      return point.grid == arc ? VerTools.CreateUnbound(doc.Application.Create, arc.Center, point.pt - arc.Center) : point.grid;
    }

    /// <summary>
    /// Returns the picked curve's two ends plus every point where a layer curve crosses it, sorted,
    /// or null when no layer curve crosses it.
    /// </summary>
    public static List<PointOnCurve> GetSortedIntersectingPoints(Document doc, Curve grid)
    {
      var collector = new FilteredElementCollector(doc);
      collector.OfClass(typeof(CurveElement));
      // Every CurveElement in the document with a matching line style is a candidate; the picked
      // curve is passed separately as grid.
      var Curves = collector.Cast<CurveElement>().Where(elem => elem.LineStyle.Name.Equals(LayerNameOfCurve));
      var Curves1 = new List<Curve>();
      foreach (CurveElement Curve in Curves)
      {
        Curves1.Add(Curve.GeometryCurve);
      }
      // Only curves whose Intersect result is Overlap are kept, so the loop below reads
      // intersection results only for crossing curves.
      var girds = GetIntersectingGrids(grid, true, Curves1); //获取相交图元
      var curve1 = grid;
      var ptColl = new List<PointOnCurve>();
      // Null rather than an empty list means no crossing curve; the ByDividedSegments branch then
      // offsets the whole curve as one piece.
      if (girds.Count == 0) return null;
      foreach (Curve curve in girds)
      {
        //过所有端点创建投影交点模式线
        var curvetemp = curve;
        // One neighbour can cross several times, such as a line crossing an arc twice, and each
        // crossing becomes its own entry.
        curve1.Intersect(curvetemp, out var resultArray);
        //存在轴线相交此线情况存储交点
        if (resultArray != null)
        {
          foreach (IntersectionResult result in resultArray)
          {
            var point = new PointOnCurve();                       //point.grid为方便做轴线相交计算设计，其中这是与XYZ一致的信息
            point.pt = result.XYZPoint;                           //交点
            point.grid = curve;                                   //交点的线
            point.distanceToStart = GridTools.GetDistancetoCurveStart(curve1, result.XYZPoint);    //点距离起点的距离
            ptColl.Add(point);
          }
        }
      }
      //存储直线轴线的端点
      var casePointOnCurve1 = new PointOnCurve();
      // The ends carry grid itself as their curve, which is how NeighbourOrRay later tells an end
      // from a crossing.
      casePointOnCurve1.pt = VerTools.GetCurveEndPoint(grid, 0); //轴线的起点
      casePointOnCurve1.grid = curve1;                                //轴线起点的线
      casePointOnCurve1.distanceToStart = GridTools.GetDistancetoCurveStart(curve1, VerTools.GetCurveEndPoint(grid, 0));   //点距离起点的距离
      ptColl.Add(casePointOnCurve1);
      var casePointOnCurve2 = new PointOnCurve();
      casePointOnCurve2.pt = VerTools.GetCurveEndPoint(grid, 1); //轴线的终点
      casePointOnCurve2.grid = curve1;                                //轴线终点的线
      casePointOnCurve2.distanceToStart = GridTools.GetDistancetoCurveStart(curve1, VerTools.GetCurveEndPoint(grid, 1));   //点距离起点的距离
      ptColl.Add(casePointOnCurve2);
      //按距离起点距离排序
      ptColl.Sort();
      return ptColl;
    }

    //segments存储起点到终点构成的分段
    public static List<Curve> CalculateGridSegments(CurveDriveInsertMode insertGridMode, Document doc, Curve grid, XYZ pt, double elementOffset)
    {
      // Builds the offset pieces for one pick pt on grid. In each mode, the anchor nearer the pick
      // becomes endPoint2. Lines of 0.03 or less and arcs whose ends lie within a combined 0.02 of
      // the through point are dropped. Unknown modes return the empty list.
      XYZ endPoint1 = null; //构建用直线起点
      XYZ endPoint2 = null; //构架用直线终点
      XYZ casePt1;          //绘制线的起点
      XYZ casePt2;          //绘制线的终点
      var dDistance = 0.0;
      var re = new List<Curve>();
      if (insertGridMode == CurveDriveInsertMode.ByMidPoint)
      {
        // FindThreePoints returns start, pick and end, or null for a closed circle; the
        // closed-circle branch below never reads ptColl.
        var ptColl = FindThreePoints(grid, pt);
        Line line = null;

        //创建直线
        if (grid is Line)
        {
          if (insertGridMode == CurveDriveInsertMode.ByMidPoint)
          {
            // The end nearer the pick becomes endPoint2 and the far end endPoint1, so the new line
            // runs from the far end toward the pick's end.
            if (pt.DistanceTo(ptColl[0].pt) < pt.DistanceTo(ptColl[2].pt))
            {
              endPoint2 = ptColl[0].pt;
              endPoint1 = ptColl[2].pt;
            }
            else
            {
              endPoint2 = ptColl[2].pt;
              endPoint1 = ptColl[0].pt;
            }
          }

          if (endPoint2.DistanceTo(endPoint1) > 0.03)
          {
            //距离轴线向左构造直线
            var vLine = endPoint2 - endPoint1;
            // vOff is the unit XY direction rotated 90° counter-clockwise, to the left when
            // walking from endPoint1 to endPoint2. For example, (0,0,0) to (10,0,0) gives
            // dDistance 10 and vOff (0,1,0), so an offset of 2 yields a line from (0,2,0) to
            // (10,2,0).
            dDistance = Math.Sqrt(vLine.X * vLine.X + vLine.Y * vLine.Y);
            var vOff = new XYZ(-1 * vLine.Y / dDistance, vLine.X / dDistance, 0);
            casePt1 = endPoint1 + vOff * elementOffset;
            casePt2 = endPoint2 + vOff * elementOffset;
            line = VerTools.CreateLineBound(doc.Application.Create, casePt1, casePt2);
            re.Add(line);
          }
        }
        else if (grid is Arc)
        {
          var g1 = grid as Arc;
          //整圆则绘制两个半圆
          if (Math.Abs(g1.Length - 2 * Math.PI * g1.Radius) < 0.01)
          {
            // A closed circle has no ends to measure from, so it becomes two half arcs on a
            // horizontal plane through the centre, 0 to π and π to 2π. They keep the original
            // radius, and elementOffset is not applied.
            var arcPlane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), g1.Center);
            var arc1 = VerTools.CreateArc(doc.Application.Create, arcPlane, g1.Radius, 0, 1 * Math.PI);
            var arc2 = VerTools.CreateArc(doc.Application.Create, arcPlane, g1.Radius, 1 * Math.PI, 2 * Math.PI);
            re.Add(arc1);
            re.Add(arc2);
          }
          else
          {
            PointOnCurve ptColl1 = null;
            PointOnCurve ptColl2 = null;
            if (insertGridMode == CurveDriveInsertMode.ByMidPoint)
            {
              // Same choice as for lines: ptColl2 is the end nearer the pick and ptColl1 the far
              // end.
              if (pt.DistanceTo(ptColl[0].pt) < pt.DistanceTo(ptColl[2].pt))
              {
                ptColl2 = ptColl[0];
                ptColl1 = ptColl[2];
              }
              else
              {
                ptColl2 = ptColl[2];
                ptColl1 = ptColl[0];
              }
            }
            endPoint1 = ptColl1.pt;
            endPoint2 = ptColl2.pt;
            // The pick is moved to the centre's height so that vLine is measured in the arc's
            // plane.
            var newPt = new XYZ(pt.X, pt.Y, g1.Center.Z);
            var vLine = endPoint2 - newPt;
            dDistance = Math.Sqrt(vLine.X * vLine.X + vLine.Y * vLine.Y);
            var vOff = new XYZ(-1 * vLine.Y / dDistance, vLine.X / dDistance, 0);
            var vLine2 = endPoint2 - g1.Center;
            var dRadius = 0.0;//新生成圆弧的半径

            // The side follows how the pick sits relative to the near end. With centre (0,0,0), R
            // 10, near end (10,0,0) and pick (0,10,0), vOff is (0.707,0.707,0), 45° from the
            // radial (10,0,0), so the radius becomes R + offset. A pick at (0,-10,0) gives 135°
            // and R − offset.
            if (vOff.AngleTo(vLine2) < Constant.Pi() * 0.5)
              dRadius = 1 * elementOffset + g1.Radius;
            else
              dRadius = g1.Radius - 1 * elementOffset;
            //生成新圆
            var arcPlane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), g1.Center);
            //创建新圆弧
            var arc = VerTools.CreateArc(doc.Application.Create, arcPlane, dRadius, 0, 2 * Math.PI);
            XYZ casePt11 = null;//弧弧的交点判断两个点距离起始点最近
            // Rays from the centre through the far and near ends meet the offset circle at the new
            // arc's two ends.
            var line4 = VerTools.CreateUnbound(doc.Application.Create, g1.Center, ptColl1.pt - g1.Center);

            GridTools.GetArcLineIntersectPt(arc, line4, endPoint1, out casePt11);
            XYZ casePt21 = null;
            line4 = VerTools.CreateUnbound(doc.Application.Create, g1.Center, ptColl2.pt - g1.Center);
            GridTools.GetArcLineIntersectPt(arc, line4, endPoint2, out casePt21);
            //求垂直点
            var line1 = VerTools.CreateLineBound(doc.Application.Create, g1.Center, newPt + 20 * (newPt - g1.Center));
            XYZ casePt3 = null;
            var ptTest = new XYZ(0, 0, 0);
            GridTools.GetArcLineIntersectPt(arc, line1, ptTest, out casePt3);
            // The three-point arc is built only when its two ends are not both within a combined
            // 0.02 of the through point.
            if ((casePt11.DistanceTo(casePt3) + casePt21.DistanceTo(casePt3)) > 0.02)
            {
              var arc1 = VerTools.CreateArc(doc.Application.Create, casePt11, casePt21, casePt3);
              re.Add(arc1);
            }
          }
        }
      }
      else if (insertGridMode == CurveDriveInsertMode.ByCurrentSegment)
      {
        var axisExtend = false;
        // The returned list holds, in order: the sorted neighbour before the pick, the neighbour
        // after it, the first and last sorted points, and the pick itself with its grid set to
        // grid. Index 4 is therefore always the picked curve.
        var ptColl = FindCloseAndFarIntersections(doc, grid, pt, ref axisExtend);
        if (ptColl == null)
          return re;

        // axisExtend is set when the pick sorts before the first or after the last point, where
        // one neighbour is null. The user is told and nothing is drawn.
        if (axisExtend || ptColl.Count < 4)
        {
          MessageBox.Show("所选中的点不在两个相交轴线段之间，无法创建构件");
          return re;
        }

        Line line = null;
        //创建直线

        if (ptColl[4].grid is Line)
        {
          if (insertGridMode == CurveDriveInsertMode.ByCurrentSegment)
          {
            // Example: grid runs from (0,0,0) to (30,0,0), is crossed at x 10 and 20, and the pick
            // is at (14,0,0). The pick is 4 from (10,0,0) and 6 from (20,0,0), so endPoint2 =
            // (10,0,0) and endPoint1 = (20,0,0). Then vOff = (0,-1,0), and the piece runs from x
            // 20 to x 10 on the −Y side.
            if (pt.DistanceTo(ptColl[0].pt) < pt.DistanceTo(ptColl[1].pt))
            {
              endPoint2 = ptColl[0].pt;
              endPoint1 = ptColl[1].pt;
            }
            else
            {
              endPoint2 = ptColl[1].pt;
              endPoint1 = ptColl[0].pt;
            }

          }
          else if (insertGridMode == CurveDriveInsertMode.ByMidPoint)
          {
            if (pt.DistanceTo(ptColl[2].pt) < pt.DistanceTo(ptColl[3].pt))
            {
              endPoint2 = ptColl[2].pt;
              endPoint1 = ptColl[3].pt;
            }
            else
            {
              endPoint2 = ptColl[3].pt;
              endPoint1 = ptColl[2].pt;
            }
          }

          if (endPoint2.DistanceTo(endPoint1) > 0.03)
          {
            //距离轴线向左构造直线
            var vLine = endPoint2 - endPoint1;
            dDistance = Math.Sqrt(vLine.X * vLine.X + vLine.Y * vLine.Y);
            var vOff = new XYZ(-1 * vLine.Y / dDistance, vLine.X / dDistance, 0);
            casePt1 = endPoint1 + vOff * elementOffset;
            casePt2 = endPoint2 + vOff * elementOffset;
            line = VerTools.CreateLineBound(doc.Application.Create, casePt1, casePt2);
            re.Add(line);
          }
        }
        else if (ptColl[4].grid is Arc)
        {
          PointOnCurve ptColl1 = null;
          PointOnCurve ptColl2 = null;

          // ptColl1 and ptColl2 keep the whole PointOnCurve, not only the point, because their
          // grid decides which curve the offset circle is cut against.
          if (insertGridMode == CurveDriveInsertMode.ByCurrentSegment)
          {
            if (pt.DistanceTo(ptColl[0].pt) < pt.DistanceTo(ptColl[1].pt))
            {
              ptColl2 = ptColl[0];
              ptColl1 = ptColl[1];
            }
            else
            {
              ptColl2 = ptColl[1];
              ptColl1 = ptColl[0];
            }
          }
          else if (insertGridMode == CurveDriveInsertMode.ByMidPoint)
          {
            if (pt.DistanceTo(ptColl[2].pt) < pt.DistanceTo(ptColl[3].pt))
            {
              ptColl2 = ptColl[2];
              ptColl1 = ptColl[3];
            }
            else
            {
              ptColl2 = ptColl[3];
              ptColl1 = ptColl[2];
            }
          }

          endPoint1 = ptColl1.pt;
          endPoint2 = ptColl2.pt;
          // The pick is raised or lowered to the centre's height before the side test, as in the
          // midpoint mode.
          var newPt = new XYZ(pt.X, pt.Y, ((Arc)ptColl[4].grid).Center.Z);
          var vLine = endPoint2 - newPt;
          dDistance = Math.Sqrt(vLine.X * vLine.X + vLine.Y * vLine.Y);
          var vOff = new XYZ(-1 * vLine.Y / dDistance, vLine.X / dDistance, 0);
          var g1 = ptColl[4].grid as Arc;//转换为圆
          var vLine2 = endPoint2 - g1.Center;
          var dRadius = 0.0;//新生成圆弧的半径

          if (vOff.AngleTo(vLine2) < Constant.Pi() * 0.5)//判断圆心是在凹侧还是凸侧
            dRadius = 1 * elementOffset + g1.Radius;//在凹侧则进一定距离生成新圆
          else
            dRadius = g1.Radius - 1 * elementOffset;//反之向外侧生成新圆
          //生成新圆
          var arcPlane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), g1.Center);
          //创建新圆弧
          var arc = VerTools.CreateArc(doc.Application.Create, arcPlane, dRadius, 0, 2 * Math.PI);
          XYZ casePt11 = null;//弧弧的交点判断两个点距离起始点最近
          // Here the arc's ends are where the offset circle meets the neighbouring curves. The
          // curve's own ends are in the list, so a neighbour can be the picked arc itself; there
          // the radial rays used for a midpoint pick are taken.
          GridTools.GetArcLineIntersectPt(arc, NeighbourOrRay(doc, g1, ptColl1), endPoint1, out casePt11);
          XYZ casePt21 = null;
          GridTools.GetArcLineIntersectPt(arc, NeighbourOrRay(doc, g1, ptColl2), endPoint2, out casePt21);
          //求垂直点
          var line1 = VerTools.CreateLineBound(doc.Application.Create, g1.Center, newPt + 20 * (newPt - g1.Center));
          XYZ casePt3 = null;
          var ptTest = new XYZ(0, 0, 0);
          GridTools.GetArcLineIntersectPt(arc, line1, ptTest, out casePt3);
          // Same 0.02 test as in the midpoint mode: nearly coincident points build no arc.
          if ((casePt11.DistanceTo(casePt3) + casePt21.DistanceTo(casePt3)) > 0.02)
          {
            var arc1 = VerTools.CreateArc(doc.Application.Create, casePt11, casePt21, casePt3);
            re.Add(arc1);
          }
        }

      }
      else if (insertGridMode == CurveDriveInsertMode.ByDividedSegments) //过所有端点创建投影交点模式线
      {
        //分段模型线
        var ptColl = GetSortedIntersectingPoints(doc, grid);

        // ptColl holds grid's ends and all crossings with layer curves, or null when none cross.
        // ptColl1 will list them from the end away from the pick.
        var ptColl1 = new List<PointOnCurve>();
        PointOnCurve pt1 = null;
        PointOnCurve pt2 = null;
        //创建模型线
        if (ptColl != null)
        {
          //选点与轴线起点距离近，则排序按距离减序
          if (pt.DistanceTo(ptColl[0].pt) < pt.DistanceTo(ptColl[ptColl.Count - 1].pt))
          {
            //距离递减
            for (var i = ptColl.Count - 1; i >= 0; i--)
            {
              ptColl1.Add(ptColl[i]);
            }
            // If the pick is nearer the first point, the order is reversed, so ptColl1 always
            // finishes at the end nearer the pick, which becomes endPoint2.
            pt1 = ptColl[ptColl.Count - 1];
            pt2 = ptColl[0];
          }
          else   //所选点位与轴线离终点距离近，则排序按距离增序
          {
            for (var i = 0; i < ptColl.Count; i++)
            {
              ptColl1.Add(ptColl[i]);
            }
            pt1 = ptColl[0];
            pt2 = ptColl[ptColl.Count - 1];
          }
          //创建线
          endPoint1 = pt1.pt;
          endPoint2 = pt2.pt;

          if (grid is Line)//直线只区分起点 终点
          {
            var vLine = endPoint2 - endPoint1;
            dDistance = Math.Sqrt(vLine.X * vLine.X + vLine.Y * vLine.Y);
            // One vOff, taken from the far end toward the near end, is used for every piece, so
            // all pieces lie on the same side. Ends (0,0,0) and (30,0,0) with a crossing at 10 and
            // a pick near x 30 give pieces 0–10 and 10–30, both shifted by (0,1,0) times the
            // offset.
            var vOff = new XYZ(-1 * vLine.Y / dDistance, vLine.X / dDistance, 0);

            for (var i = 0; i < ptColl1.Count - 1; i++)
            {
              casePt1 = ptColl1[i].pt + vOff * elementOffset;
              casePt2 = ptColl1[i + 1].pt + vOff * elementOffset;
              if (casePt1.DistanceTo(casePt2) > 0.03)
              {
                var line = VerTools.CreateLineBound(doc.Application.Create, casePt1, casePt2);
                re.Add(line);
              }
            }
          }
          else if (grid is Arc)//圆弧需要考虑分段中点到圆心的向量的方向 处理轴段的圆弧不在绘制在需要的路径上
          {
            var newPt = new XYZ(pt.X, pt.Y, 0);
            var vLine = endPoint2 - newPt;
            dDistance = Math.Sqrt(vLine.X * vLine.X + vLine.Y * vLine.Y);
            var vOff = new XYZ(-1 * vLine.Y / dDistance, vLine.X / dDistance, 0);
            var g1 = grid as Arc;
            var vLine2 = endPoint2 - g1.Center;
            var dRadius = 0.0;//新生成圆弧的半径

            // The radius side is decided once from the whole curve's near end, so every piece lies
            // on one circle.
            if (vOff.AngleTo(vLine2) < Constant.Pi() * 0.5)
              dRadius = 1 * elementOffset + g1.Radius;
            else
              dRadius = g1.Radius - 1 * elementOffset;
            //生成新圆
            var arcPlane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), g1.Center);
            //创建新圆弧
            var arc = VerTools.CreateArc(doc.Application.Create, arcPlane, dRadius, 0, 2 * Math.PI);

            XYZ casePt11 = null;
            XYZ casePt21 = null;//相邻点的交点
            XYZ casePtm = null;//中点
            XYZ casePt31 = null;//垂直点
            Line line1 = null;
            Arc arc1 = null;
            for (var i = 0; i < ptColl1.Count - 1; i++)
            {
              // Each piece ends where the offset circle meets the curve stored for that point, or
              // the ray from the centre at the curve's own ends. A
              // null result drops only that piece.
              GridTools.GetArcLineIntersectPt(arc, NeighbourOrRay(doc, g1, ptColl1[i]), ptColl1[i].pt, out casePt11);
              GridTools.GetArcLineIntersectPt(arc, NeighbourOrRay(doc, g1, ptColl1[i + 1]), ptColl1[i + 1].pt, out casePt21);
              if (casePt11 != null && casePt21 != null)
              {
                // casePtm is the chord midpoint, and the segment from the centre through it, 31
                // times its radial length, crosses the offset circle on that side. Its distances
                // to the two ends add up to the chord length, so chords of 0.02 or less are
                // dropped.
                casePtm = 0.5 * (casePt11 + casePt21);
                line1 = VerTools.CreateLineBound(doc.Application.Create, arc.Center, casePtm + (casePtm - arc.Center) * 30);
                GridTools.GetArcLineIntersectPt(arc, line1, casePtm, out casePt31);
                if (casePt11.DistanceTo(casePtm) + casePt21.DistanceTo(casePtm) > 0.02)
                {
                  arc1 = VerTools.CreateArc(doc.Application.Create, casePt11, casePt21, casePt31);
                  re.Add(arc1);
                }
              }
            }

          }
        }
        else//没有相交线段创建单线
        {

          // With no crossing curve, the whole curve is offset as one piece between its own ends.
          endPoint1 = VerTools.GetCurveEndPoint(grid, 0);
          endPoint2 = VerTools.GetCurveEndPoint(grid, 1);
          if (grid is Line)//直线只区分起点 终点
          {
            var vLine = endPoint2 - endPoint1;
            dDistance = Math.Sqrt(vLine.X * vLine.X + vLine.Y * vLine.Y);
            var vOff = new XYZ(-1 * vLine.Y / dDistance, vLine.X / dDistance, 0);
            // The offset side is left of the direction from the curve's first end to its second.
            casePt1 = endPoint1 + vOff * elementOffset;
            casePt2 = endPoint2 + vOff * elementOffset;
            if (casePt1.DistanceTo(casePt2) > 0.03)
            {
              var line = VerTools.CreateLineBound(doc.Application.Create, casePt1, casePt2);
              re.Add(line);
            }
          }
          else//圆弧需要考虑分段中点到圆心的向量的方向 处理轴段的圆弧不在绘制在需要的路径上
          {
            var newPt = new XYZ(pt.X, pt.Y, 0);
            var vLine = endPoint2 - newPt;
            dDistance = Math.Sqrt(vLine.X * vLine.X + vLine.Y * vLine.Y);
            var vOff = new XYZ(-1 * vLine.Y / dDistance, vLine.X / dDistance, 0);
            var g1 = grid as Arc;
            var vLine2 = endPoint2 - g1.Center;
            var dRadius = 0.0;//新生成圆弧的半径

            if (vOff.AngleTo(vLine2) < Constant.Pi() * 0.5)
              dRadius = 1 * elementOffset + g1.Radius;
            else
              dRadius = g1.Radius - 1 * elementOffset;
            //生成新圆
            var arcPlane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), g1.Center);
            //创建新圆弧
            var arc = VerTools.CreateArc(doc.Application.Create, arcPlane, dRadius, 0, 2 * Math.PI);

            XYZ casePt11 = null;
            XYZ casePt21 = null;//相邻点的交点
            XYZ casePtm = null;//中点
            XYZ casePt31 = null;//垂直点
            Line line1 = null;
            Arc arc1 = null;
            // Segments from the centre to each original end cut the offset circle for the new
            // ends. The through point comes from the line through the arc's normalized midpoint,
            // Evaluate(0.5, true), which lies inside the arc's span.
            var line3 = VerTools.CreateLineBound(doc.Application.Create, g1.Center, VerTools.GetCurveEndPoint(g1, 0));
            Line line4 = VerTools.CreateLineBound(doc.Application.Create, g1.Center, VerTools.GetCurveEndPoint(g1, 1));
            GridTools.GetArcLineIntersectPt(arc, line3, VerTools.GetCurveEndPoint(g1, 0), out casePt11);
            GridTools.GetArcLineIntersectPt(arc, line4, VerTools.GetCurveEndPoint(g1, 1), out casePt21);
            // If either end crossing comes back null, no arc is drawn and the list stays empty.
            if (casePt11 != null && casePt21 != null)
            {
              casePtm = 0.5 * (casePt11 + casePt21);
              line1 = VerTools.CreateLineBound(doc.Application.Create, arc.Center, g1.Evaluate(0.5, true) + (g1.Evaluate(0.5, true) - arc.Center) * 30);
              GridTools.GetArcLineIntersectPt(arc, line1, casePtm, out casePt31);
              if (casePt11.DistanceTo(casePtm) + casePt21.DistanceTo(casePtm) > 0.02)
              {
                arc1 = VerTools.CreateArc(doc.Application.Create, casePt11, casePt21, casePt31);
                re.Add(arc1);
              }
            }
          }
        }
      }
      // The caller receives every kept piece in the order it was built; an empty list means
      // nothing qualified.
      return re;
    }

    /// <summary>
    /// Locates the pick among grid's sorted ends and crossings and returns its two neighbours along
    /// grid. It returns null when the layer has fewer than three curves or no points are found.
    /// </summary>
    public static List<PointOnCurve> FindCloseAndFarIntersections(Document doc, Curve grid, XYZ pt, ref bool axisExtend)
    {
      // Reset first, so a null return always leaves axisExtend false.
      axisExtend = false;
      var collector = new FilteredElementCollector(doc);
      collector.OfClass(typeof(CurveElement));
      var Curves = collector.Cast<CurveElement>().Where(elem => elem.LineStyle.Name.Equals(LayerNameOfCurve));
      IList<Curve> grids = new List<Curve>();
      foreach (CurveElement Curve in Curves)
      {
        grids.Add(Curve.GeometryCurve);
      }
      if (grids.Count < 3)
      {
        return null;
      }
      //获取截面轴线的所有交点
      var ptColl = GetSortedIntersectingPointsSelection(grids, grid);
      // Here every layer curve is intersected, without the Overlap filter used by
      // GetSortedIntersectingPoints.
      if (ptColl == null) return null;
      if (ptColl.Count < 1) return null;
      // Taken before the pick is inserted, so these are always real ends or crossings.
      var startPoint = ptColl[0];//沿指定曲线距离起点最近的点
      var endPoint = ptColl[ptColl.Count - 1];//沿指定曲线距离最远的点
      var curve1 = grid;
      // The pick's sort key is the distance of its projection onto grid, while ptMin keeps the
      // unprojected pick as its point.
      var intersectRelsult = curve1.Project(pt); //判断最近投影点结果
      var xyzPt = intersectRelsult.XYZPoint;//获取投影投影点坐标

      var ptMin = new PointOnCurve();
      ptMin.distanceToStart = GridTools.GetDistancetoCurveStart(grid, xyzPt);
      // A null grid marks the pick so the loop can find it after sorting; every other entry
      // carries a curve.
      ptMin.grid = null;
      ptMin.pt = pt;
      ptColl.Add(ptMin);  //将选点临时加入进行排序
      ptColl.Sort();
      PointOnCurve closePt = null;
      PointOnCurve fardPt = null;
      var i = 0;
      foreach (var pcollObj in ptColl)
      {
        if (pcollObj.grid == null)
        {
          // Example: sorted distances [0, 10, 14, 20, 30] put the pick (14) at index 2, giving 10
          // and 20 as neighbours. A pick at index 0 or at the last index has only one neighbour
          // and sets axisExtend.
          if (i == 0)
          {
            closePt = null;                     //符合大于极限偏移值得情况
            fardPt = ptColl[i + 1];
            axisExtend = true;
            break;
          }
          else if (i == ptColl.Count - 1)
          {
            closePt = ptColl[i - 1];
            fardPt = null;            //符合大于极限偏移值得情况
            axisExtend = true;
            break;
          }
          else //内部的一段
          {
            closePt = ptColl[i - 1];
            fardPt = ptColl[i + 1];
            axisExtend = false;
            break;
          }
        }
        i++;
      }
      // The null neighbour of an end pick is still added, keeping the list at five entries with
      // fixed positions.
      var ptRe = new List<PointOnCurve>();
      ptRe.Add(closePt);
      ptRe.Add(fardPt);
      ptRe.Add(startPoint);
      ptRe.Add(endPoint);
      // The grid is set only after sorting, because during the sort a null grid was what marked
      // the pick.
      ptMin.grid = grid;  //将选点临时加入进行排序进行赋值
      ptRe.Add(ptMin);
      return ptRe;
    }

    public static List<PointOnCurve> FindThreePoints(Curve grid, XYZ pt)
    {
      // A closed circle has no distinct ends, so null is returned, and callers must handle it
      // before indexing.
      if (grid is Arc g1 && Math.Abs(g1.Length - 2 * Math.PI * g1.Radius) < 0.01) //防止整圆
        return null;
      var ptColl = new List<PointOnCurve>();
      //构造1
      var casePointOnCurve0 = new PointOnCurve();
      casePointOnCurve0.pt = VerTools.GetCurveEndPoint(grid, 0);
      casePointOnCurve0.grid = grid;
      // Entries are start, pick and end, with distances 0, the pick's distance and grid.Length.
      // They are added in that order and not sorted.
      casePointOnCurve0.distanceToStart = 0;
      ptColl.Add(casePointOnCurve0);

      var casePointOnCurve1 = new PointOnCurve();
      casePointOnCurve1.distanceToStart = GridTools.GetDistancetoCurveStart(grid, pt);
      casePointOnCurve1.grid = grid;
      casePointOnCurve1.pt = pt;
      ptColl.Add(casePointOnCurve1);

      var casePointOnCurve2 = new PointOnCurve();
      casePointOnCurve2.pt = VerTools.GetCurveEndPoint(grid, 1);
      casePointOnCurve2.grid = grid;
      casePointOnCurve2.distanceToStart = grid.Length;
      ptColl.Add(casePointOnCurve2);
      return ptColl;
    }

    public static List<Curve> CalculateGridSegmentsWindow(CurveDriveInsertMode insertGridMode, Document doc, IList<Curve> grids)
    {
      // Redraws a set of curves without offset. ByExtireNet rebuilds each curve whole;
      // ByDividedNet cuts each curve at its crossings with the curves in the same set. Other modes
      // return an empty list.
      XYZ endPoint1 = null; //构建用直线起点
      XYZ endPoint2 = null; //构架用直线终点

      var re = new List<Curve>();
      Curve grid = null;
      if (insertGridMode == CurveDriveInsertMode.ByExtireNet)
      {
        for (var i = 0; i < grids.Count; i++)
        {
          grid = grids[i];
          // GetEnds returns null only for a closed circle, so Line entries always have two ends.
          var curve = GetEnds(grid);
          Line line = null;
          //创建直线
          if (grid is Line)
          {
            // A line whose ends differ in X by under 0.001 counts as vertical and is rebuilt from
            // its lower-Y end upward. Any other line is rebuilt from its second end to its first;
            // for example, (0,0,0)→(5,0,0) becomes (5,0,0)→(0,0,0).
            if (Math.Abs(curve[0].pt.X - curve[1].pt.X) < 0.001)
            {
              if (curve[0].pt.Y < curve[1].pt.Y)
              {
                endPoint2 = curve[0].pt;
                endPoint1 = curve[1].pt;
              }
              else
              {
                endPoint2 = curve[1].pt;
                endPoint1 = curve[0].pt;
              }
            }
            else
            {
              endPoint2 = curve[1].pt;
              endPoint1 = curve[0].pt;
            }

            if (endPoint2.DistanceTo(endPoint1) > 0.03)
            {
              line = VerTools.CreateLineBound(doc.Application.Create, endPoint2, endPoint1);
              re.Add(line);
            }
          }
          else if (grid is Arc)
          {
            var g1 = grid as Arc;
            // A closed circle is replaced by two half arcs at its own radius, as in the midpoint
            // mode.
            if (curve == null)//整圆则绘制两个半圆
            {
              var arcPlane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), g1.Center);
              var arc1 = VerTools.CreateArc(doc.Application.Create, arcPlane, g1.Radius, 0, 1 * Math.PI);
              var arc2 = VerTools.CreateArc(doc.Application.Create, arcPlane, g1.Radius, 1 * Math.PI, 2 * Math.PI);
              re.Add(arc1);
              re.Add(arc2);
            }
            else
            {
              var ptColl1 = curve[0];
              var ptColl2 = curve[1];
              endPoint1 = ptColl1.pt;
              endPoint2 = ptColl2.pt;
              // The ray through the arc's midpoint meets the arc at the third point, which lies
              // between the original ends.
              var casePt2 = g1.Evaluate(0.5, true);
              var line1 = VerTools.CreateLineBound(doc.Application.Create, g1.Center, casePt2 + 20 * (casePt2 - g1.Center));
              XYZ casePt1 = null;
              var ptTest = new XYZ(0, 0, 0);
              // The line is cut against g1 itself, not an offset circle, so the rebuilt arc keeps
              // the original radius and ends.
              GridTools.GetArcLineIntersectPt(g1, line1, ptTest, out casePt1);

              // Arcs whose ends lie within a combined 0.02 of the through point are skipped.
              if ((endPoint1.DistanceTo(casePt1) + endPoint2.DistanceTo(casePt1)) > 0.02)
              {
                var arc1 = VerTools.CreateArc(doc.Application.Create, endPoint1, endPoint2, casePt1);
                re.Add(arc1);
              }
            }
          }
        }
      }
      else if (insertGridMode == CurveDriveInsertMode.ByDividedNet)
      {
        for (var i = 0; i < grids.Count; i++)
        {
          grid = grids[i];
          //分段模型线
          var ptColl = GetSortedIntersectingPointsSelection(grids, grid);

          var ptColl1 = new List<PointOnCurve>();
          //列表拷贝
          for (var j = 0; j < ptColl.Count; j++)
          {
            ptColl1.Add(ptColl[j]);
          }
          var pt1 = ptColl[0];

          var pt2 = ptColl[ptColl.Count - 1];
          //创建线
          endPoint1 = pt1.pt;
          endPoint2 = pt2.pt;

          if (grid is Line)//直线只区分起点 终点
          {
            // Consecutive sorted points bound each piece; pieces of 0.03 or less are skipped, and
            // no offset is applied.
            for (var j = 0; j < ptColl1.Count - 1; j++)
            {
              if (ptColl1[j].pt.DistanceTo(ptColl1[j + 1].pt) > 0.03)
              {
                var line = VerTools.CreateLineBound(doc.Application.Create, ptColl1[j].pt, ptColl1[j + 1].pt);
                re.Add(line);
              }
            }
          }
          else if (grid is Arc)//圆弧需要考虑分段中点到圆心的向量的方向 处理轴段的圆弧不在绘制在需要的路径上
          {
            var g1 = grid as Arc;
            XYZ casePtm = null;//中点
            XYZ casePt31 = null;//垂直点

            Line line1 = null;
            Arc arc1 = null;
            for (var j = 0; j < ptColl1.Count - 1; j++)
            {

              casePtm = (0.5 * (ptColl1[j].pt + ptColl1[j + 1].pt));
              // When two points are more than half the circumference apart along the curve, their
              // chord midpoint lies on the far side of the centre from the arc between them, so
              // the segment is turned away from it. For example, with R 10, distances 0 and 40
              // differ by more than 31.4.
              if (Math.Abs(ptColl1[j + 1].distanceToStart - ptColl1[j].distanceToStart) > Math.PI * g1.Radius)
              {
                line1 = VerTools.CreateLineBound(doc.Application.Create, g1.Center, casePtm + (g1.Center - casePtm) * 30);
              }
              else
              {
                line1 = VerTools.CreateLineBound(doc.Application.Create, g1.Center, casePtm + (casePtm - g1.Center) * 30);
              }
              // The crossing with g1 itself gives the through point for the three-point arc
              // between the two original points.
              GridTools.GetArcLineIntersectPt(g1, line1, casePtm, out casePt31);

              if (ptColl1[j].pt.DistanceTo(casePt31) + ptColl1[j + 1].pt.DistanceTo(casePt31) > 0.02)
              {
                arc1 = VerTools.CreateArc(doc.Application.Create, ptColl1[j].pt, ptColl1[j + 1].pt, casePt31);
                re.Add(arc1);
              }
            }
          }
        }
      }
      return re;
    }

    #region 获取两轴线交点信息的接口

    /// <summary>
    /// 获取相交轴线
    /// </summary>
    /// <param name="curve">Curve.</param>
    public static List<Curve> GetIntersectingGrids(Curve curve, bool IsLine, List<Curve> curves)
    {

      // Only Overlap counts; any other SetComparisonResult, such as Disjoint or Equal, leaves the
      // curve out.
      var sCurves = new List<Curve>();
      foreach (var c in curves)
      {
        var re = curve.Intersect(c);
        if (re == SetComparisonResult.Overlap)
        {
          sCurves.Add(c);
        }
      }
      return sCurves;
    }
    /// <summary>
    /// Gets the intersting points based on list.
    /// </summary>
    /// <returns>The intersting points based on list.</returns>
    /// <param name="curve">Curve.</param>
    /// <param name="curves"></param>
    public static List<PointOnCurve> GetSortedIntersectingPoints(Curve curve, List<Curve> curves)
    {
      //与其他轴线的交点
      var girds = GetIntersectingGrids(curve, true, curves); //获取相交图元
      // Unlike the overload that takes a Document, curve's own ends are not added, and an empty
      // list comes back, not null, when nothing crosses.
      var lineRef = curve;
      var grid = girds;
      var ptColl1 = new List<PointOnCurve>(); //暂存数据
      //过所有端点创建投影交点模式线
      foreach (var curvettemp in grid)
      {
        lineRef.Intersect(curvettemp, out var resultArray);

        //存在轴线相交此线情况存储交点
        if (resultArray != null)
        {
          foreach (IntersectionResult result in resultArray)
          {
            var point = new PointOnCurve();   //point.grid为方便做轴线相交计算设计，其中这是与XYZ一致的信息
            point.pt = result.XYZPoint;//交点
            point.grid = curvettemp;                     //交点的线
            point.distanceToStart = GridTools.GetDistancetoCurveStart(lineRef, result.XYZPoint);//点距离起点的距离
            ptColl1.Add(point);               //此处获取点到轴线起点的距离
          }
        }
      }
      // Entries are sorted by PointOnCurve's own comparison; the comment on this line gives
      // distance from the start as the key.
      ptColl1.Sort(); //按距离起点距离排序
      return ptColl1;
    }
    #endregion

    #region 获取两轴线交点信息的接口

    /// <summary>
    /// Gets the ends.
    /// </summary>
    /// <returns>The ends.</returns>
    /// <param name="curve">Curve.</param>
    public static List<PointOnCurve> GetEnds(Curve curve)
    {
      //防止整圆
      if (curve is Arc g1 && Math.Abs(g1.Length - 2 * Math.PI * g1.Radius) < 0.01) return null;
      // distanceToStart is not set on either point; callers here read only pt and grid.
      var re = new List<PointOnCurve>();
      var p1 = new PointOnCurve();
      p1.pt = VerTools.GetCurveEndPoint(curve, 0);
      p1.grid = curve;
      var p2 = new PointOnCurve();
      p2.pt = VerTools.GetCurveEndPoint(curve, 1);
      p2.grid = curve;
      re.Add(p1);
      re.Add(p2);
      return re;
    }
    #endregion

    #region 获取两轴线交点信息的接口

    /// <summary>
    /// 获取曲线端点及其与其他曲线的交点，按距起点的距离排序
    /// </summary>
    /// <param name="grids"></param>
    /// <param name="grid"></param>
    /// <returns></returns>
    public static List<PointOnCurve> GetSortedIntersectingPointsSelection(IList<Curve> grids, Curve grid)
    {
      IList<Curve> girds = grids;
      var curve1 = grid;
      var ptColl = new List<PointOnCurve>();

      //当curve为整圆时便单独对待
      var arc = curve1 as Arc;
      var bArc = false;
      PointOnCurve curveno;
      // A closed circle has no start, so both ends are placed at the centre plus (R,0,0), with
      // distances 0 and 2πR. The first and last entries are then the same point.
      if (arc != null && Math.Abs(arc.Length - 2 * Math.PI * arc.Radius) < 0.01)
      {
        bArc = true;
        curveno = new PointOnCurve();
        curveno.pt = arc.Center + new XYZ(arc.Radius, 0, 0);
        curveno.grid = grid;
        curveno.distanceToStart = 0;
        ptColl.Add(curveno);
        curveno = new PointOnCurve();
        curveno.pt = arc.Center + new XYZ(arc.Radius, 0, 0);
        curveno.grid = grid;
        curveno.distanceToStart = 2 * Math.PI * arc.Radius;
        ptColl.Add(curveno);
      }
      if (!bArc)
      {
        //创建点及距离轴线起点的距离

        //存储直线轴线的端点
        curveno = new PointOnCurve();
        curveno.pt = VerTools.GetCurveEndPoint(grid, 0); //轴线的起点
        curveno.grid = grid;
        curveno.distanceToStart = GridTools.GetDistancetoCurveStart(curve1, VerTools.GetCurveEndPoint(grid, 0));   //点距离起点的距离
        ptColl.Add(curveno);
        //存储直线轴线的端点
        curveno = new PointOnCurve();
        curveno.pt = VerTools.GetCurveEndPoint(grid, 1); //轴线的终点
        curveno.grid = grid;
        curveno.distanceToStart = GridTools.GetDistancetoCurveStart(curve1, VerTools.GetCurveEndPoint(grid, 1));   //点距离起点的距离
        ptColl.Add(curveno);
      }
      // Each crossing records the other curve as its grid, which NeighbourOrRay and the
      // ByDividedNet loop rely on.
      foreach (var curve in girds)
      {
        //过所有端点创建投影交点模式线
        var curvetemp = curve;
        curve1.Intersect(curvetemp, out var resultArray);
        //存在轴线相交此线情况存储交点
        if (resultArray != null)
        {
          foreach (IntersectionResult result in resultArray)
          {
            var point = new PointOnCurve();                       //point.grid为方便做轴线相交计算设计，其中这是与XYZ一致的信息
            point.pt = result.XYZPoint;                           //交点
            point.grid = curve;                                   //交点的线
            point.distanceToStart = GridTools.GetDistancetoCurveStart(curve1, result.XYZPoint);    //点距离起点的距离
            ptColl.Add(point);
          }
        }
      }
      // Sorting mixes the ends in with the crossings, so consecutive entries bound the pieces
      // along the curve.
      ptColl.Sort();//按距离起点距离排序

      return ptColl;
    }
    #endregion
  }
}
