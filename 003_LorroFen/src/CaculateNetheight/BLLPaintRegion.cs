/*
 * Turns the upward planar faces of a room or floor, from the host model or from a linked model,
 * into curve loops and draws them as filled regions. The two getCurveLoops methods read the
 * element's solid geometry and clean each edge loop through RemoveShortCurves. They choose loops
 * with a test that compares a loop's length with its face's area. The Link variant also moves
 * every loop through the link transform and, for most chosen loops, flattens it to straight lines
 * at Z = 0. paintRegionByLoops then takes such a list and, inside one transaction, adds an
 * optional text note and one filled region per loop in the active view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CaculateNetheight
{
    #region 数据线图实体  
    /// <summary>
    /// 数据线图实体  
    /// </summary>
    class BLLPaintRegion
    {
        #region 除短线

        /// <summary>
        /// Drops curves of 0.8 mm or less and rebuilds the loop from what is left. Returns null
        /// when the remaining curves total under 1; otherwise returns the rebuilt loop, whatever
        /// the later point gathering finds.
        /// </summary>
        private static CurveLoop RemoveShortCurves(CurveLoop loop)
        {
            List<Curve> clis = new List<Curve>();
            foreach (Curve c in loop)
            {
                if (c.ApproximateLength > 2.6246719160104987E-3)
                {
                    clis.Add(c);
                }
            }
            CurveLoop newloop = CurveLoop.Create(clis);
            if (newloop.GetExactLength() < 1)
                return null;
            bool bflag = false;
            List<XYZ> lis = new List<XYZ>();
            foreach (Curve c in newloop)
            {
                if (c is Arc && c.ApproximateLength > 2.6246719160104987E-3)
                {
                    bflag = true;
                    lis.Add(c.GetEndPoint(0));
                    lis.Add(c.GetEndPoint(1));
                    lis.Add((c as Arc).Center);
                }
                else if (c is Arc)
                {
                    continue;
                }
                else if (c is Line)
                {
                    lis.Add(c.GetEndPoint(0));
                    lis.Add(c.GetEndPoint(1));
                }
                else
                {
                    bflag = true;
                    XYZ p1 = c.GetEndPoint(0);
                    XYZ p2 = c.GetEndPoint(1);
                    p1 = new XYZ(Math.Round(p1.X, 5), Math.Round(p1.Y, 5), Math.Round(p1.Z, 5));
                    p2 = new XYZ(Math.Round(p2.X, 5), Math.Round(p2.Y, 5), Math.Round(p2.Z, 5));
                    lis.Add(p1);
                    lis.Add(p2);
                    if (newloop.GetExactLength() > 100)
                    {
                        XYZ c1 = c.Evaluate(20, false);
                        lis.Add(c1);
                    }
                }
            }
            // When the loop has no arc over 0.8 mm and no curve that is neither an arc nor a line,
            // it is returned here unchanged.
            if (bflag == false)
            {
                return newloop;
            }
            List<XYZ> list = new List<XYZ>();
            foreach (XYZ v in lis)
            {
                XYZ p = new XYZ(Math.Round(v.X, 5), Math.Round(v.Y, 5), Math.Round(v.Z, 5));
                list.Add(p);
            }
            list = list.Distinct().ToList();
            foreach (Curve c in newloop)
            {
                if (c is Line && c.ApproximateLength > 2.6246719160104987E-3)
                {
                    Line line = (Line)c;
                    XYZ c1 = line.Evaluate(20, false);
                    c1 = new XYZ(Math.Round(c1.X, 6), Math.Round(c1.Y, 6), Math.Round(c1.Z, 6));
                    list.Remove(c1);
                }
            }
            return newloop;
        }

        #endregion

        #region 根据构件的几何信息获取curveLoop集合

        /// <summary>
        /// 根据构件的几何信息获取curveLoop集合
        /// </summary>
        /// <param name="roomorfloor"></param>
        /// <param name="roomorfloordoc"></param>
        /// <returns></returns>
        public static IList<CurveLoop> getCurveLoopsfromRoomOrFloor(Element roomorfloor, Document roomorfloordoc)
        {
            // Returns loops from the element's first solid with nonzero volume, reading only faces
            // whose normal counts as (0,0,1). The chosen loop curveloop is appended last, so the
            // list always ends with it, even when it is still the empty loop created below. Any
            // loops before it come only from the floor branch.
            Options opt = new Options()
            {
                ComputeReferences = true,
                IncludeNonVisibleObjects = false,
                DetailLevel = ViewDetailLevel.Fine
            };
            GeometryElement geo = roomorfloor.get_Geometry(opt);
            XYZ normal = null;
            IList<CurveLoop> curveloops = new List<CurveLoop>();
            CurveLoop curveloop = new CurveLoop();
            double maxWidth = 0;
            foreach (GeometryObject obj in geo)
            {
                Solid solid = obj as Solid;
                if (solid == null || solid.Volume == 0.0) { continue; }
                foreach (Face face in solid.Faces)
                {
                    PlanarFace pface = face as PlanarFace;
                    if (pface == null) continue;
                    normal = VerTools.Normal(pface);
                    // A face pointing straight down is treated as pointing up, so the solid's
                    // bottom faces go through the same selection as its top faces.
                    if (normal != null && normal.IsAlmostEqualTo(new XYZ(0, 0, -1))) //如果z方向朝下，取normal为z朝上的值
                    {
                        normal = new XYZ(0, 0, 1);
                    }
                    else normal = VerTools.Normal(pface);
                    var loops = pface.GetEdgesAsCurveLoops();
                    if (TransApi.IsEqual(normal, new XYZ(0.0000, 0.0000, 1.0000)))
                    {
                        // This branch runs for a Floor only while nothing has been added to the
                        // list and the document title contains ".rvt". Once a loop has been added,
                        // later faces take the other branches.
                        if (roomorfloor is Floor && curveloops.Count() == 0 && roomorfloordoc.Title.Contains(".rvt"))
                        {
                            // The threshold starts at the top of the floor's model bounding box,
                            // rounded to 6 places. A loop is chosen only from a face
                            // whose origin lies at or above it, and each choice raises the threshold.
                            double minHeight = Math.Round(roomorfloordoc.GetElement(roomorfloor.Id).get_BoundingBox(null).Max.Z, 6);
                            foreach (CurveLoop cl in loops)
                            {
                                var loop2 = RemoveShortCurves(cl);
                                if (loop2 == null) continue;
                                // A loop passes when its length L/10 exceeds A/33.85 or
                                // 3·√A/33.85, where A is the face area, with both sides rounded to
                                // 6 places. Example: L = 40, A = 100 gives 4 > 2.954210, a pass. L
                                // = 40, A = 1000 fails the first comparison (4 < 29.542097) but
                                // passes the second (4 > 2.802609).
                                if (Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round(((pface.Area) / 33.85), 6) || Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round((Math.Sqrt(pface.Area) * 3 / 33.85), 6))
                                {
                                    if (Math.Round(pface.Origin.Z, 6) >= minHeight)
                                    {
                                        minHeight = Math.Round(pface.Origin.Z, 6);
                                        curveloop = loop2;
                                    }
                                }
                                else
                                {
                                    // A loop that fails the test is added to the list directly,
                                    // without its curves of 0.8 mm or less, and so comes before
                                    // curveloop in the result.
                                    List<Curve> curves = new List<Curve>();
                                    foreach (var curve in cl)
                                    {
                                        if (curve.ApproximateLength > 2.6246719160104987E-3) curves.Add(curve);
                                    }
                                    if (curves.Count() == 0) continue;
                                    curveloops.Add(CurveLoop.Create(curves));
                                }
                            }
                        }
                        else
                        {
                            // With nothing added yet, a loop that fails the first comparison but
                            // passes the second becomes curveloop directly. Every other loop goes
                            // to newloops, and the longest of those wins, overriding the direct
                            // choice. With L = 40 and A = 1000 the loop is taken directly; with L
                            // = 40 and A = 100 it goes to newloops.
                            if (curveloops.Count() == 0)
                            {
                                List<CurveLoop> newloops = new List<CurveLoop>();
                                foreach (CurveLoop cl in loops)
                                {
                                    var loop2 = RemoveShortCurves(cl);
                                    if (loop2 == null) continue;
                                    if (!(Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round(((pface.Area) / 33.85), 6)) && Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round((Math.Sqrt(pface.Area) * 3 / 33.85), 6))
                                    {
                                        List<Curve> curves = new List<Curve>();
                                        foreach (var curve in cl)
                                        {
                                            if (curve.ApproximateLength > 2.6246719160104987E-3) curves.Add(curve);
                                        }
                                        if (curves.Count() == 0) continue;
                                        curveloop = CurveLoop.Create(curves);
                                        if (curveloop.GetExactLength() <= 2.6246719160104987E-3) continue;
                                    }
                                    else
                                    {
                                        newloops.Add(loop2);
                                    }
                                }
                                if (newloops.Count() > 0)
                                {
                                    var mma = newloops.OrderByDescending(p => p.GetExactLength()).ToList();
                                    curveloop = mma[0];
                                    if (curveloop.GetExactLength() < 1) continue;
                                }
                            }
                            else
                            {
                                // Reached only after the floor branch has added loops. The first
                                // loop that passes the test, or is longer than maxWidth, becomes
                                // curveloop and ends the search on this face. maxWidth then holds
                                // this face's area rounded to 6 places, and the next face's loop
                                // lengths are compared with it.
                                foreach (var cl in loops)
                                {
                                    var loop2 = RemoveShortCurves(cl);
                                    if (loop2 == null || loop2.GetExactLength() < 1) continue;
                                    if (Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round(((pface.Area) / 33.85), 6) || Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round((Math.Sqrt(pface.Area) * 3 / 33.85), 6) || Math.Round(loop2.GetExactLength(), 6) > maxWidth)
                                    {
                                        maxWidth = Math.Round(pface.Area, 6);
                                        curveloop = loop2;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                // Only the first solid with nonzero volume is read; the faces of later solids are
                // never examined.
                break;
            }
            curveloops.Add(curveloop);
            return curveloops;
        }
        #endregion

        #region 根据构件链接的CAD几何信息获取curveLoop集合

        /// <summary>
        /// 根据构件链接的CAD几何信息获取curveLoop集合（链接的构件）
        /// </summary>
        /// <param name="roomorfloor"></param>
        /// <param name="roomorfloordoc"></param>
        /// <param name="Linktrans"></param>
        /// <returns></returns>
        public static IList<CurveLoop> getCurveLoopsfromRoomOrFloorLink(Element roomorfloor, Document roomorfloordoc, Transform Linktrans)
        {
            // Unlike the host-model version, bottom faces are not flipped, and each loop goes
            // through Linktrans before cleaning. A chosen loop is added to the list once per
            // upward face rather than once at the end, so the list can be empty or hold several
            // loops.
            IList<CurveLoop> curveloops = new List<CurveLoop>();
            Options opt = new Options();
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geo = roomorfloor.get_Geometry(opt);
            double maxWidth = 0;
            CurveLoop curveloop = new CurveLoop();
            foreach (GeometryObject obj in geo)
            {
                Solid solid = obj as Solid;
                if (solid == null || solid.Volume == 0.0) { continue; }
                foreach (Face face in solid.Faces)
                {
                    PlanarFace pface = face as PlanarFace;
                    if (pface == null) continue;
                    XYZ normal = VerTools.Normal(pface);
                    if (TransApi.IsEqual(normal, new XYZ(0.0000, 0.0000, 1.0000)))
                    {
                        // The floor branch needs no document title and runs only while the list is
                        // still empty.
                        if (roomorfloor is Floor && curveloops.Count() == 0)
                        {
                            var loops = pface.GetEdgesAsCurveLoops();
                            // minHeight is reset for each face and compared with a strict >. Among
                            // the passing loops of one face, which share the same origin Z, only
                            // the first is taken; loops that fail the test still overwrite
                            // curveloop after it.
                            double minHeight = double.MinValue;
                            foreach (CurveLoop clll in loops)
                            {
                                CurveLoop cl = CurveLoop.CreateViaTransform(clll, Linktrans);
                                var loop2 = RemoveShortCurves(cl);
                                if (loop2 == null) continue;
                                if (Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round(((pface.Area) / 33.85), 6) || Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round((Math.Sqrt(pface.Area) * 3 / 33.85), 6))
                                {
                                    if (Math.Round(pface.Origin.Z, 6) > minHeight)
                                    {
                                        minHeight = Math.Round(pface.Origin.Z, 6);
                                        List<Curve> curves = new List<Curve>();
                                        foreach (var curve in loop2)
                                        {
                                            // Each edge is rebuilt as a line between its end
                                            // points, after flattening to Z = 0.
                                            XYZ p3 = new XYZ(curve.GetEndPoint(0).X, curve.GetEndPoint(0).Y, 0);
                                            XYZ p4 = new XYZ(curve.GetEndPoint(1).X, curve.GetEndPoint(1).Y, 0);
                                            Line LLl = Line.CreateBound(p3, p4);

                                            if (LLl.ApproximateLength > 2.6246719160104987E-3) curves.Add(LLl);
                                        }
                                        if (curves.Count() > 0) curveloop = CurveLoop.Create(curves);
                                    }
                                }
                                else
                                {
                                    List<Curve> curves = new List<Curve>();
                                    // Same rebuild for loops that fail the test; the last such
                                    // loop of the face is kept in curveloop.
                                    foreach (var curve in cl)
                                    {
                                        XYZ p3 = new XYZ(curve.GetEndPoint(0).X, curve.GetEndPoint(0).Y, 0);
                                        XYZ p4 = new XYZ(curve.GetEndPoint(1).X, curve.GetEndPoint(1).Y, 0);
                                        Line LLl = Line.CreateBound(p3, p4);
                                        if (LLl.ApproximateLength >= 2.6246719160104987E-3) curves.Add(LLl);
                                    }
                                    curveloop = CurveLoop.Create(curves);
                                    if (curveloop == null || curveloop.GetExactLength() <= 2.6246719160104987E-3) continue;
                                }
                            }
                        }
                        else
                        {
                            // Same choice as in the host-model version: a loop that fails the
                            // first comparison but passes the second is taken directly, after
                            // flattening to lines; otherwise the longest cleaned loop wins. That
                            // longest loop is not rebuilt, so it keeps its transformed Z and any
                            // arcs.
                            if (curveloops.Count() == 0)
                            {
                                List<CurveLoop> newloops = new List<CurveLoop>();
                                var loops = pface.GetEdgesAsCurveLoops();
                                foreach (CurveLoop clll in loops)
                                {
                                    CurveLoop cl = CurveLoop.CreateViaTransform(clll, Linktrans);
                                    var loop2 = RemoveShortCurves(cl);
                                    if (loop2 == null) continue;
                                    if (!(Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round(((pface.Area) / 33.85), 6)) && Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round((Math.Sqrt(pface.Area) * 3 / 33.85), 6))
                                    {
                                        List<Curve> curves = new List<Curve>();
                                        foreach (var curve in loop2)
                                        {
                                            // Same line rebuild as above.
                                            XYZ p3 = new XYZ(curve.GetEndPoint(0).X, curve.GetEndPoint(0).Y, 0);
                                            XYZ p4 = new XYZ(curve.GetEndPoint(1).X, curve.GetEndPoint(1).Y, 0);
                                            Line LLl = Line.CreateBound(p3, p4);
                                            if (LLl.ApproximateLength >= 2.6246719160104987E-3) curves.Add(LLl);
                                        }
                                        if (curves.Count() > 0) curveloop = CurveLoop.Create(curves);
                                    }
                                    else
                                    {
                                        newloops.Add(loop2);
                                    }
                                }
                                if (newloops.Count() > 0)
                                {
                                    curveloop = newloops.OrderByDescending(p => p.GetExactLength()).ToList()[0];
                                    if (curveloop.GetExactLength() < 1) continue;
                                }
                            }
                            else
                            {
                                // Once the list holds a loop, each further upward face contributes
                                // the flattened version of its first passing loop. Loops that fail
                                // both comparisons are skipped.
                                var loops = pface.GetEdgesAsCurveLoops();
                                foreach (CurveLoop clll in loops)
                                {
                                    CurveLoop cl = CurveLoop.CreateViaTransform(clll, Linktrans);
                                    var loop2 = RemoveShortCurves(cl);
                                    if (loop2 == null) continue;
                                    if (Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round(((pface.Area) / 33.85), 6) ||
                                        Math.Round(loop2.GetExactLength(), 6) / 10 > Math.Round((Math.Sqrt(pface.Area) * 3 / 33.85), 6))
                                    {
                                        List<Curve> curves = new List<Curve>();
                                        foreach (var curve in loop2)
                                        {
                                            XYZ p3 = new XYZ(curve.GetEndPoint(0).X, curve.GetEndPoint(0).Y, 0);
                                            XYZ p4 = new XYZ(curve.GetEndPoint(1).X, curve.GetEndPoint(1).Y, 0);
                                            Line LLl = Line.CreateBound(p3, p4);
                                            if (LLl.ApproximateLength >= 2.6246719160104987E-3) curves.Add(LLl);
                                        }
                                        if (curves.Count() > 0) { curveloop = CurveLoop.Create(curves); break; }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                    // Each upward face that reaches this point adds curveloop to the list after
                    // dropping its curves of 0.8 mm or less. A null loop, or one of 0.8 mm or less
                    // in total, adds nothing.
                    if (curveloop == null || curveloop.GetExactLength() <= 2.6246719160104987E-3) continue;
                    List<Curve> curves1 = new List<Curve>();
                    foreach (var curve in curveloop)
                    {
                        if (curve.ApproximateLength > 2.6246719160104987E-3) curves1.Add(curve);
                    }
                    if (curves1.Count() == 0) continue;
                    curveloops.Add(CurveLoop.Create(curves1));
                }
                // As in the host-model version, only the first solid with nonzero volume is read.
                break;
            }
            return curveloops;
        }
        #endregion

        #region 根据curveLoop集合填充区域

        /// <summary>
        /// 根据curveLoop集合填充区域
        /// </summary>
        /// <param name="loops"></param>
        /// <param name="doc"></param>
        /// <param name="Filltypeid"></param>
        /// <param name="TextNotetypeid"></param>
        /// <param name="messgage"></param>
        /// <returns></returns>
        public static FilledRegion paintRegionByLoops(IList<CurveLoop> loops, Document doc, ElementId Filltypeid, ElementId TextNotetypeid, string messgage)
        {
            // loops must hold at least one planar loop, because loops[0] and its plane are read
            // before anything else.
            XYZ normal = loops[0].GetPlane().Normal;
            // After sorting by length, loops[0] is the longest loop. The note therefore goes at
            // the origin of its plane, and the returned region is the one made for the shortest
            // loop.
            loops = loops.OrderByDescending(p => p.GetExactLength()).ToList();
            // Everything below runs in one transaction, so doc must have no other transaction open
            // when this method is called.
            Transaction tran = new Transaction(doc);
            tran.SetName("画数据线图");
            FilledRegion fr = null;
            TextNote text;
            tran.Start();
            if (messgage != null)
            {
                try
                {
                    // If the note cannot be created, only a message box is shown; the regions are
                    // still drawn and the transaction is still committed.
                    text = TextNote.Create(doc, doc.ActiveView.Id, loops[0].GetPlane().Origin, messgage, TextNotetypeid);
                }
                catch { System.Windows.Forms.MessageBox.Show("数据线图标注文字族不可用（请修改软件MEP模块的构件属性配置）"); }
            }
            foreach (CurveLoop loop in loops)
            {
                // Each loop gets its own region in the active view, so nested loops produce
                // overlapping regions rather than one region with a hole.
                fr = FilledRegion.Create(doc, Filltypeid, doc.ActiveView.Id, new List<CurveLoop> { loop });
                fr.ChangeTypeId(Filltypeid);
            }
            tran.Commit();
            return fr;
        }
        #endregion
    }
    #endregion

}
