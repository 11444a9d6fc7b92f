using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TorroTix;

namespace BriroDorRevitModel
{
    /// <summary>
    /// 族参数的读写
    /// </summary>
    public static class NeedModel
    {
        /// <summary>
        /// 把实例所属类型的同名参数值复制到实例参数上
        /// </summary>
        public static void CopyParameters(Parameter parameter, FamilyInstance inst)
        {
            Parameter source = inst.Symbol.LookupParameter(parameter.Definition.Name);
            if (source == null || parameter.IsReadOnly)
                return;
            SuperBrushCommand.CopyParameterValue(source, parameter);
        }

        /// <summary>
        /// 参数按显示的文字，其它值按ToString，空为""
        /// </summary>
        public static string Get_String(object value)
        {
            Parameter p = value as Parameter;
            if (p == null)
                return value == null ? string.Empty : value.ToString();
            return (p.StorageType == StorageType.String ? p.AsString() : p.AsValueString()) ?? string.Empty;
        }

        /// <summary>
        /// 固定高度的参数(是/否)
        /// </summary>
        public static bool IsFixedHeight(string paraName)
        {
            return paraName.Contains("固定高度");
        }

        /// <summary>
        /// 表格中按关键字记下的实例参数，没有时为空表
        /// </summary>
        public static List<InstanceParameter> GetInstanceParameters(SourceGrid.Grid grid, string key)
        {
            object value;
            return SourceGridHelper.GetCellValue(grid, key, out value) ? (List<InstanceParameter>)value : new List<InstanceParameter>();
        }
    }

    /// <summary>
    /// 参数表格：按显示的文字找单元格，单元格的Tag为其值；表格共用的外观和编辑器
    /// </summary>
    public static class SourceGridHelper
    {
        public static SourceGrid.Cells.Views.Cell m_ViewCellOfFamilyEditorDFrameMini = new SourceGrid.Cells.Views.Cell();
        public static SourceGrid.Cells.Views.Cell m_ViewCellRowOddOfFamilyEditorDFrame = new SourceGrid.Cells.Views.Cell();
        public static SourceGrid.Cells.Views.Cell m_ViewCellRowEvenOfFamilyEditorDFrame = new SourceGrid.Cells.Views.Cell { BackColor = System.Drawing.Color.WhiteSmoke };
        public static SourceGrid.Cells.Editors.EditorBase m_ViewCellOfFamilyEditorDFrame = new SourceGrid.Cells.Editors.TextBox(typeof(string));
        public static SourceGrid.Cells.Editors.EditorBase m_EditorUnsignedIntegerNoneZero = new SourceGrid.Cells.Editors.TextBox(typeof(uint));
        public static SourceGrid.Cells.Editors.EditorBase m_EditorUnsignedIntegerCanBeZero = new SourceGrid.Cells.Editors.TextBox(typeof(uint));
        public static SourceGrid.Cells.Editors.EditorBase m_EditorFloatingPoint = new SourceGrid.Cells.Editors.TextBox(typeof(double));
        public static SourceGrid.Cells.Editors.EditorBase m_EditorAbsoluteHigh = new SourceGrid.Cells.Editors.TextBox(typeof(double));

        public static bool GetCellByKey(SourceGrid.Grid grid, string key, out SourceGrid.Cells.Cell cell)
        {
            cell = Enumerable.Range(0, grid.RowsCount).SelectMany(r => Enumerable.Range(0, grid.ColumnsCount).Select(c => grid[r, c]))
                .FirstOrDefault(x => x != null && (x.Value as string) == key);
            return cell != null;
        }

        public static bool GetCellValue(SourceGrid.Grid grid, string key, out object value)
        {
            SourceGrid.Cells.Cell cell;
            bool found = GetCellByKey(grid, key, out cell);
            value = found ? cell.Tag : null;
            return found;
        }
    }

    public static class DocumentExtension
    {
        /// <summary>
        /// 文档中某类别的图元；onlyInstances为true时不含类型
        /// </summary>
        public static IEnumerable<T> GetElements<T>(this Document doc, BuiltInCategory category, bool onlyInstances) where T : Element
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc).OfCategory(category);
            return (onlyInstances ? collector.WhereElementIsNotElementType() : collector).OfType<T>();
        }
    }
}

namespace BRABETRA
{
    /// <summary>
    /// 只能选导入的CAD图纸
    /// </summary>
    public class SelectDwgImport : TorroTix.Commands.DwgElementSelectionFilter
    {
    }
}
