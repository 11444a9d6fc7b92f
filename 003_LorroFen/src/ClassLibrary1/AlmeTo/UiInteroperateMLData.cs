/*
 * Bundles Revit application and document handles with the state for one UI interaction: an
 * external event, a document-changed callback, element ids, a line, a CreatMethod value and the
 * two-run dialog. The handle properties are read-only and return their private fields, while the
 * rest can be set from outside.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using Autodesk.Revit.DB.Events;
using System.Collections.Generic;

namespace ClassLibrary1.AlmeTo
{
    public class UiInteroperateMLData
    {
        private ExternalCommandData commandData;

        private UIApplication uiApp;

        private Autodesk.Revit.ApplicationServices.Application app;

        private UIDocument uiDoc;

        private Document doc;

        public UIApplication UiApp
        {
            get
            {
                return uiApp;
            }
        }

        public Autodesk.Revit.ApplicationServices.Application App
        {
            get
            {
                return app;
            }
        }

        public UIDocument UiDoc
        {
            get
            {
                return uiDoc;
            }
        }

        public Document Doc
        {
            get
            {
                return doc;
            }
        }

        /// <summary>
        /// Raising this event runs its handler in Revit's API context.
        /// </summary>
        public ExternalEvent ExternalEvent { get; set; }

        /// <summary>
        /// Callback with the same signature as Revit's DocumentChanged handler, taking a sender and
        /// DocumentChangedEventArgs.
        /// </summary>
        public Action<object, DocumentChangedEventArgs> DocumentChange { get; set; }

        public List<ElementId> ElemIds { get; set; }

        public Line Line { get; set; }

        public CreatMethod CreatMethod { get; set; }

        public FormTwoRun FormTwoRun { get; set; }
    }
}
