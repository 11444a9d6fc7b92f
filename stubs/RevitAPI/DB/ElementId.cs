// Stand-in for Revit's API (not Revit): element ids, categories and the built-in enumerations the project names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id) { Value = id; }
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInCategory category) { Value = (int)category; }
        public ElementId(BuiltInParameter parameter) { Value = (int)parameter; }

        public long Value { get; }
        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ElementId other) => Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class Category
    {
        static readonly Dictionary<BuiltInCategory, string> names = new Dictionary<BuiltInCategory, string>
        {
            { BuiltInCategory.OST_Walls, "墙" }, { BuiltInCategory.OST_StructuralColumns, "结构柱" }, { BuiltInCategory.OST_Columns, "柱" },
            { BuiltInCategory.OST_StructuralFraming, "结构框架" }, { BuiltInCategory.OST_Floors, "楼板" }, { BuiltInCategory.OST_Rooms, "房间" },
            { BuiltInCategory.OST_Grids, "轴网" }, { BuiltInCategory.OST_Levels, "标高" }, { BuiltInCategory.OST_Doors, "门" },
            { BuiltInCategory.OST_Windows, "窗" }, { BuiltInCategory.OST_PipeCurves, "管道" }, { BuiltInCategory.OST_DuctCurves, "风管" },
            { BuiltInCategory.OST_CableTray, "电缆桥架" }, { BuiltInCategory.OST_Conduit, "线管" }, { BuiltInCategory.OST_Dimensions, "尺寸标注" },
            { BuiltInCategory.OST_GenericModel, "常规模型" }, { BuiltInCategory.OST_Lines, "线" }, { BuiltInCategory.OST_RoomTags, "房间标记" },
            { BuiltInCategory.OST_Views, "视图" }, { BuiltInCategory.OST_Roofs, "屋顶" }, { BuiltInCategory.OST_Stairs, "楼梯" },
            { BuiltInCategory.OST_Furniture, "家具" }, { BuiltInCategory.OST_PipeFitting, "管件" }, { BuiltInCategory.OST_DuctFitting, "风管管件" },
            { BuiltInCategory.OST_Sprinklers, "喷头" }, { BuiltInCategory.OST_MechanicalEquipment, "机械设备" }, { BuiltInCategory.OST_PlumbingFixtures, "卫浴装置" },
            { BuiltInCategory.OST_TextNotes, "文字注释" }, { BuiltInCategory.OST_DetailComponents, "详图项目" }, { BuiltInCategory.OST_IOSModelGroups, "组 (Group)" }, { BuiltInCategory.OST_Sheets, "图纸" },
            { BuiltInCategory.OST_RvtLinks, "RVT 链接" }, { BuiltInCategory.OST_MEPSpaces, "空间" }, { BuiltInCategory.OST_GenericAnnotation, "常规注释" },
            { BuiltInCategory.OST_ProjectInformation, "项目信息" }, { BuiltInCategory.OST_FireAlarmDevices, "火警设备" },
            { BuiltInCategory.OST_ElectricalEquipment, "电气设备" }, { BuiltInCategory.OST_ElectricalFixtures, "电气装置" },
            { BuiltInCategory.OST_LightingFixtures, "照明设备" }, { BuiltInCategory.OST_ElectricalCircuit, "电路" }, { BuiltInCategory.OST_PipeAccessory, "管路附件" },
        };

        Category(BuiltInCategory builtIn)
        {
            BuiltInCategory = builtIn;
            Id = new ElementId(builtIn);
            string name;
            Name = names.TryGetValue(builtIn, out name) ? name : builtIn.ToString().Replace("OST_", "");
        }

        static readonly Dictionary<BuiltInCategory, Category> all = new Dictionary<BuiltInCategory, Category>();

        internal static Category Of(BuiltInCategory builtIn)
        {
            if (builtIn == BuiltInCategory.INVALID) return null;
            Category c;
            if (!all.TryGetValue(builtIn, out c)) all[builtIn] = c = new Category(builtIn);
            return c;
        }

        public static Category GetCategory(Document document, BuiltInCategory builtIn) => Of(builtIn);
        public static Category GetCategory(Document document, ElementId id) => Of((BuiltInCategory)id.IntegerValue);

        public ElementId Id { get; }
        public string Name { get; }
        public BuiltInCategory BuiltInCategory { get; }
        public CategoryType CategoryType => BuiltInCategory == BuiltInCategory.OST_Dimensions || BuiltInCategory == BuiltInCategory.OST_TextNotes
            || BuiltInCategory == BuiltInCategory.OST_RoomTags || BuiltInCategory == BuiltInCategory.OST_GenericAnnotation ? CategoryType.Annotation : CategoryType.Model;
        public bool AllowsBoundParameters => true;
        /// <summary>Subcategories can be added to a main category, not to a subcategory.</summary>
        public bool CanAddSubcategory => Parent == null;
        public Category Parent { get; private set; }
        public Color LineColor { get; set; } = new Color(0, 0, 0);
        public void SetLineWeight(int weight, GraphicsStyleType type) { }

        static int subcategories;
        /// <summary>A subcategory: its own name under a built-in category; its id is negative and its own.</summary>
        internal Category(string name, Category parent)
        {
            Name = name;
            Parent = parent;
            BuiltInCategory = BuiltInCategory.INVALID;
            Id = new ElementId(-1000 - ++subcategories);
        }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        public bool get_Visible(View view) => !view.hiddenCategories.Contains(Id);
        public void set_Visible(View view, bool visible)
        {
            if (get_Visible(view) == visible) return;
            view.Changed(() => set_Visible(view, !visible));
            if (visible) view.hiddenCategories.Remove(Id); else view.hiddenCategories.Add(Id);
        }
        public bool HasMaterialQuantities => CategoryType == CategoryType.Model;
        public override string ToString() => Name;
    }

    public class CategoryNameMap : StandInCollection<Category>
    {
        internal readonly Dictionary<string, Category> items = new Dictionary<string, Category>();
        public bool Contains(string name) => items.ContainsKey(name);
        public Category get_Item(string name) { Category c; items.TryGetValue(name, out c); return c; }
        public IEnumerator<Category> GetEnumerator() => items.Values.GetEnumerator();
        public CategoryNameMapIterator ForwardIterator() => new CategoryNameMapIterator(items.Values.ToList());
    }

    public class CategoryNameMapIterator
    {
        readonly List<Category> items;
        int index = -1;
        internal CategoryNameMapIterator(List<Category> items) { this.items = items; }
        public bool MoveNext() => ++index < items.Count;
        public object Current => items[index];
    }

    public class Categories : IEnumerable<Category>
    {
        internal Document doc;

        /// <summary>A subcategory of the parent, with the graphics style that lines of it draw with.</summary>
        public Category NewSubcategory(Category parentCategory, string name)
        {
            if (doc.All.OfType<GraphicsStyle>().Any(g => g.Name == name)) throw new Autodesk.Revit.Exceptions.ArgumentException("The name is in use.");
            var sub = new Category(name, parentCategory);
            parentCategory.SubCategories.items[name] = sub;
            doc.AddElement(new GraphicsStyle { Name = name, GraphicsStyleCategory = sub, GraphicsStyleType = GraphicsStyleType.Projection });
            return sub;
        }

        [System.Runtime.CompilerServices.IndexerName("Indexed")]
        public Category this[BuiltInCategory builtIn] => get_Item(builtIn);
        [System.Runtime.CompilerServices.IndexerName("Indexed")]
        public Category this[string name] => get_Item(name);
        public Category get_Item(BuiltInCategory builtIn) => Category.Of(builtIn);
        public Category get_Item(string name)
        {
            foreach (BuiltInCategory b in Enum.GetValues(typeof(BuiltInCategory)))
            {
                var c = Category.Of(b);
                if (c != null && c.Name == name) return c;
            }
            return null;
        }
        public int Size => Enum.GetValues(typeof(BuiltInCategory)).Length - 1;
        public IEnumerator<Category> GetEnumerator()
        {
            foreach (BuiltInCategory b in Enum.GetValues(typeof(BuiltInCategory)))
                if (b != BuiltInCategory.INVALID) yield return Category.Of(b);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2001000, OST_StructuralColumns, OST_Columns,  OST_Floors, OST_Rooms, OST_Grids, OST_Levels,
        OST_Doors, OST_Windows, OST_PipeCurves, OST_DuctCurves, OST_CableTray, OST_Conduit, OST_Dimensions, OST_GenericModel, 
        OST_RoomTags, OST_Views, OST_Roofs, OST_Stairs, OST_Furniture, OST_PipeFitting, OST_DuctFitting, OST_Sprinklers,
        OST_MechanicalEquipment, OST_TextNotes, OST_IOSModelGroups, OST_Sheets, OST_RvtLinks, OST_MEPSpaces,
        OST_GenericAnnotation, OST_BuildingPad, OST_CLines, OST_CableTrayFitting, OST_ConduitFitting, OST_CurtainGrids, OST_DuctAccessory,
        OST_DuctTerminal, OST_ElectricalCircuit, OST_FabricReinforcement, OST_FabricationDuctwork, OST_FabricationPipework, OST_Fascia,
        OST_IOSAttachedDetailGroups, OST_MechanicalFixtures,  OST_Rebar, OST_SWallRectOpening, OST_ShaftOpening,
        OST_SketchLines, OST_Wire, OST_Materials, OST_WallTags, OST_DoorTags, OST_WindowTags, OST_PipeTags, OST_DuctTags, OST_CableTrayTags,
        OST_StructuralFramingTags, OST_StructuralColumnTags, OST_FloorTags, OST_ImportObjectStyles, OST_Topography, OST_Site, OST_Ceilings,
        OST_Parking, OST_Planting, OST_Railings, OST_Ramps, OST_StairsRailing, OST_Casework, OST_LightingFixtures, OST_ElectricalEquipment,
        OST_ElectricalFixtures, OST_Areas, OST_DetailComponents, OST_FlexDuctCurves, OST_FlexPipeCurves, OST_CurtainWallPanels,
        OST_CurtainWallMullions, OST_StructuralFoundation, OST_Entourage, OST_SpecialityEquipment, OST_Mass, OST_FilledRegion,
        OST_Viewports, OST_TitleBlocks, OST_SectionBox, OST_Cameras, OST_Elev, OST_ReferencePlanes, 
        OST_MEPSpaceSeparationLines, OST_SpotElevations, OST_GenericModelTags, OST_MultiCategoryTags, OST_PipeInsulations, OST_DuctInsulations,
        OST_LinesHiddenLines, OST_CurveByPointsLines, OST_ProjectInformation, OST_FireAlarmDevices, OST_Cornices,
        // ids that the project's code compares as numbers
        OST_Lines = -2000051, OST_RoomSeparationLines = -2000066, OST_AreaSchemeLines = -2000079, OST_StructuralFraming = -2001320,
        OST_PipeAccessory = -2008055, OST_ProfileFamilies = -2003000, OST_PlumbingFixtures = -2001160,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_FAMILY_NAME = -1001000, ALL_MODEL_MARK, ALL_MODEL_TYPE_MARK, ALL_MODEL_TYPE_NAME, ALL_MODEL_INSTANCE_COMMENTS,
        ALL_MODEL_TYPE_COMMENTS, ALL_MODEL_DESCRIPTION, ALL_MODEL_MODEL, ALL_MODEL_MANUFACTURER, ALL_MODEL_URL, ALL_MODEL_COST,
        BEAM_H_JUSTIFICATION, BEAM_V_JUSTIFICATION, CURVE_ELEM_LENGTH, DATUM_TEXT, ELEM_ROOM_NAME, ELEM_ROOM_NUMBER,
        EXTENTS_BUILDING_HEIGHT, FAMILY_BASE_LEVEL_OFFSET_PARAM, FAMILY_BASE_LEVEL_PARAM, FAMILY_HEIGHT_PARAM, FAMILY_LEVEL_PARAM,
        FAMILY_ROUGH_WIDTH_PARAM, FAMILY_TOP_LEVEL_OFFSET_PARAM, FAMILY_TOP_LEVEL_PARAM, FAMILY_WIDTH_PARAM, FAMILY_WORK_PLANE_BASED,
        FLOOR_ATTR_DEFAULT_THICKNESS_PARAM, FLOOR_HEIGHTABOVELEVEL_PARAM, STAIRS_BASE_OFFSET, STAIRS_TOP_OFFSET, FUNCTION_PARAM, GENERIC_HEIGHT, GENERIC_WIDTH,
        GRID_BOTTOM_BUBBLE_VISIBLE, GRID_BUBBLE_END, GRID_BUBBLE_END_PARAM, GRID_BUBBLE_START, GRID_BUBBLE_START_PARAM,
        GRID_TOP_BUBBLE_VISIBLE, GROUP_LEVEL, HOST_AREA_COMPUTED, INSTANCE_ELEVATION_PARAM, INSTANCE_FREE_HOST_OFFSET_PARAM,
        INSTANCE_GRID_LWEIGHT_PARAM, INSTANCE_HEAD_HEIGHT_PARAM, INSTANCE_SILL_HEIGHT_PARAM, LEVEL_PARAM, MATERIAL_ID_PARAM,
        RBS_CABLETRAY_WIDTH_PARAM, RBS_CONDUIT_DIAMETER_PARAM, RBS_CURVE_DIAMETER_PARAM, RBS_CURVE_HEIGHT_PARAM, RBS_CURVE_WIDTH_PARAM,
        RBS_OFFSET_PARAM, RBS_PIPE_CALCULATED_SIZE, RBS_PIPE_DIAMETER_PARAM, RBS_PIPE_INNER_DIAM_PARAM, RBS_PIPE_OUTER_DIAMETER,
        RBS_PIPING_SYSTEM_TYPE_PARAM, RBS_START_LEVEL_PARAM, RBS_SYSTEM_NAME_PARAM, ROOM_NAME, ROOM_NUMBER, ROOM_AREA, ROOM_LEVEL_ID,
        ROOM_UPPER_LEVEL, ROOM_UPPER_OFFSET, ROOM_LOWER_OFFSET, ROOM_HEIGHT, STRUCTURAL_FLOOR_CORE_THICKNESS, STRUCTURAL_MIRRORED,
        SYMBOL_FAMILY_NAME_PARAM, SYMBOL_NAME_PARAM, TEXT_BACKGROUND, TEXT_BORDER_WIDTH, TEXT_FONT, TEXT_SIZE, TEXT_STYLE_BOLD,
        TEXT_STYLE_ITALIC, TEXT_STYLE_UNDERLINE, TEXT_TAB_SIZE, TEXT_WIDTH_SCALE, VIEWER_CROP_REGION_VISIBLE, PROJECT_BUILDING_NAME, VIEW_UNDERLAY_BOTTOM_ID, VIEW_PHASE, VIEW_NAME,
        WALL_ATTR_WIDTH_PARAM, WALL_BASE_CONSTRAINT, WALL_BASE_OFFSET, WALL_HEIGHT_TYPE, WALL_KEY_REF_PARAM, WALL_STRUCTURAL_SIGNIFICANT,
        WALL_TOP_OFFSET, WALL_USER_HEIGHT_PARAM, ELEM_FAMILY_PARAM, ELEM_TYPE_PARAM, ELEM_FAMILY_AND_TYPE_PARAM, ELEM_CATEGORY_PARAM,
        LEVEL_ELEV, STRUCTURAL_BEAM_END0_ELEVATION, STRUCTURAL_BEAM_END1_ELEVATION, Z_OFFSET_VALUE, INSTANCE_REFERENCE_LEVEL_PARAM,
        SCHEDULE_LEVEL_PARAM, STRUCTURAL_MATERIAL_PARAM, FLOOR_PARAM_IS_STRUCTURAL, HOST_VOLUME_COMPUTED, DOOR_WIDTH, DOOR_HEIGHT,
        WINDOW_WIDTH, WINDOW_HEIGHT, PHASE_CREATED, VIEW_SCALE, PLAN_VIEW_LEVEL, ELEM_PARTITION_PARAM, RBS_CTC_BOTTOM_ELEVATION,
        RBS_CTC_TOP_ELEVATION, DIM_VALUE_LENGTH, DIM_TEXT_PREFIX, DIM_TEXT_SUFFIX, SHEET_NUMBER, SHEET_NAME, RBS_DUCT_SLOPE, RBS_PIPE_SLOPE,
        RBS_SYSTEM_CLASSIFICATION_PARAM, RBS_DUCT_SYSTEM_TYPE_PARAM, RBS_REFERENCE_FREESIZE, SPACE_ASSOC_ROOM_NAME, SPACE_ASSOC_ROOM_NUMBER,
    }
}
