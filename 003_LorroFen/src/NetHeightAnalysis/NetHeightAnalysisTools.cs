using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace NetHeightAnalysis
{
    public enum Selectmode { Selectlink }

    public enum SelectLink { FloorLink }

    /// <summary>
    /// 界面选项：要跳转到的视图id和是否沿用当前选择，存在设置文件的[NetHeightAnalysis]节
    /// </summary>
    public class UIOptions
    {
        public string CurrentElementId { get; set; }
        public bool HasCurrentSelection { get; set; }

        public static UIOptions Read()
        {
            return new UIOptions
            {
                CurrentElementId = OTSetting.Read("NetHeightAnalysis", "CurrentElementId", "-1", 32),
                HasCurrentSelection = OTSetting.Read("NetHeightAnalysis", "HasCurrentSelection", "False", 8) == "True",
            };
        }
    }

    /// <summary>
    /// 标记事件：选中净高结果中楼板上方的构件(DataClass.mapIdToElementIds)
    /// </summary>
    public class MarkExternalEvent : IExternalEventHandler
    {
        public ExternalEvent ExEvent { get; set; }
        public ExternalEvent MarkLinkedEvent { get; set; }

        public MarkExternalEvent()
        {
            ExEvent = ExternalEvent.Create(this);
            MarkLinkedEvent = ExternalEvent.Create(this);
        }

        public void Execute(UIApplication app)
        {
            app.ActiveUIDocument.Selection.SetElementIds(DataClass.mapIdToElementIds.Values.SelectMany(ids => ids).ToList());
        }

        public string GetName()
        {
            return "MarkElements";
        }
    }

    /// <summary>
    /// 跳转列表：每个结果楼板一项，"名称-楼板id"
    /// </summary>
    public class StiringListClass
    {
        public static List<string> strList = new List<string>();

        public static void Writedata(string name)
        {
            strList = DataClass.mapIdToElementIds.Keys.Select(id => name + "-" + id).ToList();
        }
    }

    public static class NetHeightExtensions
    {
        /// <summary>
        /// 每个楼板一行：楼板id和其上方构件的id
        /// </summary>
        public static string GetTaskDialogResult(this Dictionary<ElementId, List<ElementId>> map)
        {
            return string.Join("\n", map.Select(pair => pair.Key + "：" + string.Join(",", pair.Value)));
        }

        public static CurveLoop ToCurveLoop(this List<Curve> curves)
        {
            return CurveLoop.Create(curves);
        }
    }

    /// <summary>
    /// 数字输入检查：数字、小数点和退格有效，integerOnly时小数点也无效
    /// </summary>
    public class JudgeNumber
    {
        public void OnlyNumberInput(object sender, KeyPressEventArgs e, bool integerOnly)
        {
            new ClashDetection.NumJudger(sender, e, (TextBox)sender);
            if (integerOnly && e.KeyChar == '.')
                e.Handled = true;
        }
    }

    /// <summary>
    /// 选中表格中已选单元格所在的整行
    /// </summary>
    public class GetSelectRows
    {
        public void selectRows(SourceGrid.Grid grid)
        {
            foreach (int row in grid.Selection.GetSelectionRegion().GetRowsIndex())
                grid.Selection.SelectRow(row, true);
        }
    }
}
