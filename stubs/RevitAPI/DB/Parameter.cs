// Stand-in for Revit's API (not Revit): parameters and their definitions, held by elements and read or set by the code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum ParameterType { Invalid, Text, Integer, Number, Length, Area, Volume, Angle, URL, Material, YesNo, FamilyType, Image, MultilineText, PipeSize, Slope }

    public enum BuiltInParameterGroup
    {
        INVALID = -1, PG_CONSTRAINTS = -5000000, PG_GEOMETRY, PG_IDENTITY_DATA, PG_TEXT, PG_DATA, PG_GENERAL, PG_MATERIALS,
        PG_CONSTRUCTION, PG_STRUCTURAL, PG_MECHANICAL, PG_PLUMBING, PG_ELECTRICAL, PG_GRAPHICS, PG_PHASING, PG_IFC, PG_OTHER,
        PG_ANALYSIS_RESULTS, PG_VISIBILITY, PG_FIRE_PROTECTION,
        PG_ADDITIONAL, PG_ANALYTICAL_ALIGNMENT, PG_ANALYTICAL_MODEL, PG_ANALYTICAL_PROPERTIES,
    }

    public static class LabelUtils
    {
        static readonly Dictionary<BuiltInParameterGroup, string> groups = new Dictionary<BuiltInParameterGroup, string>
        {
            { BuiltInParameterGroup.PG_CONSTRAINTS, "限制条件" }, { BuiltInParameterGroup.PG_GEOMETRY, "尺寸标注" }, { BuiltInParameterGroup.PG_IDENTITY_DATA, "标识数据" },
            { BuiltInParameterGroup.PG_TEXT, "文字" }, { BuiltInParameterGroup.PG_DATA, "数据" }, { BuiltInParameterGroup.PG_GENERAL, "常规" },
            { BuiltInParameterGroup.PG_MATERIALS, "材质和装饰" }, { BuiltInParameterGroup.PG_CONSTRUCTION, "构造" }, { BuiltInParameterGroup.PG_STRUCTURAL, "结构" },
            { BuiltInParameterGroup.PG_GRAPHICS, "图形" }, { BuiltInParameterGroup.PG_PHASING, "阶段化" }, { BuiltInParameterGroup.PG_OTHER, "其他" },
        };

        /// <summary>The name the user sees for a built-in parameter.</summary>
        public static string GetLabelFor(BuiltInParameter parameter) => BuiltIns.Name(parameter);

        /// <summary>The name the user sees for a parameter group (the group's own name where the stand-in has no label).</summary>
        public static string GetLabelFor(BuiltInParameterGroup group) { string label; return groups.TryGetValue(group, out label) ? label : group.ToString(); }
    }

    public abstract class Definition
    {
        public string Name { get; internal set; }
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.PG_DATA;
        public ParameterType ParameterType { get; internal set; } = ParameterType.Text;
        public UnitType UnitType => ParameterType == ParameterType.Length ? UnitType.UT_Length : ParameterType == ParameterType.Area ? UnitType.UT_Area
            : ParameterType == ParameterType.Volume ? UnitType.UT_Volume : ParameterType == ParameterType.Angle ? UnitType.UT_Angle
            : ParameterType == ParameterType.Number ? UnitType.UT_Number : UnitType.UT_Undefined;
        public virtual bool VariesAcrossGroups => false;
    }

    public class InternalDefinition : Definition
    {
        public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID;
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
    }

    public class Parameter
    {
        internal object value;
        internal Func<object> getter;
        internal Action<object> setter;

        internal Parameter(Element element, Definition definition, StorageType storageType, object initial)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            value = initial;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; internal set; }
        public bool UserModifiable => !IsReadOnly;
        public bool IsShared => Definition is ExternalDefinition;
        public Guid GUID => IsShared ? ((ExternalDefinition)Definition).GUID : throw new Autodesk.Revit.Exceptions.InvalidOperationException("not a shared parameter");
        public ElementId Id => Definition is InternalDefinition i ? i.Id : ElementId.InvalidElementId;
        public bool HasValue => Raw != null;

        internal object Raw => getter != null ? getter() : value;

        public double AsDouble() => Raw is double d ? d : Raw is int i ? i : 0.0;
        public int AsInteger() => Raw is int i ? i : Raw is double d ? (int)d : 0;
        public string AsString() => StorageType == StorageType.String ? Raw as string : null;
        public ElementId AsElementId() => Raw as ElementId ?? ElementId.InvalidElementId;

        public string AsValueString()
        {
            object raw = Raw;
            switch (StorageType)
            {
                case StorageType.Double:
                    double d = AsDouble();
                    switch (Definition.ParameterType)
                    {
                        case ParameterType.Length: return Math.Round(UnitUtils.FeetToMm(d)).ToString(CultureInfo.InvariantCulture);
                        case ParameterType.Area: return Math.Round(d * 0.09290304, 3).ToString(CultureInfo.InvariantCulture) + " m²";
                        case ParameterType.Volume: return Math.Round(d * 0.028316846592, 3).ToString(CultureInfo.InvariantCulture) + " m³";
                        case ParameterType.Angle: return Math.Round(d * 180 / Math.PI, 2).ToString(CultureInfo.InvariantCulture) + "°";
                    }
                    return d.ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    if (Definition.ParameterType == ParameterType.YesNo) return AsInteger() != 0 ? "是" : "否";
                    return AsInteger().ToString();
                case StorageType.ElementId:
                    var e = Element?.Document?.GetElement(AsElementId());
                    return e?.Name;
                case StorageType.String:
                    return raw as string;
            }
            return null;
        }

        internal string Text()
        {
            object raw = Raw;
            if (raw == null) return null;
            if (raw is double d) return d.ToString("R", CultureInfo.InvariantCulture);
            return raw.ToString();
        }

        bool Store(object v)
        {
            if (IsReadOnly) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            object old = Raw;
            Element?.Changed(() => { if (setter != null) setter(old); else value = old; });
            if (setter != null) setter(v); else value = v;
            return true;
        }

        public bool Set(double v) => StorageType == StorageType.Double ? Store(v) : StorageType == StorageType.Integer ? Store((int)v) : false;
        public bool Set(int v) => StorageType == StorageType.Integer ? Store(v) : StorageType == StorageType.Double ? Store((double)v) : false;
        public bool Set(string v) => StorageType == StorageType.String ? Store(v) : false;
        public bool Set(ElementId v) => StorageType == StorageType.ElementId ? Store(v) : false;

        public bool SetValueString(string text)
        {
            double d;
            if (StorageType == StorageType.String) return Set(text);
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
            if (StorageType == StorageType.Double && Definition.ParameterType == ParameterType.Length) d = UnitUtils.MmToFeet(d);
            return StorageType == StorageType.Integer ? Set((int)d) : Set(d);
        }

        /// <summary>Sets the stored value from its model-file text.</summary>
        internal void Parse(string text)
        {
            switch (StorageType)
            {
                case StorageType.Double: value = double.Parse(text, CultureInfo.InvariantCulture); break;
                case StorageType.Integer: value = int.Parse(text); break;
                case StorageType.ElementId: value = new ElementId(long.Parse(text)); break;
                default: value = text; break;
            }
            if (setter != null) setter(value);
        }
    }

    public class ParameterSet : StandInCollection<Parameter>
    {
        internal ParameterSet(IEnumerable<Parameter> parameters) : base(parameters) { }
        public ParameterSetIterator ForwardIterator() => new ParameterSetIterator(items);
    }

    public class ParameterSetIterator
    {
        readonly List<Parameter> items;
        int index = -1;
        internal ParameterSetIterator(List<Parameter> items) { this.items = items; }
        public bool MoveNext() => ++index < items.Count;
        public object Current => items[index];
        public void Reset() { index = -1; }
    }

    public class ParameterMap : StandInCollection<Parameter>
    {
        internal ParameterMap(IEnumerable<Parameter> parameters) : base(parameters) { }
        public bool Contains(string name) => items.Any(p => p.Definition.Name == name);
        public Parameter get_Item(string name) => items.FirstOrDefault(p => p.Definition.Name == name);
        public ParameterMapIterator ForwardIterator() => new ParameterMapIterator(items);
    }

    public class ParameterMapIterator : ParameterSetIterator
    {
        internal ParameterMapIterator(List<Parameter> items) : base(items) { }
    }

    /// <summary>Names and kinds of the built-in parameters the stand-in gives its elements.</summary>
    internal static class BuiltIns
    {
        static readonly Dictionary<BuiltInParameter, Tuple<string, StorageType, ParameterType>> table = new Dictionary<BuiltInParameter, Tuple<string, StorageType, ParameterType>>();

        static void Add(BuiltInParameter p, string name, StorageType s, ParameterType t = ParameterType.Text) { table[p] = Tuple.Create(name, s, t); }

        static BuiltIns()
        {
            Add(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "注释", StorageType.String);
            Add(BuiltInParameter.ALL_MODEL_MARK, "标记", StorageType.String);
            Add(BuiltInParameter.ALL_MODEL_TYPE_MARK, "类型标记", StorageType.String);
            Add(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, "类型注释", StorageType.String);
            Add(BuiltInParameter.ALL_MODEL_DESCRIPTION, "说明", StorageType.String);
            Add(BuiltInParameter.ALL_MODEL_FAMILY_NAME, "族名称", StorageType.String);
            Add(BuiltInParameter.ALL_MODEL_TYPE_NAME, "类型名称", StorageType.String);
            Add(BuiltInParameter.SYMBOL_NAME_PARAM, "类型名称", StorageType.String);
            Add(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, "族名称", StorageType.String);
            Add(BuiltInParameter.ELEM_FAMILY_PARAM, "族", StorageType.ElementId);
            Add(BuiltInParameter.ELEM_TYPE_PARAM, "类型", StorageType.ElementId);
            Add(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM, "族与类型", StorageType.ElementId);
            Add(BuiltInParameter.DATUM_TEXT, "名称", StorageType.String);
            Add(BuiltInParameter.GRID_BUBBLE_START, "平面视图轴号端点 1", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.GRID_BUBBLE_END, "平面视图轴号端点 2", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.GRID_TOP_BUBBLE_VISIBLE, "顶部轴号", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.GRID_BOTTOM_BUBBLE_VISIBLE, "底部轴号", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.INSTANCE_GRID_LWEIGHT_PARAM, "轴线线宽", StorageType.Integer, ParameterType.Integer);
            Add(BuiltInParameter.LEVEL_ELEV, "立面", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.EXTENTS_BUILDING_HEIGHT, "建筑高度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.LEVEL_PARAM, "标高", StorageType.ElementId);
            Add(BuiltInParameter.FAMILY_LEVEL_PARAM, "标高", StorageType.ElementId);
            Add(BuiltInParameter.SCHEDULE_LEVEL_PARAM, "标高", StorageType.ElementId);
            Add(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, "参照标高", StorageType.ElementId);
            Add(BuiltInParameter.GROUP_LEVEL, "参照标高", StorageType.ElementId);
            Add(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, "底部标高", StorageType.ElementId);
            Add(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, "顶部标高", StorageType.ElementId);
            Add(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, "底部偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, "顶部偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.INSTANCE_ELEVATION_PARAM, "立面", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM, "偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, "底高度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.INSTANCE_HEAD_HEIGHT_PARAM, "顶高度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.WALL_BASE_CONSTRAINT, "底部约束", StorageType.ElementId);
            Add(BuiltInParameter.WALL_HEIGHT_TYPE, "顶部约束", StorageType.ElementId);
            Add(BuiltInParameter.WALL_BASE_OFFSET, "底部偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.WALL_TOP_OFFSET, "顶部偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.WALL_USER_HEIGHT_PARAM, "无连接高度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.WALL_KEY_REF_PARAM, "定位线", StorageType.Integer, ParameterType.Integer);
            Add(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT, "结构", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, "厚度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.FUNCTION_PARAM, "功能", StorageType.Integer, ParameterType.Integer);
            Add(BuiltInParameter.CURVE_ELEM_LENGTH, "长度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.HOST_AREA_COMPUTED, "面积", StorageType.Double, ParameterType.Area);
            Add(BuiltInParameter.HOST_VOLUME_COMPUTED, "体积", StorageType.Double, ParameterType.Volume);
            Add(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, "自标高的高度偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM, "默认的厚度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.STAIRS_BASE_OFFSET, "底部偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.STAIRS_TOP_OFFSET, "顶部偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.STRUCTURAL_FLOOR_CORE_THICKNESS, "核心层厚度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.PROJECT_BUILDING_NAME, "建筑名称", StorageType.String);
            Add(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE, "裁剪区域可见", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.VIEW_UNDERLAY_BOTTOM_ID, "基线", StorageType.ElementId);
            Add(BuiltInParameter.ELEM_ROOM_NAME, "房间: 名称", StorageType.String);
            Add(BuiltInParameter.ELEM_ROOM_NUMBER, "房间: 编号", StorageType.String);
            Add(BuiltInParameter.ROOM_NAME, "名称", StorageType.String);
            Add(BuiltInParameter.ROOM_NUMBER, "编号", StorageType.String);
            Add(BuiltInParameter.ROOM_AREA, "面积", StorageType.Double, ParameterType.Area);
            Add(BuiltInParameter.ROOM_LEVEL_ID, "标高", StorageType.ElementId);
            Add(BuiltInParameter.ROOM_UPPER_OFFSET, "高度偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.ROOM_LOWER_OFFSET, "底部偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.ROOM_HEIGHT, "单位高度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, "起点标高", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, "终点标高", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.Z_OFFSET_VALUE, "Z 轴偏移值", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.BEAM_H_JUSTIFICATION, "YZ 轴对正", StorageType.Integer, ParameterType.Integer);
            Add(BuiltInParameter.BEAM_V_JUSTIFICATION, "Z 轴对正", StorageType.Integer, ParameterType.Integer);
            Add(BuiltInParameter.RBS_OFFSET_PARAM, "偏移", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.RBS_START_LEVEL_PARAM, "参照标高", StorageType.ElementId);
            Add(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, "直径", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, "外径", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, "直径", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, "宽度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, "高度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.RBS_PIPE_CALCULATED_SIZE, "尺寸", StorageType.String);
            Add(BuiltInParameter.RBS_SYSTEM_NAME_PARAM, "系统名称", StorageType.String);
            Add(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, "系统类型", StorageType.ElementId);
            Add(BuiltInParameter.VIEW_NAME, "视图名称", StorageType.String);
            Add(BuiltInParameter.VIEW_SCALE, "视图比例", StorageType.Integer, ParameterType.Integer);
            Add(BuiltInParameter.TEXT_SIZE, "文字大小", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.TEXT_FONT, "文字字体", StorageType.String);
            Add(BuiltInParameter.TEXT_BACKGROUND, "背景", StorageType.Integer, ParameterType.Integer);
            Add(BuiltInParameter.TEXT_BORDER_WIDTH, "引线/边界偏移量", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.TEXT_STYLE_BOLD, "粗体", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.TEXT_STYLE_ITALIC, "斜体", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.TEXT_STYLE_UNDERLINE, "下划线", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.TEXT_TAB_SIZE, "标签尺寸", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.TEXT_WIDTH_SCALE, "宽度系数", StorageType.Double, ParameterType.Number);
            Add(BuiltInParameter.DIM_VALUE_LENGTH, "值", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.SHEET_NUMBER, "图纸编号", StorageType.String);
            Add(BuiltInParameter.SHEET_NAME, "图纸名称", StorageType.String);
            Add(BuiltInParameter.FAMILY_WORK_PLANE_BASED, "基于工作平面", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.STRUCTURAL_MIRRORED, "镜像", StorageType.Integer, ParameterType.YesNo);
            Add(BuiltInParameter.GENERIC_WIDTH, "宽度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.GENERIC_HEIGHT, "高度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.FAMILY_WIDTH_PARAM, "宽度", StorageType.Double, ParameterType.Length);
            Add(BuiltInParameter.FAMILY_HEIGHT_PARAM, "高度", StorageType.Double, ParameterType.Length);
        }

        internal static string Name(BuiltInParameter p) { Tuple<string, StorageType, ParameterType> t; return table.TryGetValue(p, out t) ? t.Item1 : p.ToString(); }
        internal static StorageType Storage(BuiltInParameter p) { Tuple<string, StorageType, ParameterType> t; return table.TryGetValue(p, out t) ? t.Item2 : StorageType.String; }
        internal static ParameterType Kind(BuiltInParameter p) { Tuple<string, StorageType, ParameterType> t; return table.TryGetValue(p, out t) ? t.Item3 : ParameterType.Text; }
    }
}
