using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace TorroTix
{
    /// <summary>
    /// 生成结构模型时的失败处理：警告删除，错误照常交给Revit
    /// </summary>
    public static class StructureHelper
    {
        public static void application_FailureProcessing(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor accessor = e.GetFailuresAccessor();
            foreach (FailureMessageAccessor fma in accessor.GetFailureMessages())
            {
                if (fma.GetSeverity() == FailureSeverity.Warning)
                    accessor.DeleteWarning(fma);
            }
            e.SetProcessingResult(FailureProcessingResult.Continue);
        }
    }

    /// <summary>
    /// 生成管线和桥架时的失败处理，与结构模型的相同
    /// </summary>
    public static class PipeSystemHelper
    {
        public static void application_FailureProcessing(object sender, FailuresProcessingEventArgs e)
        {
            StructureHelper.application_FailureProcessing(sender, e);
        }
    }

    /// <summary>
    /// 族库中的族：列出某一类的族文件，把族文件载入项目
    /// </summary>
    public class FamilyHelper
    {
        readonly Document m_doc;
        readonly string m_fileName;
        readonly string m_folder;

        public FamilyHelper(Document doc)
        {
            m_doc = doc;
        }

        public FamilyHelper(Document doc, UIApplication uiapp, string fileName, string folder)
        {
            m_doc = doc;
            m_fileName = fileName;
            m_folder = folder;
        }

        /// <summary>
        /// 族库中该类的族：族名和族文件地址
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetFamiliesWithConfigInfo(string configName)
        {
            string folder = Path.Combine(LibraryHelper.LibraryPath, configName);
            if (!Directory.Exists(folder))
                return new List<Tuple<string, string>>();
            return Directory.GetFiles(folder, "*.rfa").Select(f => Tuple.Create(Path.GetFileNameWithoutExtension(f), f)).ToList();
        }

        /// <summary>
        /// 项目中没有该族时从族库载入；项目中已有或载入成功时返回true
        /// </summary>
        public bool GenFamilyResource()
        {
            string name = Path.GetFileNameWithoutExtension(m_fileName);
            if (new FilteredElementCollector(m_doc).OfClass(typeof(Family)).Any(f => f.Name == name))
                return true;
            string file = Path.Combine(m_folder, m_fileName);
            if (!File.Exists(file))
                return false;
            Family family;
            using (Transaction trans = new Transaction(m_doc, "载入族"))
            {
                trans.Start();
                bool loaded = m_doc.LoadFamily(file, out family);
                trans.Commit();
                return loaded;
            }
        }
    }

    /// <summary>
    /// 族库的位置
    /// </summary>
    public static class LibraryHelper
    {
        public static string LibraryPath { get { return ToolCommon.VersionUtil.ReadPath() + "Family"; } }
        public static string CommonRoomTagPath { get { return Path.Combine(LibraryPath, "RoomTags"); } }
    }

    /// <summary>
    /// 插件所在的文件夹
    /// </summary>
    public static class VelsaRel
    {
        public static string GetCurrentlyPath()
        {
            return Path.GetDirectoryName(typeof(VelsaRel).Assembly.Location);
        }
    }

    /// <summary>
    /// 模型检查的公共设置
    /// </summary>
    public static class Core
    {
        /// <summary>柱由图纸自动读取(未手动指定柱图层)</summary>
        public static bool autoGetCol;
    }

    /// <summary>
    /// 模型检查界面的文字
    /// </summary>
    public static class StaticTexts
    {
        public const string SelectLayerSetForGenerateAll = "选择要隐藏的图层";
        public const string Components = "构件";
        public const string Column = "柱";
        public const string Beam = "梁";
        public const string DrawnTag = "集中标注";
        public const string OnSiteTag = "原位标注";
        public const string Wall = "墙";
        public const string MaxNumber1000 = "最多1000个";
        public const string ParameterName = "参数名";
        public const string MaxColumn = "柱边距离";
        public const string MaxBeam = "梁边距离";
        public const string MaxBeamTag = "梁标注距离";
        public const string MaxOnSiteTag = "原位标注距离";
        public const string MaxWallSize = "墙边距离";
        public const string SpanXBL = "跨度误差";
        public const string Word = "米";
    }

    /// <summary>
    /// CAD图层的选择
    /// </summary>
    public static class DwgHelper
    {
        /// <summary>
        /// 列出图层供勾选；确定后列表只留下勾选的图层
        /// </summary>
        public static DialogResult SelectLayerByScene(string title, List<string> layers, bool checkAll)
        {
            using (Form form = new Form { Text = title, Width = 300, Height = 400, StartPosition = FormStartPosition.CenterScreen })
            {
                CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                foreach (string layer in layers)
                    list.Items.Add(layer, checkAll);
                Button ok = new Button { Text = "确定", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    List<string> chosen = list.CheckedItems.Cast<string>().ToList();
                    layers.Clear();
                    layers.AddRange(chosen);
                }
                return result;
            }
        }
    }

    /// <summary>
    /// 模型检查
    /// </summary>
    public class CheckModel
    {
    }

    /// <summary>
    /// 图纸上找不到生成所需的几何
    /// </summary>
    public class GeometryNotFoundException : Exception
    {
        public GeometryNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// 放置族实例时要设的参数：Revit参数和它的值
    /// </summary>
    public class InstanceParameter
    {
        public Parameter RevitPara;
        public object ParaValue;
    }

    /// <summary>
    /// 图纸数据的解析
    /// </summary>
    public static class ParseMethods
    {
        public static double ParseDouble(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 把按from编码读出的文字转成to编码
        /// </summary>
        public static string ConvertStringAllCharacter(string text, Encoding from, Encoding to)
        {
            return to.GetString(Encoding.Convert(from, to, from.GetBytes(text)));
        }
    }

    /// <summary>
    /// 由图纸块生成实例用到的几何计算
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>向上向下找宿主的最大距离(英尺)</summary>
        public const double cmaxHeight = 1000;

        /// <summary>
        /// AutoCAD的块旋转角(度)转为弧度，在[0, 2π)内
        /// </summary>
        public static double GetAngle(double degree)
        {
            double angle = degree * Math.PI / 180 % (2 * Math.PI);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ GetAutoCADBlockVectorFromAngle(double angle)
        {
            return new XYZ(Math.Cos(angle), Math.Sin(angle), 0);
        }

        /// <summary>
        /// 按对齐方式取框上的点：0 中心，1 左下，2 右下，3 右上，4 左上
        /// </summary>
        public static XYZ GetFromXYZToXYZ(XYZ min, XYZ max, int alignStyle)
        {
            switch (alignStyle)
            {
                case 1: return new XYZ(min.X, min.Y, min.Z);
                case 2: return new XYZ(max.X, min.Y, min.Z);
                case 3: return new XYZ(max.X, max.Y, min.Z);
                case 4: return new XYZ(min.X, max.Y, min.Z);
                default: return (min + max) / 2;
            }
        }

        /// <summary>
        /// 从起点找宿主的射线终点：1 向上，2 向下；其他方向不找
        /// </summary>
        public static bool GetEndPoint(XYZ origin, int searchType, out XYZ endPt)
        {
            endPt = null;
            if (searchType == 1)
                endPt = origin + XYZ.BasisZ * cmaxHeight;
            else if (searchType == 2)
                endPt = origin - XYZ.BasisZ * cmaxHeight;
            return endPt != null;
        }
    }
}

namespace ToolCommon
{
    /// <summary>
    /// 项目的标高
    /// </summary>
    public static class LevelUtil
    {
        public static List<Level> LoadLevels(Document doc)
        {
            return LevelTools.getLevelsInOrder(doc);
        }
    }

    /// <summary>
    /// 插件数据所在的文件夹(我的文档\BRABETRA\)
    /// </summary>
    public static class VersionUtil
    {
        public static string ReadPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BRABETRA\\";
        }
    }

    public static class ParametricComponents
    {
        /// <summary>参数化构件的导出设置文件</summary>
        public const string ExportSetting = "ExportSetting.xml";
    }

    /// <summary>
    /// 设置文件中按节点名读写的值
    /// </summary>
    public static class XMLHelper
    {
        public static bool GetNodePath(string path, string nodeName, out string value)
        {
            value = null;
            if (!File.Exists(path))
                return false;
            XElement node = XDocument.Load(path).Descendants(nodeName).FirstOrDefault();
            value = node?.Value;
            return node != null;
        }

        public static bool SetNodePath(string path, string nodeName, string value)
        {
            XDocument doc = XDocument.Load(path);
            XElement node = doc.Descendants(nodeName).FirstOrDefault();
            if (node == null)
            {
                node = new XElement(nodeName);
                doc.Root.Add(node);
            }
            node.Value = value;
            doc.Save(path);
            return true;
        }
    }
}

namespace UI.Public.Helper
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        /// <summary>数字文字转为数，不是数字时为null</summary>
        public static double? ConvertStringToNullableDouble(this string text)
        {
            double value;
            return double.TryParse(text, out value) ? value : (double?)null;
        }
    }
}
