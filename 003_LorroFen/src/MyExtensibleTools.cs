/*
 * Stores a formula and the name of a target field on a Revit element through extensible storage,
 * using a schema found or created under a fixed GUID. The schema is cached in a static field that
 * reads and writes share, so after the first successful lookup or creation neither method searches
 * again. Writing replaces the element's earlier entity of this schema, and reading reports whether
 * such an entity exists. The rest of the file holds plain data classes for wall, column, beam,
 * window, door and door-window types, family-name pairs and pipe records.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Windows.Forms;

public class ExtensibleToolsFormula
{
    public static Guid appGuid;
   
    public static Guid _guid = new Guid("C069E61F-DC04-4DC3-872D-7D96482C766E");
    public static Guid _guidRunMark = new Guid("133F21D0-5AA0-49DB-821F-22FCEBEDF55D");


    public static string fieldFormula = "Forumula";
    public static string fieldCalc = "Calc";
    /// <summary>
    /// Null until CheckSchemaExist finds the schema or AddDataToElement builds it; both methods
    /// test this field before anything else.
    /// </summary>
    public static Schema schema = null;


    /// <summary>
    /// Scans the schemas loaded in the session; a match is cached in schema and returned, while a
    /// miss returns null and leaves schema unchanged.
    /// </summary>
    public static Schema CheckSchemaExist(Guid guid)
    {
        IList<Schema> schemaList = Schema.ListSchemas();
       

        foreach (Schema tSch in schemaList)
        {
            if (tSch.GUID.Equals(guid))
            {
                schema = tSch;
                return tSch;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the schema on first use with public read and write access and two string fields, then
    /// sets a new entity on the element. Setting an entity changes the document, so a transaction
    /// must be open, as it is in the schedule command.
    /// </summary>
    public static void AddDataToElement(ElementId id, Document doc, string formula,string calcField)
    {
        Element ele = doc.GetElement(id);
        if (schema == null)
        {
            CheckSchemaExist(_guid);
            if (schema == null)
            {
                SchemaBuilder scBuilder = new SchemaBuilder(_guid);
                scBuilder.SetReadAccessLevel(AccessLevel.Public);
                scBuilder.SetWriteAccessLevel(AccessLevel.Public);
                scBuilder.SetVendorId("DORVEDOR");
                scBuilder.SetSchemaName("Formula");
                scBuilder.SetDocumentation("store the forumula and the result field. for batch update.");
                scBuilder.AddSimpleField(fieldFormula, typeof(string));
                scBuilder.AddSimpleField(fieldCalc, typeof(string));
                schema = scBuilder.Finish();
            }
        }
        Entity ett = new Entity(schema);
        Field fl= schema.GetField(fieldFormula);
        ett.Set<string>(fl, formula);
        Field fl1 = schema.GetField(fieldCalc);
        ett.Set<string>(fl1, calcField);
        ele.SetEntity(ett);
    }


    /// <summary>
    /// Returns false with both outputs set to empty strings when no schema is known or the element
    /// holds no entity of it; a returned entity without a schema means nothing was stored.
    /// </summary>
    public static bool GetDataFromElement(ElementId id, Document doc, out string formula, out string calcField)
    {
        bool flg = false;
        formula = "";
        calcField = "";

        Element ele = doc.GetElement(id);
        if (schema == null)
        {
            CheckSchemaExist(_guid);
        }
        if (schema == null)
        {
            return false;
        }
        else
        {
            Entity ett = ele.GetEntity(schema);
            if (ett.Schema != null)
            {
                formula = ett.Get<string>(schema.GetField(fieldFormula));
                calcField = ett.Get<string>(schema.GetField(fieldCalc));
                flg = true;
            }
            else
            {
                flg = false;
            }
        }
        return flg;
    }
}


/// <summary>
/// Plain data holders with no behavior; each keeps a list index and the ElementId and name of the
/// matching Revit family type.
/// </summary>
public class ImportWallType
{
    public double coreWidth;  //核心层厚度
    public string material;   //修饰层材料
    public int index;   // 对象在列表里面的序号，从0开始
    public ElementId symbol;  // 族类型id
    public string typeName;    //本类型的名称
}

public class ColumnType    
{
    // Revit章节: P72
    public string shape;  //非标准柱的截面的形状
    public int index;    //对象在列表里面的序号，从0开始
    public double width;  //如果是标准的矩形柱、长方形柱、圆柱，这时候是有宽度的
    public double depth;  //深度
    public string material;   //柱的材料
    public string sectionVertex;  

    public string name;  //如果是标准的矩形柱,那么用名称
    public Autodesk.Revit.DB.ElementId symbol;   //对应Revit里面的族类型,使用symbol里面的字度
    public string typeName;    //对应Revit里面的族类型，名称
    public string colName ;  //Revit里面的族，名称
}


/// <summary>
/// 梁类型
/// </summary>
public class BeamType
{
    public int index;  //对象在列表里面的序号，用于选择快速查找
    public string shape;  // 标准梁截面的形状
    public string label;   //梁标记
    public double width;  // 宽度
    public double height1;    // 高度（左侧、最简单梁的高度）
    public double height2;   //右侧高度，最简单的梁时，此项无值
    public Autodesk.Revit.DB.ElementId symbol;  //本梁对应的Revit族类型
    public string typeName;  //本梁对应的Revit族类型名
}

/// <summary>
/// 窗类型，注意和窗洞要区别开
/// </summary>
public class WindowType
{
    public int index; //对象在列表里面的序号，用于选择快速查找
    public double width;  //宽度
    public double height;  //高度
    public string label;  //标准
    public double sill; //窗台高
    public Autodesk.Revit.DB.ElementId symbol;  //本窗在Revit里面的族类型
    public string typeName; //本窗在Revit里面的族类型名
}
public class DoorType
{
    public int index; //对象在列表里面的序号，用于选择快速查找
    public double width; //宽度
    public double height; //高度
    public string label;   //标记
    public Autodesk.Revit.DB.ElementId symbol;  //门在Revit里面的族类型
    public string typeName;   //门在Revit里面的族类型名
    public string type;  //类型名，次参数目前无用
}
/// <summary>
/// 门嵌齿类型
/// </summary>
public class DoorWindowType
{
    public int index;   //对象在列表里面的序号，用于选择快速查找
    public double dwidth;   //门的宽度
    public double dheight;  //门的高度
    public double WindowWidth;  //窗的宽度
    public double wheight;  //窗的高度
    public string label;  //标记
    public Autodesk.Revit.DB.ElementId symbol; //门嵌齿在Revit里面的族类型
    public string typeName; //门嵌窗在Revit里面的族类型名
}

/// <summary>
/// 这是给Revit族用的，用不到data.xml
/// </summary>
public class FamilyNameMatch
{
    public Family Family;   //族名
    public string name;  //名称
}
/// <summary>
/// 对应房建工具sethvac.exe里面的struct PLPipe,在得到给房建交互的程序里面使用
/// </summary>
public class PLPipe
{
    public int index;   //序号，从0开始
    public Autodesk.Revit.DB.XYZ StartPoint; //始点
    public Autodesk.Revit.DB.XYZ EndPoint; // 终点
    public int  Size;  //管道直径，在此系统使用
    public int PI;  //管道所在层(0-9)
    public Autodesk.Revit.DB.XYZ PLHeadPt; //管道句柄点
    public int SCount; //支管个数(小于等于8)
    public int SegmentIndex1;   //支管1层(-1为管道主体层)
    public int SegmentIndex2;  //支管2层(0-9)
    public int SegmentIndex3;   //支管3(为-1表示与3D炮同层和0-9)
    public int HT; //管道类型(0为新建单管，1为碰撞单管，2为碰撞单支管，3为碰撞多支管,说明由管道布置工具创建，对于电气管线类型说明:((type) & 0x3f)须统一加0x3f，请参考 PFU_Pipe_Arising 的 m_dwMark 赋值)
    public Autodesk.Revit.DB.XYZ HeadPoint;   //管道方向

    public bool Created;   // 在Revit里面建立的
    public Autodesk.Revit.DB.ElementId PipeId;   // 在Revit里面建立的管道的ElementId
}
