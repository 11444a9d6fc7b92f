/*
 * Revit command that divides a picked wall into a typed number of pieces. After it confirms a 3D
 * view and reads the count from NumInputeFrm, it lets the user pick any wall. It builds a 6000 mm
 * line along the wall's location line, running from 3000 mm before its origin to 3000 mm after it,
 * and passes the wall, line and count to ClipWallByNumber inside one transaction. Unlike the
 * distance-based commands, it asks for no edge.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using LorroFen.ClipWall.ClipWallTool;
using LorroFen.ClipWall.SelectionFilter;
using System.Windows.Forms;

namespace LorroFen.ClipWall
{
    //声明命令执行模式
    [TransactionAttribute(TransactionMode.Manual)]
    //声明Revit外部端口方法
    class CmdByNumber:IExternalCommand
    {
        Document doc = null;
        Autodesk.Revit.ApplicationServices.Application app = null;
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData,ref string message,ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            doc = uiDoc.Document;
            app = uiApp.Application;
            if (false == (doc.ActiveView is Autodesk.Revit.DB.View3D))
            {
                return Autodesk.Revit.UI.Result.Failed;
            }
            //1.prompt Select a wall
            var c = new NumInputeFrm();
            if (DialogResult.OK != c.ShowDialog())
                return Autodesk.Revit.UI.Result.Failed;

            // The count is passed on as typed; zero or negative values reach ClipWallByNumber
            // unchanged.
            int num = c.ClipNum;
            try
            {
                var wallEle = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
                    new WallSelectionFilter()
                    ); ;
                Wall wall = doc.GetElement(wallEle.ElementId) as Wall;
                // A curved wall makes this cast null, so the next line throws and the catch
                // returns Failed.
                Line baseLine = (wall.Location as LocationCurve).Curve as Line;
                XYZ start = baseLine.Origin - baseLine.Direction * ( 3000 / 304.8);
                XYZ end = baseLine.Origin + baseLine.Direction * ( 3000 / 304.8);
                using (Transaction ts = new Transaction(doc,"墙体剪切"))
                {
                    ts.Start();
                    new ClipWallTool.ClipWallByNumber(wall, Line.CreateBound(start, end), num).ExecuteCmd();
                    ts.Commit();
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
            }
            catch
            {
                return Autodesk.Revit.UI.Result.Failed;
            }

        }

    }
}
