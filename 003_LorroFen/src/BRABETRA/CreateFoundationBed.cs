using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BRABETRA
{
    /// <summary>
    /// 垫层对话框的数据(mm)：垫层宽、长、厚，防水层厚与类型，找平砂浆厚，所在标高名，是否侧面防水
    /// </summary>
    public class FoundationBedData
    {
        public double Width;
        public double Length;
        public double Height;
        public double Thickness;
        public double LevelSandHeight;
        public string Level;
        public string WaterType;
        public bool SidePour;
        public string LocationPath;
    }

    /// <summary>
    /// 交给CreateFoundationBed的防水与垫层数据
    /// </summary>
    public class WaterProof : FoundationBedData
    {
    }

    /// <summary>
    /// 链接中的图元与其链接
    /// </summary>
    public class EleAndLink
    {
        public Element Ele;
        public RevitLinkInstance Link;
        public EleAndLink(Element ele, RevitLinkInstance link)
        {
            Ele = ele;
            Link = link;
        }
    }

    /// <summary>
    /// 下一次提交的事务不弹出警告（用过即摘下）
    /// </summary>
    public class HideWarning
    {
        public void Execute(Document doc)
        {
            doc.Application.FailuresProcessing -= DeleteWarnings;
            doc.Application.FailuresProcessing += DeleteWarnings;
        }

        static void DeleteWarnings(object sender, Autodesk.Revit.DB.Events.FailuresProcessingEventArgs e)
        {
            e.GetFailuresAccessor().DeleteAllWarnings();
            ((Autodesk.Revit.ApplicationServices.Application)sender).FailuresProcessing -= DeleteWarnings;   // for the next commit only
        }
    }

    /// <summary>
    /// 在链接图元底下自上而下创建防水层、找平层、垫层(楼板，宽x长居中于图元)，侧面防水时沿图元四边创建防水墙
    /// </summary>
    class CreateFoundationBed
    {
        Document m_doc;
        Transform m_transform;
        WaterProof m_data;
        Reference m_reference;

        public CreateFoundationBed(Document doc, Transform transform, WaterProof data, Reference reference)
        {
            m_doc = doc;
            m_transform = transform;
            m_data = data;
            m_reference = reference;
        }

        public bool Execute()
        {
            Level level = BRABETRAUtils.FindElement(m_doc, typeof(Level), m_data.Level) as Level;
            XYZ min, max;
            if (level == null || !LinkedBox(m_doc, m_transform, m_reference, out min, out max))
                return false;
            XYZ center = (min + max) / 2;
            double w = BRABETRAUtils.MmToFeet(m_data.Width) / 2, l = BRABETRAUtils.MmToFeet(m_data.Length) / 2;
            XYZ[] corners = { new XYZ(center.X - w, center.Y - l, 0), new XYZ(center.X + w, center.Y - l, 0), new XYZ(center.X + w, center.Y + l, 0), new XYZ(center.X - w, center.Y + l, 0) };
            using (Transaction trans = new Transaction(m_doc, "垫层"))
            {
                trans.Start();
                double top = min.Z;
                foreach (var layer in new[] { Tuple.Create(m_data.WaterType, m_data.Thickness), Tuple.Create("找平层", m_data.LevelSandHeight), Tuple.Create("垫层", m_data.Height) })
                {
                    if (layer.Item2 > 0)
                        NewFloor(m_doc, corners, TypeOf<FloorType>(m_doc, layer.Item1, layer.Item2), level, top);
                    top -= BRABETRAUtils.MmToFeet(layer.Item2);
                }
                if (m_data.SidePour)
                {
                    // 防水墙贴在图元四边外侧，自图元底至顶
                    WallType wallType = TypeOf<WallType>(m_doc, m_data.WaterType, m_data.Thickness);
                    double d = wallType.Width / 2;
                    XYZ[] box = { new XYZ(min.X - d, min.Y - d, 0), new XYZ(max.X + d, min.Y - d, 0), new XYZ(max.X + d, max.Y + d, 0), new XYZ(min.X - d, max.Y + d, 0) };
                    for (int i = 0; i < 4; i++)
                        Wall.Create(m_doc, Line.CreateBound(box[i], box[(i + 1) % 4]), wallType.Id, level.Id, max.Z - min.Z, min.Z - level.Elevation, false, false);
                }
                trans.Commit();
            }
            return true;
        }

        /// <summary>
        /// 引用所指链接图元(其ID在链接文档中)在主文档坐标下的包围盒
        /// </summary>
        internal static bool LinkedBox(Document doc, Transform transform, Reference reference, out XYZ min, out XYZ max)
        {
            min = max = null;
            Element ele = LinkedElement(doc, reference);
            BoundingBoxXYZ box = ele == null ? null : ele.get_BoundingBox(null);
            if (box == null)
                return false;
            min = transform.OfPoint(box.Min);
            max = transform.OfPoint(box.Max);
            return true;
        }

        internal static Element LinkedElement(Document doc, Reference reference)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                .Select(link => link.GetLinkDocument() == null ? null : link.GetLinkDocument().GetElement(reference.ElementId)).FirstOrDefault(e => e != null);
        }

        /// <summary>
        /// 名为“名称 厚度mm”的类型，没有时复制第一个同类类型并设其厚度
        /// </summary>
        internal static T TypeOf<T>(Document doc, string name, double mm) where T : HostObjAttributes
        {
            name = name + " " + mm + "mm";
            T type = BRABETRAUtils.FindElement(doc, typeof(T), name) as T;
            if (type != null)
                return type;
            type = (T)new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().First().Duplicate(name);
            CompoundStructure cs = type.GetCompoundStructure();
            cs.SetLayerWidth(0, BRABETRAUtils.MmToFeet(mm));
            type.SetCompoundStructure(cs);
            return type;
        }

        /// <summary>
        /// 四角围成、顶面在top的楼板
        /// </summary>
        internal static Floor NewFloor(Document doc, XYZ[] corners, FloorType type, Level level, double top)
        {
            CurveArray profile = new CurveArray();
            for (int i = 0; i < corners.Length; i++)
                profile.Append(Line.CreateBound(new XYZ(corners[i].X, corners[i].Y, top), new XYZ(corners[(i + 1) % corners.Length].X, corners[(i + 1) % corners.Length].Y, top)));
            Floor floor = doc.Create.NewFloor(profile, type, level, false);
            floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).Set(top - level.Elevation);
            return floor;
        }
    }
}
