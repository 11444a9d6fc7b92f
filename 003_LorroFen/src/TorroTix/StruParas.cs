using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TorroTix
{
    /// <summary>
    /// 由图纸生成结构模型的参数：图层、生成选项、构件限值和各层的层高
    /// </summary>
    public class StruParas
    {
        public static StruParas Instance { get; } = new StruParas();

        public const string LevelNameKey = "LevelName";
        public const string HeightKey = "Height";
        public const string WidthKey = "Width";
        public const string TagTextKey = "TagText";

        public string GridLayerName { get; set; }
        public string ColumnLayerName { get; set; }
        public string ColTageLayerName { get; set; }
        public string BeamLayerName { get; set; }
        public string BeamTageLayerName { get; set; }
        public string OnsiteBeamTageLayerName { get; set; }
        public string WallLayerName { get; set; }

        public bool GenCoumn { get; set; }
        public bool GenBeam { get; set; }
        public bool GenFloor { get; set; }

        /// <summary>楼板降板厚度(mm)</summary>
        public int UpDownDistance { get; set; }
        public double MaxMidDist { get; set; }
        public double MaxFloorDist { get; set; }
        public double MaxLen { get; set; }
        public double ExtraLen { get; set; }
        public double OnSiteMaxBeamTagDist { get; set; }
        /// <summary>默认柱截面(mm)：短边和长边</summary>
        public int SizeLength { get; set; }
        public int SizeWidth { get; set; }

        /// <summary>表格中每层一行：标高名、层高、墙宽、标记文字</summary>
        public List<Dictionary<string, string>> LevelHeightCols { get; set; } = new List<Dictionary<string, string>>();
        /// <summary>项目的标高</summary>
        public Level[] Levels { get; set; } = new Level[0];
        /// <summary>设计标高json配置文件路径</summary>
        public string JsonConfigFilePath { get; set; }

        /// <summary>
        /// 检查表格各行的层高和墙宽：都须是正数。返回是否有错、各行层高(mm)和错误提示。
        /// </summary>
        public (bool, double[], string) GetFloorHeights()
        {
            List<double> heights = new List<double>();
            string tips = "";
            for (int i = 0; i < LevelHeightCols.Count; i++)
            {
                double height, width;
                if (!double.TryParse(LevelHeightCols[i][HeightKey], out height) || height <= 0)
                    tips += "第" + (i + 1) + "行的层高不是正数\r";
                if (!double.TryParse(LevelHeightCols[i][WidthKey], out width) || width <= 0)
                    tips += "第" + (i + 1) + "行的墙宽不是正数\r";
                heights.Add(height);
            }
            return (tips.Length > 0, heights.ToArray(), tips);
        }
    }

    /// <summary>
    /// 桥架类型：族名和族文件地址
    /// </summary>
    public class CableTrayTypeInfo
    {
        public string Name { get; set; }
        public string UrlAdd { get; set; }
    }

    /// <summary>
    /// 由图纸生成桥架的参数
    /// </summary>
    public class CableTraySystemParas
    {
        public static CableTraySystemParas Instance { get; } = new CableTraySystemParas();
        static Autodesk.Revit.ApplicationServices.Application s_app;

        public string CableLayerName { get; set; }
        public string TextLayerName { get; set; }
        public string LineTagLayerName { get; set; }

        public List<CableTrayTypeInfo> CableTrayTypeInfos { get; set; } = new List<CableTrayTypeInfo>();
        public string[] CableTypes { get; set; }
        public string[] Levels { get; set; }
        public string[] CableFitingTypes { get; set; }

        /// <summary>上次绘制的桥架类型</summary>
        public string DrawCableTrayType { get; set; } = "桥架";
        public string CableTrayType { get; set; }
        /// <summary>对齐方式：直线或弯头</summary>
        public string CableTrayAlignType { get; set; } = "直线";
        public string CableTrayLevel { get; set; }

        public View ActiveView { get; set; }
        public bool RadioBoxSinglecChecked { get; set; }
        /// <summary>默认顶高程</summary>
        public double CableTrayAIO { get; set; }
        public int CableTrayDefaultHeight { get; set; }
        public int CableTrayDefaultWidth { get; set; }
        public bool IsLinked { get; set; }
        public double LinkedMaxLength { get; set; }
        public bool Scale { get; set; }
        public bool IsHaveFitting { get; set; }

        /// <summary>
        /// 生成时处理Revit的警告：在图纸所在视图的应用上注册失败处理
        /// </summary>
        public void RegisteE()
        {
            s_app = ActiveView?.Document.Application;
            if (s_app != null)
                s_app.FailuresProcessing += PipeSystemHelper.application_FailureProcessing;
        }

        public static void DeactivateE()
        {
            if (s_app != null)
                s_app.FailuresProcessing -= PipeSystemHelper.application_FailureProcessing;
            s_app = null;
        }
    }
}
