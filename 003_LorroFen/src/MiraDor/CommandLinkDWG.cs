/*
 * Revit external command that lets the user choose a DWG file and imports it into the active view
 * of the current document. Execute calls HttpController.MarkLicUsed first and then hands control
 * to ImportDwg. ImportDwg shows the file dialog and builds the import options. It then finds the
 * open UI view that matches the active view, imports inside one manual transaction, and finally
 * re-applies that UI view's zoom corners.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using DA = Autodesk.Revit.DB.Architecture;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SYVEFEN;


namespace MiraDor
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandLinkDwg : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            HttpController.MarkLicUsed(0xfe);
            return ImportDwg(commandData);
        }

        /// <summary>
        /// 授权检查之后：选DWG文件，导入到当前视图
        /// </summary>
        internal Result ImportDwg(ExternalCommandData commandData)
        {
            Autodesk.Revit.ApplicationServices.Application uiApp = commandData.Application.Application;
            Document doc = commandData.Application.ActiveUIDocument.Document;
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "DWG Files(*.dwg)|*.dwg";
            fileDialog.FilterIndex = 1;
            DialogResult DG = fileDialog.ShowDialog();

            // A Cancel result returns before any transaction is started, so the document is left
            // unchanged.
            if (DG == DialogResult.Cancel)
            {
                return Result.Cancelled;
            }
            string master = fileDialog.FileName;
            // The DWG keeps its own colors, is placed at the model origin, has its units read as
            // centimeters, and is oriented to the active view.
            DWGImportOptions option = new DWGImportOptions();
            option.ColorMode = ImportColorMode.Preserved;
            option.Placement = ImportPlacement.Origin;
            option.Unit = ImportUnit.Centimeter;
            option.OrientToView = true;
            Autodesk.Revit.DB.View view = doc.ActiveView;
            IList<UIView> uiviews = commandData.Application.ActiveUIDocument.GetOpenUIViews();
            UIView activeUIView = null;
            // The open UI view is matched to the active view by element id. If no open view
            // matches, activeUIView stays null and the zoom step at the end is skipped.
            foreach (UIView uiview in uiviews)
            {
                if (uiview.ViewId == view.Id)
                {
                    activeUIView = uiview;
                    break;
                }
            }
            // The command uses TransactionMode.Manual, so Document.Import has to run inside this
            // explicitly started and committed transaction.
            using (Transaction tSet = new Transaction(doc, "importlink"))
            {
                tSet.Start();
                ElementId id;
                doc.Import(master, option, view, out id);
                tSet.Commit();
            }
            if (activeUIView != null)
            {
                // The view's current zoom corners (index 0 and index 1) are fed back into
                // ZoomAndCenterRectangle, so the view is recentered on the area it already showed.
                activeUIView.ZoomAndCenterRectangle(activeUIView.GetZoomCorners()[0], activeUIView.GetZoomCorners()[1]);
            }
            return Result.Succeeded;
        }
    }
}
