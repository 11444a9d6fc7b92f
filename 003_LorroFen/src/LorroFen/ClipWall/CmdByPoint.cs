/*
 * Revit command that cuts a wall at a point the user clicks on it. In a 3D view it asks for a
 * point on an element, restricted by PtInWallSelectionFilter. It takes the wall that owns that
 * reference and the clicked point, then runs ClipWallByPoint in a transaction. A failure anywhere
 * in picking or cutting returns Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using LorroFen.ClipWall.ClipWallTool;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using LorroFen.ClipWall.SelectionFilter;

namespace LorroFen.ClipWall
{
    //声明命令执行模式
    [TransactionAttribute(TransactionMode.Manual)]
    //声明Revit外部端口方法
    class CmdByPoint:IExternalCommand
    {
        Document doc = null;
        Autodesk.Revit.ApplicationServices.Application app = null;
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData,ref string message,ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            doc = uiDoc.Document;
            app = uiApp.Application;
            if(false==(doc.ActiveView is Autodesk.Revit.DB.View3D))
            {
                return Autodesk.Revit.UI.Result.Failed;
            }
            //1.prompt Select a point on a wall
            try
            {
                var pointRef = uiDoc.Selection.PickObject(
                    Autodesk.Revit.UI.Selection.ObjectType.PointOnElement,
                    new PtInWallSelectionFilter(doc)
                    );
                if (pointRef == null) return Autodesk.Revit.UI.Result.Failed;
                Wall wall = doc.GetElement(pointRef.ElementId) as Wall;
                // GlobalPoint is already in model coordinates and internal units, so no conversion
                // is applied.
                XYZ pt = pointRef.GlobalPoint;
                using (Transaction ts = new Transaction(doc, "开始墙剪切"))
                {
                    ts.Start();
                    new ClipWallTool.ClipWallByPoint(wall, pt).ExecuteCmd();
                    ts.Commit();
                }
            }
            catch
            {
                return Autodesk.Revit.UI.Result.Failed;
            }
            // Reached only after the transaction has committed, since every exception path returns
            // Failed first.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
