using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// 梁的编辑
/// </summary>
public class BeamTools
{
    /// <summary>
    /// 在 pt（投影到梁线上）处把梁打断：原梁保留起点一段，返回复制出的终点一段
    /// </summary>
    public static FamilyInstance SplitBeam(Document doc, FamilyInstance beam, XYZ pt)
    {
        LocationCurve lc = beam.Location as LocationCurve;
        Curve curve = lc.Curve;
        double at = curve.Project(pt).Parameter;
        FamilyInstance copy = doc.GetElement(ElementTransformUtils.CopyElement(doc, beam.Id, XYZ.Zero).First()) as FamilyInstance;
        Curve first = curve.Clone();
        first.MakeBound(curve.GetEndParameter(0), at);
        Curve second = curve.Clone();
        second.MakeBound(at, curve.GetEndParameter(1));
        lc.Curve = first;
        (copy.Location as LocationCurve).Curve = second;
        return copy;
    }
}

/// <summary>
/// 按轴线布柱的计数
/// </summary>
public class cmd404
{
    public static int ColumnNum;
}

/// <summary>
/// 删除事务中的警告，让事务照常提交
/// </summary>
public class DeleteWarningMsg : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        foreach (FailureMessageAccessor message in failuresAccessor.GetFailureMessages(FailureSeverity.Warning))
        {
            failuresAccessor.DeleteWarning(message);
        }
        return FailureProcessingResult.Continue;
    }
}
