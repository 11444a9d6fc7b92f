using Autodesk.Revit.DB;

/// <summary>
/// 沿轴线布墙时的警告（如墙重叠）不弹出，删去后继续提交
/// </summary>
public class CreateWallByGridFailurePreproccessor : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        foreach (FailureMessageAccessor f in failuresAccessor.GetFailureMessages())
        {
            if (f.GetSeverity() == FailureSeverity.Warning)
            {
                failuresAccessor.DeleteWarning(f);
            }
        }
        return FailureProcessingResult.Continue;
    }
}
