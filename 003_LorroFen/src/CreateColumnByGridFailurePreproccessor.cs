/*
 * Failure preprocessor that deletes the elements named in every duplicate-value failure. It
 * subtracts the number deleted from the static cmd404.ColumnNum and returns Continue so the
 * transaction goes on.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

public class CreateColumnByGridFailurePreproccessor : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {

        IList<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages();
        int deleteCount = 0;

        foreach (FailureMessageAccessor f in failures)
        {
            FailureDefinitionId id = f.GetFailureDefinitionId();

            if (id == BuiltInFailures.GeneralFailures.DuplicateValue)
            {
                // deleteCount adds the failing ids of each duplicate message. For example, two
                // messages naming one element each subtract 2.
                IList<ElementId> ids = new List<ElementId>(f.GetFailingElementIds());
                failuresAccessor.DeleteElements(ids);
                deleteCount += ids.Count;
            }
        }

        //计数
        cmd404.ColumnNum -= deleteCount;
        return FailureProcessingResult.Continue;
    }
    public CreateColumnByGridFailurePreproccessor()
    {
    }
}
