/*
 * Lets the user create a floor from a dialog: Execute gathers the document's wall types, floor
 * types and levels, and passes their names and elevations to FormFaceGenElement. If the dialog
 * ends with OK, the indices it returns pick the matching elements back out of those lists, and
 * FaceGenElement builds the floor on the chosen level. RevitWindow gives a reusable way to wrap
 * Revit's main window handle as a dialog owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace BRABETRA
{
    using FaceGenElement = GarvoRix.FaceGenElement;

    /// <summary>
    /// In manual transaction mode Revit opens no transaction around Execute for this command.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [Regeneration(RegenerationOption.Manual)]
    public class FaceGenElementCmd : IExternalCommand
    {  

        #region IExternalCommand 成员

        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            ElementCategoryFilter floorFilter = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
            ElementCategoryFilter wallFilter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);

            // Each list keeps its collector order, and the form receives names and elevations in
            // that same order, so the indices it returns map straight back into these lists.
            List<WallType> wallTypes = new FilteredElementCollector(doc).WherePasses(wallFilter).OfClass(typeof(WallType)).Cast<WallType>().ToList();
            List<FloorType> floorTypes = new FilteredElementCollector(doc).WherePasses(floorFilter).OfClass(typeof(FloorType)).Cast<FloorType>().ToList();
            List<Level> levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().ToList<Level>();

            WindowHandle _RvtWin = new WindowHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
            FormFaceGenElement form = new FormFaceGenElement(wallTypes.Select(wl => wl.Name).ToList(), floorTypes.Select(fl => fl.Name).ToList(), levels.Select(lv => lv.Elevation).ToList());

            form.ShowDialog(_RvtWin);
            // Any result other than OK, such as closing the window, returns Cancelled before the
            // model is touched.
            if (form.DialogResult != System.Windows.Forms.DialogResult.OK) return Result.Cancelled;

            WallType wallType = wallTypes[form.wallTypeIndex];
            FloorType floorType = floorTypes[form.floorTypeIndex];
            Level level = levels[form.LevelIndex];

            //创建楼板，标注详图编号
            FaceGenElement faceGen = new FaceGenElement();
            // The form's edge index is passed as its decimal text, so index 2 becomes "2".
            faceGen.GenRcFloorElement(doc, floorType, level,"楼板", form.floorEdgeIndex.ToString(), 13);

            return Result.Succeeded;
        }

        #endregion
    }


   public class RevitWindow  
    {
        /// <summary>
        /// Execute builds this same wrapper inline rather than calling this method.
        /// </summary>
        public static WindowHandle GetRevitMainWindow()
        {
            IntPtr mainHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            WindowHandle _RevitWin = new WindowHandle(mainHandle);
            return _RevitWin;
        }
    }
}
