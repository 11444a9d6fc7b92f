/*
 * Deletes every warning raised during a commit so failure processing continues; the stairs edit
 * scope uses it when committing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace ClassLibrary1.AlmeTo
{
    partial class FailuresPreprocessor : IFailuresPreprocessor
    {
        //删除警告，继续提交
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // Only warnings are removed, and errors still go to Revit's usual handling.
            failuresAccessor.DeleteAllWarnings();
            return FailureProcessingResult.Continue;
        }
    }
}
