using Autodesk.Revit.DB;
using System.Collections.Generic;

/// <summary>
/// Failure preprocessor that deletes the elements named in each duplicate-value failure. It returns
/// Continue so the transaction goes on without them, and leaves other failures untouched.
/// </summary>
public class CreatebeamByGridFailurePreproccessor : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        
        IList<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages();

        foreach (FailureMessageAccessor f in failures)
        {
            FailureDefinitionId id = f.GetFailureDefinitionId();

            if (id == BuiltInFailures.GeneralFailures.DuplicateValue)
            {
                // The ids are copied into a new list because DeleteElements takes an IList.
                IList<ElementId> ids = new List<ElementId>(f.GetFailingElementIds());
                failuresAccessor.DeleteElements(ids);
            }
        }

        return FailureProcessingResult.Continue;
    }
    public CreatebeamByGridFailurePreproccessor()
    {
    }
}
