/*
 * Lets the user pick a floor or wall, collects its upward-facing planar faces, and creates a new
 * floor from the first boundary loop of those faces in one transaction. GenRcFloorElement stores
 * the document, floor type, level and thickness in fields before picking, and IsLongEnough reads
 * the stored document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using FilterElement;
using System.Windows.Forms;

namespace GarvoRix
{
    public class FaceGenElement
    {
        UIApplication m_UiApp;
        public WallType m_walltype;
        public FloorType m_floortype;
        public Level m_Level;
        UIDocument m_uidoc;
        Document m_doc;
        double m_floorHouDu;

        Element m_HostElement;
        Transform m_TrHostElement;
        /// <summary>
        /// Edges no longer than the application's short-curve tolerance are left out of the
        /// profile.
        /// </summary>
        private bool IsLongEnough(Curve curve)
            => curve.ApproximateLength > m_doc.Application.ShortCurveTolerance;

        /// <summary>
        /// 在所选楼板或墙的顶面生成楼板：轮廓为顶面的外边界，注释为 name，标记为详图编号 detailNumber。
        /// flag 不读。
        /// </summary>
        public void GenRcFloorElement(Document doc, FloorType floorType, Level level, string name, string detailNumber, int flag)
        {
            m_doc = doc;
            m_uidoc = new UIDocument(doc);
            m_floortype = floorType;
            m_Level = level;
            // The type's default thickness, in internal units, is used later to raise the new
            // floor's top.
            m_floorHouDu = floorType.get_Parameter(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM).AsDouble();

            Reference reference = m_uidoc.Selection.PickObject(ObjectType.Element, new global::FaceGenElement.DimensionSelectFilter(), "选择楼板或墙");
            m_HostElement = doc.GetElement(reference);
            m_TrHostElement = Transform.Identity;

            //顶面：法向朝上的面
            List<PlanarFace> faces = global::FaceGenElement.SolidUtilsMethods.GetAllSolids(m_HostElement.get_Geometry(new Options()).GetTransformed(m_TrHostElement))
                .SelectMany(s => global::FaceGenElement.SolidMethods.GetSpecificFaces(s, f => global::FaceGenElement.PointMethods.IsNearTo(f.FaceNormal, XYZ.BasisZ, 0))).ToList();
            // When no face points up, the method returns before any transaction starts, so nothing
            // is created.
            if (faces.Count == 0) return;
            CurveArray profile = new CurveArray();
            foreach (Curve curve in global::FaceGenElement.PlanarFaceMethods.GetBoundaryCurves(faces).First())
            {
                if (IsLongEnough(curve)) profile.Append(curve);
            }

            using (Transaction trans = new Transaction(doc, name))
            {
                trans.Start();
                // The last argument makes the new floor structural.
                Floor floor = doc.Create.NewFloor(profile, floorType, level, true);
                // The offset puts the new floor's top one thickness above the picked face: face Z
                // 10, thickness 0.5 and level elevation 3 give 7.5.
                floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).Set(faces[0].Origin.Z + m_floorHouDu - level.Elevation);
                floor.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set(name);
                floor.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(detailNumber);
                trans.Commit();
            }
        }
    }
}
