using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace ClassLibrary1.AlmeTo
{
    partial class StairsExternalEvent : IExternalEventHandler
    {
        private Curve cu = null;

        private UiInteroperateMLData uimlData;

        /// <summary>
        /// The same TwoRunData type that also holds this handler through its StairsExternalEvent
        /// property.
        /// </summary>
        internal TwoRunData TwoRunData { get; set; }

        private CreatMethod creatMethod;
    }
}
