using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace ClassLibrary1.AlmeTo
{
    partial class FailuresPreprocessor : IFailuresPreprocessor
    {
    }
}
