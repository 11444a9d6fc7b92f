/*
 * Builds Revit solids and bounding-box filters around floors and rooms. The four solid builders
 * read the element's geometry, take the first edge loop of each planar face whose normal points
 * up, and extrude it along the opposite of that normal by the given height. They then union the
 * pieces into one solid. The Link variants first move each loop's curves to Z = 0. The four filter
 * builders return a BoundingBoxIntersectsFilter whose outline starts at a height taken from the
 * element and reaches height above it; the Link variants place the box by sending the element's
 * plan diagonal through the link transform. All methods are static and share no state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaculateNetheight
{
    class BLLGetBoxOrSolidUp
    {
        #region 楼板脚轴线的高度形成solid

        /// <summary>
        /// 根据楼板脚轴线的高度形成solid
        /// </summary>
        /// <param name="floorelement"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Solid CreatUpSolidByFloor(Element floorelement, double height)
        {
            // Returns null when the floor's geometry has no solid of positive volume with an
            // upward planar face; otherwise returns the union of the extrusions of that solid's
            // upward faces.
            Floor floor = floorelement as Floor;
            Solid basesolid = null;
            // Default Options are used here, while both room builders ask for fine detail and
            // computed references.
            GeometryElement geo = floor.get_Geometry(new Options());
            foreach (GeometryObject obj in geo)
            {
                Solid solid = obj as Solid;
                if (((solid != null) && solid.Volume > 0))
                {
                    // flag marks that basesolid already holds this solid's first extrusion, and
                    // bflag records a failed union. Both are reset for every solid, so a later
                    // solid starts basesolid over instead of adding to it.
                    bool flag = false;
                    bool bflag = false;
                    foreach (Face item in solid.Faces)
                    {
                        PlanarFace f = item as PlanarFace;
                        if (f == null) continue;
                        XYZ Normal = VerTools.Normal(f);
                        // Rounding to 4 places turns a normal Z of 0.99996 into 1.0000 before
                        // TransApi.IsEqual compares it with 1, so slightly noisy top faces still
                        // qualify.
                        if (TransApi.IsEqual(Math.Round(Normal.Z, 4), 1.0000))
                        {
                            // Only the first loop returned by GetEdgesAsCurveLoops is extruded;
                            // any other loops the face has are not used.
                            CurveLoop loop = f.GetEdgesAsCurveLoops()[0];
                            XYZ normal = -Normal;
                            List<CurveLoop> loops = new List<CurveLoop>() { loop };
                            // The profile is swept along -Normal, which points downward because
                            // Normal's Z rounded to 1. With height 10, the piece covers the 10
                            // units below the top face.
                            Solid s = GeometryCreationUtilities.CreateExtrusionGeometry(loops, normal, height);
                            if (flag == false) { flag = true; basesolid = s; }
                            else
                            {
                                try
                                {
                                    // Each further top face of the same solid is merged in. If
                                    // Revit cannot perform the union, basesolid keeps its earlier
                                    // value and bflag is set.
                                    basesolid = BooleanOperationsUtils.ExecuteBooleanOperation(basesolid, s, BooleanOperationsType.Union);
                                }
                                catch
                                { bflag = true; }
                            }
                        }
                    }
                    // The search stops after the first solid whose unions all succeeded. After a
                    // failure, the loop moves on to the next solid, and that solid's first top
                    // face replaces basesolid.
                    if (!bflag)
                    { break; }
                }
            }
            return basesolid;
        }
        #endregion

        #region 房间限界轴线的高度形成solid

        /// <summary>
        /// 房间限界轴线的高度形成solid
        /// </summary>
        /// <param name="room"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Solid CreatUpSolidByRoom(Element room, double height)
        {
            // The hard cast throws InvalidCastException for an element that is not a Room.
            Autodesk.Revit.DB.Architecture.Room roommodel = (Autodesk.Revit.DB.Architecture.Room)room;
            Solid basesolid = null;
            List<CurveLoop> upLoops = new List<CurveLoop>();

            // ComputeReferences and fine detail are requested for the room geometry; the linked
            // room builder asks for the same options.
            Autodesk.Revit.DB.Options op = new Options();
            op.ComputeReferences = true;
            op.DetailLevel = ViewDetailLevel.Fine;

            GeometryElement geo = roommodel.get_Geometry(op);
            foreach (GeometryObject obj in geo)
            {
                Solid solid = obj as Solid;
                if (solid == null || solid.Volume == 0.0) { continue; }
                foreach (Face item in solid.Faces)
                {
                    PlanarFace f = item as PlanarFace;
                    if (f == null) continue;
                    XYZ Normal = VerTools.Normal(f);
                    if (TransApi.IsEqual(Math.Round(Normal.Z, 4), 1.0000))
                    {
                        var loops = f.GetEdgesAsCurveLoops();
                        XYZ normal = -Normal;
                        var upLoop = loops[0];
                        // Loops with a total length of 0.01 or less are skipped, so a degenerate
                        // top face contributes no extrusion.
                        if (upLoop.GetExactLength() <= 0.01) continue;
                        var ss = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { upLoop }, normal, height);
                        // basesolid == null serves as the first-piece test here, so the first
                        // extrusion that gets this far starts the result.
                        if (basesolid == null) { basesolid = ss; }
                        else
                        {
                            // When the union throws, basesolid is left unchanged and the loop goes
                            // on with the next face of the same solid.
                            try
                            { basesolid = BooleanOperationsUtils.ExecuteBooleanOperation(basesolid, ss, BooleanOperationsType.Union); }
                            catch
                            {  foreach (var s1 in upLoop) { if (s1.ApproximateLength > 0.0026246719160104987) { upLoops.Add(upLoop); } }; }
                        }
                    }
                }
                // The method returns after the first solid with nonzero volume, whether or not a
                // union failed. CreatUpSolidByFloor, by contrast, moves on to the next solid after
                // a failure.
                break;
            }
            return basesolid;
        }
        #endregion

        #region 楼板脚轴线的高度形成solid

        /// <summary>
        /// 根据楼板脚轴线的高度形成solid
        /// </summary>
        /// <param name="floorelement"></param>
        /// <param name="height"></param>
        /// <param name="Linktrans"></param>
        /// <returns></returns>
        public static Solid CreatUpSolidByFloorLink(Element floorelement, double height, Transform Linktrans)
        {
            // Same search, extrusion and union as CreatUpSolidByFloor, including the move to the
            // next solid after a failed union. The difference is that each top loop is flattened
            // to Z = 0 before it is extruded.
            Floor floor = floorelement as Floor;
            Solid basesolid = null;


            GeometryElement geo = floor.get_Geometry(new Options());
            foreach (GeometryObject obj in geo)
            {
                Solid solid = obj as Solid;
                if (((solid != null) && solid.Volume > 0))
                {
                    bool flag = false;
                    bool bflag = false;
                    foreach (Face item in solid.Faces)
                    {
                        PlanarFace f = item as PlanarFace;
                        if (f == null) continue;
                        XYZ Normal = VerTools.Normal(f);
                        if (TransApi.IsEqual(Math.Round(Normal.Z, 4), 1.0000))
                        {
                            CurveLoop loop = f.GetEdgesAsCurveLoops()[0];
                            List<Curve> curves = new List<Curve>();
                            foreach (var c in loop)
                            {
                                // Curves of 0.0026246719160104987 ft (0.8 mm) or shorter are
                                // dropped. Every kept curve is moved to Z = 0; lines are rebuilt
                                // between their endpoints and other curves keep their shape.
                                if (c.ApproximateLength > 0.0026246719160104987)
                                {
                                    XYZ p3 = new XYZ(c.GetEndPoint(0).X, c.GetEndPoint(0).Y, 0);
                                    XYZ p4 = new XYZ(c.GetEndPoint(1).X, c.GetEndPoint(1).Y, 0);
                                    Curve LLl = c is Line ? (Curve)Line.CreateBound(p3, p4) : c.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, -c.GetEndPoint(0).Z)));
                                    curves.Add(LLl);
                                }
                            }
                            // The flattened curves are joined into a loop; the offset of 0 then
                            // rebuilds it through CreateViaOffset, in the plane whose normal
                            // VerTools.Normal reports for the new loop.
                            CurveLoop newloop = CurveLoop.Create(curves);
                            newloop = CurveLoop.CreateViaOffset(newloop, 0, VerTools.Normal(newloop));

                            XYZ normal = -Normal;
                            List<CurveLoop> loops = new List<CurveLoop>() { newloop };
                            // Because the profile now sits at Z = 0 and the sweep points downward,
                            // the piece spans Z = 0 down to Z = -height, whatever the floor's
                            // actual elevation.
                            Solid s = GeometryCreationUtilities.CreateExtrusionGeometry(loops, normal, height);
                            if (flag == false) { flag = true; basesolid = s; }
                            else
                            {
                                try
                                {
                                    basesolid = BooleanOperationsUtils.ExecuteBooleanOperation(basesolid, s, BooleanOperationsType.Union);
                                }
                                catch
                                { bflag = true; }
                            }
                        }
                    }
                    if (!bflag)
                    { break; }
                }
            }
            return basesolid;
        }
        #endregion

        #region 房间限界轴线的高度形成solid

        /// <summary>
        /// 房间限界轴线的高度形成solid
        /// </summary>
        /// <param name="room"></param>
        /// <param name="height"></param>
        /// <param name="Linktrans"></param>
        /// <returns></returns>
        public static Solid CreatUpSolidByRoomLink(Element room, double height, Transform Linktrans)
        {
            // Like CreatUpSolidByRoom, but each top loop is redrawn at Z = 0 before extrusion, and
            // only the first solid with nonzero volume is used.
            Autodesk.Revit.DB.Architecture.Room roommodel = (Autodesk.Revit.DB.Architecture.Room)room;
            Solid basesolid = null;
            List<CurveLoop> upLoops = new List<CurveLoop>();

            Autodesk.Revit.DB.Options op = new Options();
            op.ComputeReferences = true;
            op.DetailLevel = ViewDetailLevel.Fine;

            GeometryElement geo = roommodel.get_Geometry(op);
            foreach (GeometryObject obj in geo)
            {
                Solid solid = obj as Solid;
                if (solid == null || solid.Volume == 0.0) { continue; }
                foreach (Face item in solid.Faces)
                {
                    PlanarFace f = item as PlanarFace;
                    if (f == null) continue;
                    XYZ Normal = VerTools.Normal(f);
                    if (TransApi.IsEqual(Math.Round(Normal.Z, 4), 1.0000))
                    {
                        var loop = f.GetEdgesAsCurveLoops()[0];
                        List<Curve> curves = new List<Curve>();
                        foreach (var c in loop)
                        {
                            // Same 0.8 mm cut as for linked floors; each kept curve is rebuilt
                            // as a straight line at Z = 0.
                            if (c.ApproximateLength > 0.0026246719160104987)
                            {
                                XYZ p3 = new XYZ(c.GetEndPoint(0).X, c.GetEndPoint(0).Y, 0);
                                XYZ p4 = new XYZ(c.GetEndPoint(1).X, c.GetEndPoint(1).Y, 0);
                                // An arc edge becomes the chord between its two ends here, unlike
                                // the linked floor builder, which keeps non-line curves in their
                                // shape.
                                Line LLl = Line.CreateBound(p3, p4);
                                curves.Add(LLl);
                            }
                        }
                        CurveLoop newloop = CurveLoop.Create(curves);
                        newloop = CurveLoop.CreateViaOffset(newloop, 0, VerTools.Normal(newloop));
                        // The sweep direction comes from the face normal again, not from the
                        // normal of the flattened loop, so it is the same downward direction as in
                        // the host-model builder.
                        XYZ normal = -VerTools.Normal(f);
                        var ss = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { newloop }, normal, height);
                        if (basesolid == null) { basesolid = ss; }
                        else
                        {
                            try
                            { basesolid = BooleanOperationsUtils.ExecuteBooleanOperation(basesolid, ss, BooleanOperationsType.Union); }
                            catch
                            { foreach (var s1 in loop) { if (s1.ApproximateLength > 0.0026246719160104987) { upLoops.Add(loop); } }; }
                        }
                    }
                }
                // Returns after the first solid with nonzero volume, as the non-link room builder
                // does, even if some unions failed.
                break;
            }
            return basesolid;
        }
        #endregion

        #region 顶板距离statdardocheight区域的构件

        /// <summary>
        /// 顶板距离statdardocheight区域的构件
        /// </summary>
        /// <param name="floor"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static ElementFilter TopFaceBoxfilter(Element floor, double height)
        {
            // The outline covers the floor's model bounding box widened by 5 on each side in X and
            // Y. In Z it runs from the Z of the point TransApi.GetCenterPoint gives for the floor
            // up to that Z plus height. Example: a box with X 0..10 and Y 0..20, a point Z of 3
            // and height 8 gives an outline from (-5,-5,3) to (15,25,11).
            Floor floormodel = floor as Floor;
            BoundingBoxXYZ bounding = floormodel.get_BoundingBox(null);
            XYZ topPoint = TransApi.GetCenterPoint(floormodel);
            Outline outline = new Outline(new XYZ(bounding.Min.X - 5, bounding.Min.Y - 5, topPoint.Z), new XYZ(bounding.Max.X + 5, bounding.Max.Y + 5, topPoint.Z + height));
            // BoundingBoxIntersectsFilter passes elements whose bounding boxes meet the outline,
            // so this is a box test and not a test against the element's solid.
            var boxfilter = new BoundingBoxIntersectsFilter(outline);
            return boxfilter;
        }
        #endregion

        #region 顶板距离statdardocheight区域的构件

        /// <summary>
        /// 顶板距离statdardocheight区域的构件
        /// </summary>
        /// <param name="room"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static ElementFilter BottomFaceBoxfilter(Element room, double height)
        {
            // Same outline rule as TopFaceBoxfilter, built from the room's bounding box and the
            // point TransApi.GetCenterPoint gives for the room. Only the center point's Z sets the
            // bottom of the outline.
            Autodesk.Revit.DB.Architecture.Room roommodel = room as Autodesk.Revit.DB.Architecture.Room;
            BoundingBoxXYZ bounding = roommodel.get_BoundingBox(null);
            double zmin = bounding.Min.Z;
            XYZ topPoint = TransApi.GetCenterPoint(roommodel);
            Outline outline = new Outline(new XYZ(bounding.Min.X - 5, bounding.Min.Y - 5, topPoint.Z), new XYZ(bounding.Max.X + 5, bounding.Max.Y + 5, topPoint.Z + height));
            var boxfilter = new BoundingBoxIntersectsFilter(outline);
            return boxfilter;
        }
        #endregion

        #region 顶板距离statdardocheight区域的构件

        /// <summary>
        /// 顶板距离statdardocheight区域的构件
        /// </summary>
        /// <param name="floor"></param>
        /// <param name="height"></param>
        /// <param name="Linktrans"></param>
        /// <returns></returns>
        public static ElementFilter TopFaceBoxfilterLink(Element floor, double height, Transform Linktrans)
        {
            // Only the plan diagonal of the floor's bounding box is transformed, with its ends put
            // at Z = 0. The outline's Z range therefore comes from where the transform moves those
            // ends, not from the floor's own height.
            Floor floormodel = floor as Floor;
            BoundingBoxXYZ bounding = floormodel.get_BoundingBox(null);
            XYZ p3 = new XYZ(bounding.Min.X, bounding.Min.Y, 0);  // 起点
            XYZ p4 = new XYZ(bounding.Max.X, bounding.Max.Y, 0);
            Line lines = Line.CreateBound(p3, p4);
            lines = (Line)lines.CreateTransformed(Linktrans);
            // The two points are the transformed diagonal's ends, so the box spans the element
            // whatever its size. Example: ends (30,40,0) and (0,0,0) give, after ordering, an
            // outline from (0,0,0) to (30,40,height).
            XYZ lpoint1 = lines.GetEndPoint(0);
            XYZ lpoint2 = lines.GetEndPoint(1); ;
            // This step swaps whole points when X is out of order; the next two steps swap only
            // the Y or only the Z coordinate, so on each axis lpoint1 ends low and lpoint2 high.
            // Example: ends (0,40,0) and (30,0,0) keep their X order, then the Y swap gives
            // (0,0,0) and (30,40,0).
            if (lpoint1.X > lpoint2.X) { var v = lpoint1; lpoint1 = lpoint2; lpoint2 = v; }
            if (lpoint1.Y > lpoint2.Y) { var v = lpoint1; lpoint1 = new XYZ(v.X, lpoint2.Y, v.Z); lpoint2 = new XYZ(lpoint2.X, v.Y, lpoint2.Z); }
            if (lpoint1.Z > lpoint2.Z) { var v = lpoint1; lpoint1 = new XYZ(v.X, v.Y, lpoint2.Z); lpoint2 = new XYZ(lpoint2.X, lpoint2.Y, v.Z); }
            // Z runs from the lower transformed Z up to that Z plus height, so the box height
            // always equals height, even if the transform spreads the two ends in Z.
            Outline outline = new Outline(new XYZ(lpoint1.X, lpoint1.Y, lpoint1.Z), new XYZ(lpoint2.X, lpoint2.Y, lpoint1.Z + height));
            var boxfilter = new BoundingBoxIntersectsFilter(outline);
            return boxfilter;
        }
        #endregion

        #region 顶板距离statdardocheight区域的构件

        /// <summary>
        /// 顶板距离statdardocheight区域的构件
        /// </summary>
        /// <param name="room"></param>
        /// <param name="height"></param>
        /// <param name="Linktrans"></param>
        /// <returns></returns>
        public static ElementFilter BottomFaceBoxfilterLink(Element room, double height, Transform Linktrans)
        {
            // Same steps as TopFaceBoxfilterLink, using the room's model bounding box as the
            // source of the plan diagonal.
            Autodesk.Revit.DB.Architecture.Room roommodel = room as Autodesk.Revit.DB.Architecture.Room;
            BoundingBoxXYZ bounding = roommodel.get_BoundingBox(null);
            XYZ p3 = new XYZ(bounding.Min.X, bounding.Min.Y, 0);  // 起点
            XYZ p4 = new XYZ(bounding.Max.X, bounding.Max.Y, 0);
            Line lines = Line.CreateBound(p3, p4);
            lines = (Line)lines.CreateTransformed(Linktrans);
            XYZ lpoint1 = lines.GetEndPoint(0);
            XYZ lpoint2 = lines.GetEndPoint(1); ;
            if (lpoint1.X > lpoint2.X) { var v = lpoint1; lpoint1 = lpoint2; lpoint2 = v; }
            if (lpoint1.Y > lpoint2.Y) { var v = lpoint1; lpoint1 = new XYZ(v.X, lpoint2.Y, v.Z); lpoint2 = new XYZ(lpoint2.X, v.Y, lpoint2.Z); }
            if (lpoint1.Z > lpoint2.Z) { var v = lpoint1; lpoint1 = new XYZ(v.X, v.Y, lpoint2.Z); lpoint2 = new XYZ(lpoint2.X, lpoint2.Y, v.Z); }
            Outline outline = new Outline(new XYZ(lpoint1.X, lpoint1.Y, lpoint1.Z), new XYZ(lpoint2.X, lpoint2.Y, lpoint1.Z + height));
            var boxfilter = new BoundingBoxIntersectsFilter(outline);
            return boxfilter;
        }
        #endregion

        #region 除短线

        /// <summary>
        /// Keeps only curves longer than 0.01 and rebuilds them into a new loop. Returns null when
        /// their total length is under 1; on every other path the loop of kept curves is what is
        /// returned.
        /// </summary>
        private static CurveLoop RemoveShortCurves(CurveLoop loop)
        {
            List<Curve> clis = new List<Curve>();
            foreach (Curve c in loop)
            {
                if (c.ApproximateLength > 0.01)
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
                if (c is Arc && c.ApproximateLength > 0.0026246719160104987)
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
            // With no arc over 0.8 mm and no curve that is neither an arc nor a line, the kept
            // loop is returned at once.
            if (bflag ==false)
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
                if (c is Line && c.ApproximateLength > 0.0026246719160104987)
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

    }
}
