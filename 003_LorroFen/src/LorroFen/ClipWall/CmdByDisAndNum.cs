/*
 * Revit command that cuts a picked wall into pieces spaced by a typed distance, with a typed piece
 * count, starting from a picked edge. Execute checks for a 3D view, reads the length and count
 * from DisAndNumInputeFrm, has the user pick a wall and then a vertical wall edge or a rebar edge,
 * and hands these to ClipWallByDisAndNum inside a single transaction. Any exception, including a
 * cancelled pick, is caught and reported as Failed, and the uncommitted transaction is rolled back
 * when it is disposed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using System.Windows.Forms;
using LorroFen.ClipWall.SelectionFilter;

namespace LorroFen.ClipWall
{
    //声明命令执行模式
    [TransactionAttribute(TransactionMode.Manual)]
    //声明Revit外部端口方法
    public class CmdByDisAndNum : IExternalCommand
    {
        Document doc = null;
        Autodesk.Revit.ApplicationServices.Application app = null;
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, ElementSet elements)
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
            var c = new DisAndNumInputeFrm();
            if(DialogResult.OK!= c.ShowDialog())
                return Autodesk.Revit.UI.Result.Failed;

            double dis = c.Length;
            // 304.8 is millimetres per foot, so a typed 600 becomes about 1.97 internal feet.
            dis = dis / 304.8;
            int num = c.Number;
            try
            {
                var wallEle = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
                    new WallSelectionFilter()
                    ); ;
                Wall wall = doc.GetElement(wallEle.ElementId) as Wall;
                // Only a straight location line survives this cast; for a curved wall baseLine is
                // null, and a later use throws into the catch.
                Line baseLine = (wall.Location as LocationCurve).Curve as Line;
                var edgeRef = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Edge,
                    new VertEdgeInWallSelectionFilter(doc, wall));
                if (edgeRef == null) return Autodesk.Revit.UI.Result.Failed;
                // An edge picked on a rebar is read from the rebar's own geometry, any other from
                // the wall's.
                Line startEdge = doc.GetElement(edgeRef) is Rebar
                    ? (doc.GetElement(edgeRef)
                    .GetGeometryObjectFromReference(edgeRef) as Edge)?.AsCurve() as Line
                    : (wall.GetGeometryObjectFromReference(edgeRef) as Edge)?.AsCurve() as Line;

                // The cutting line reaches 3000 mm (about 9.84 ft) to each side of the location
                // line's origin, whatever the wall's own length.
                XYZ start = baseLine.Origin - baseLine.Direction * ( 3000 / 304.8);
                XYZ end = baseLine.Origin + baseLine.Direction * ( 3000 / 304.8);
                using (Transaction ts = new Transaction(doc, "墙体剪切"))
                {
                    ts.Start();
                    new ClipWallTool.ClipWallByDisAndNum(wall, Line.CreateBound(start, end), startEdge, dis,num).ExecuteCmd();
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
