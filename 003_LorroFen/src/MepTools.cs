using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// 管道的一个连接点：在这一点相接的管道
/// </summary>
public class PipeJoint
{
    public List<Pipe> pipeList = new List<Pipe>();
}

/// <summary>
/// 管线工具
/// </summary>
public class MEPTools
{
    /// <summary>
    /// 管道在该点（相距不到 0.01 英尺）的连接件，没有则返回 null
    /// </summary>
    public static Connector FindPipeConnector(Pipe pipe, XYZ point)
    {
        return pipe.ConnectorManager.Connectors.FirstOrDefault(c => c.Origin.DistanceTo(point) < 0.01);
    }
}

/// <summary>
/// 只能选模型线
/// </summary>
public class ModelLineFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        return elem is ModelCurve;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return false;
    }
}
