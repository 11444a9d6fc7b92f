// Stand-in for the DWG block reader (not it): no served package reads DWG files, so the reader finds no block inserts, and a
// block record's box is the point where it is inserted.
using System.Text;
using System.Xml.Linq;
using Autodesk.Revit.DB;

/// <summary>Reads the block inserts of a DWG file as ReadCADBlocks/AllBlocks/Block elements.</summary>
public class CGLSReaderWrap
{
    readonly string m_path;

    public CGLSReaderWrap(string path) { m_path = path; }

    /// <summary>The encoding of the drawing's texts.</summary>
    public Encoding CadFileEncoding => Encoding.UTF8;

    /// <summary>The block inserts of the drawing: none, as the stand-in reads no DWG.</summary>
    public XDocument GetInsertCADBlock()
    {
        return new XDocument(new XElement("ReadCADBlocks", new XAttribute("File", m_path), new XElement("AllBlocks")));
    }
}

/// <summary>One block insert read from the drawing (AutoCAD coordinates).</summary>
public class CADBlockEntity
{
    public string m_BlockName;
    public XYZ m_InsPt;
    public double CadRotation;
    public string categoryname;
    public string widthScale;
    public string text;
    public string m_LayerName;

    public CADBlockEntity(string name, XYZ insPt, double rotation, double scaleX, double scaleY)
    {
        m_BlockName = name;
        m_InsPt = insPt;
        CadRotation = rotation;
    }

    /// <summary>The extents of the block: the insert point, as the stand-in has no block geometry.</summary>
    public BoundingBoxXYZ GetBoundingBox()
    {
        return new BoundingBoxXYZ { Min = m_InsPt, Max = m_InsPt };
    }

    public XYZ GetAutoCADBoundingBoxMinPoint(BoundingBoxXYZ box) { return box.Min; }
    public XYZ GetAutoCADBoundingBoxMaxPoint(BoundingBoxXYZ box) { return box.Max; }
}

/// <summary>One picked block of a linked drawing, with its box in AutoCAD coordinates.</summary>
public class CADBlockInfo
{
    public string m_BlockName;
    public XYZ m_InsPt;
    public BoundingBoxXYZ m_Box;
    public double m_Angle;
    public string m_LayerName;
    public Document m_Doc;
    public string m_widthscale;
    public double m_scalex;
    public double m_scaley;

    public CADBlockInfo(string name, XYZ insPt, BoundingBoxXYZ box, double angle, string layerName, Document doc)
    {
        m_BlockName = name;
        m_InsPt = insPt;
        m_Box = box;
        m_Angle = angle;
        m_LayerName = layerName;
        m_Doc = doc;
    }
}
