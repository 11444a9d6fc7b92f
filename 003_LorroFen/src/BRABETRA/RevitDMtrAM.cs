/*
 * Finds replacement boundary loops for a planar face by looking at the solids of host and linked
 * elements that lie around it. A thin solid is built on both sides of the face along its normal
 * and used as an intersection filter in the host document and, moved into link coordinates, in
 * each loaded link document. GetTargetLoops turns the matching elements' solids into loops: it
 * keeps faces whose normal matches the face normal, keeps only the farthest of them along the
 * reversed normal, and offsets and trims their boundary curves. MyElement carries each element's
 * transform so linked geometry is brought into host coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Xml.Serialization;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.Exceptions;

namespace BRABETRA
{
    public class Amend
    {
        /// <summary>
        /// 取得当前的边界線
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CurveLoop> GetLastLoops(List<CurveLoop> curveLoops, XYZ faceOrigin, XYZ faceNormal, Document doc, double wallHoudu, double floorHoudu, int flag)
        {
            // Start from a copy of the input so that when no element intersects, the caller's own
            // loops come back unchanged in a new list.
            List<CurveLoop> getLoops = new List<CurveLoop>(curveLoops);

            // The probe solid spans floorHoudu on each side of the face origin along the normal.
            Solid s = FaceGenElement.CreateSolid.FromPointRange(faceOrigin + faceNormal * floorHoudu, faceOrigin - faceNormal * floorHoudu);
            ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(s);
            // Host elements need no transform, so MyElement(e) pairs them with the identity.
            List<MyElement> eles = new FilteredElementCollector(doc).WhereElementIsNotElementType().WherePasses(filter).Select(e => new MyElement(e)).ToList();

            List<RevitLinkInstance> links = new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Select(r => r as RevitLinkInstance).ToList();
            if (eles.Count > 0)
            {
                getLoops = GetTargetLoops(s, eles, faceOrigin, faceNormal, 0, doc);
            }

            foreach (RevitLinkInstance link in links)
            {
                if (link == null) continue;
                if (link.GetLinkDocument() == null) continue;
                Document linkDocument = link.GetLinkDocument();

                // The filter runs inside the link document, so the probe solid is moved by the
                // inverse link transform into that document's coordinates.
                ElementIntersectsSolidFilter linkFilter = new ElementIntersectsSolidFilter(SolidUtils.CreateTransformed(s, link.GetTransform().Inverse));
                // Wrapping with the link transform lets GetTargetLoops map this geometry back into
                // host coordinates.
                List<MyElement> linkEles = new FilteredElementCollector(linkDocument).WhereElementIsNotElementType().WherePasses(linkFilter).Select(e => new MyElement(e, link)).ToList();
                if (linkEles.Count > 0)
                {
                    // Each hit replaces getLoops, so the last link with intersecting elements wins
                    // over earlier links and over the host result.
                    getLoops = GetTargetLoops(s, linkEles, faceOrigin, faceNormal, 0, doc);
                }
            }

            return getLoops;
        }


        /// <summary>
        /// Builds loops from the faces of the given elements that share faceNormal's direction and
        /// lie farthest along -faceNormal, offset by distance; returns an empty list when no such
        /// face exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<CurveLoop> GetTargetLoops(Solid solid, List<MyElement> eles, XYZ faceOrigin, XYZ faceNormal, double distance, Document doc)
        {
            // Geometry is transformed into host coordinates and null or zero-volume solids are
            // dropped.
            List<Solid> solids = eles.SelectMany(e => FaceGenElement.SolidUtilsMethods.GetAllSolids(e.Element.get_Geometry(new Options()).GetTransformed(e.Transform))).Where(s => s != null && s.Volume != 0).ToList();
            List<PlanarFace> faces = new List<PlanarFace>();
            solids.ForEach(so => faces.AddRange(FaceGenElement.SolidMethods.GetSpecificFaces(so, f => FaceGenElement.PointMethods.IsNearTo(VerTools.Normal(f), faceNormal, 0))));

            List<PlanarFace> targetFaces = GetFartherFaces(faces, faceOrigin, -faceNormal);
            if (targetFaces.Count > 0)
            {
                // distance is divided by 304.8 (millimetres per foot) before shifting the origin;
                // with distance 0, as both callers pass, this pass repeats the first one.
                targetFaces = GetFartherFaces(targetFaces, faceOrigin + faceNormal * distance / 304.8, -faceNormal);

                Func<Curve, Curve> func = c =>
                {
                    return FaceGenElement.CurveMethods.MakeOffset(c, -faceNormal, distance);
                };
                List<CurveLoop> targetLoops = new List<CurveLoop>();
                foreach (CurveLoop loop in FaceGenElement.PlanarFaceMethods.GetBoundaryCurves(targetFaces))
                {
                    CurveLoop newLoop = new CurveLoop();
                    foreach (Curve curve in loop)
                    {
                        newLoop.Append(func(curve));
                    }
                    targetLoops.Add(newLoop);
                }
                // Very short curves left after offsetting are stripped from each loop.
                return targetLoops.Select(s => FaceGenElement.CurveLoopMethods.RemoveShortCurves(s)).ToList();
            }
            return new List<CurveLoop>();
        }

        /// <summary>
        /// Returns the faces whose planes, met by the line from faceOrigin along faceNormal, are
        /// farthest from faceOrigin, keeping every face within 0.1 of that maximum.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<PlanarFace> GetFartherFaces(List<PlanarFace> faces, XYZ faceOrigin, XYZ faceNormal)
        {
            if (faces.Count <= 0) return new List<PlanarFace>();

            // Seeded with the first face's own origin, so the maximum is at least that value.
            double distance = FaceGenElement.PointMethods.PointsOfDistanceToPlane(faceOrigin, faces[0].Origin, faceNormal);

            List<PlanarFace> farherFaces = new List<PlanarFace>();

            foreach (var item in faces)
            {
                XYZ intersectPoint = GetIntersectWithLineAndPlane(faceOrigin, faceNormal, item.FaceNormal, item.Origin);
                double compareDistance = FaceGenElement.PointMethods.PointsOfDistanceToPlane(faceOrigin, intersectPoint, faceNormal);
                if (compareDistance > distance)
                {
                    distance = compareDistance;
                }
            }

            foreach (var item in faces)
            {
                XYZ intersectPoint = GetIntersectWithLineAndPlane(faceOrigin, faceNormal, item.FaceNormal, item.Origin);
                // A tolerance of 0.1 keeps coplanar or nearly coplanar faces together rather than
                // only the single farthest one.
                if (Math.Abs(distance - FaceGenElement.PointMethods.PointsOfDistanceToPlane(faceOrigin, intersectPoint, faceNormal)) < .1)
                {
                    farherFaces.Add(item);
                }
            }

            return farherFaces;
        }

        /// <summary>
        /// Solves plane n·x + d = 0 with d = -n·planePoint for the line point + t·direct; e.g. n
        /// (0,0,1), planePoint (0,0,5), point (1,1,0), direct (0,0,1) gives d -5, numerator -5,
        /// denominator 1, t 5, result (1,1,5).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetIntersectWithLineAndPlane(XYZ point, XYZ direct, XYZ planeNormal, XYZ planePoint)
        {
            double d = -(planeNormal.DotProduct(planePoint));
            double numerator = planeNormal.DotProduct(point) + d;
            double denominator = planeNormal.DotProduct(direct);
            // A line parallel to the plane has no single crossing, so null is returned.
            if (Math.Abs(denominator) < 1e-9)
                return null;

            double t = -1 * (numerator / denominator);

            XYZ intersectPoint = new XYZ(point.X + t * direct.X, point.Y + t * direct.Y, point.Z + t * direct.Z);

            return intersectPoint;
        }
    }

    /// <summary>
    /// Pairs an element with the transform that maps its geometry into host-document coordinates.
    /// </summary>
    internal class MyElement
    {
        internal Element Element { get; set; }
        internal Transform Transform { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MyElement(Element ele)
        {
            this.Element = ele;
            this.Transform = Transform.Identity;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MyElement(Element ele, RevitLinkInstance ins)
        {
            this.Element = ele;
            // Linked elements take their link instance's transform.
            this.Transform = ins.GetTransform();
        }
    }
}
