/*
 * Renames columns, walls, beams and floors after the grid crossing each one sits at, and stores
 * the new name in shared text parameters. ReName_parameter carries the configured prefixes and
 * suffixes and the elements chosen in Choose_element, either as picked ids (Choose_state 0) or as
 * an element list (Choose_state 1). ReName turns that choice into elements and splits the grids
 * among them into all-digit names and other names. Get_interGridList crosses the two groups and
 * names each crossing by joining the two grid names. The per-kind renamers find the crossing
 * nearest a reference point on each element, then build and write the name through Get_NewName and
 * Set_ShareParameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;

namespace Component_ReName
{
   /// <summary>
   /// Static helpers with no fields of their own; data passes between them through arguments and
   /// the ReName_parameter instance.
   /// </summary>
   class ReName_method
    {
        /// <summary>
        /// Turns the user's choice into elements, splits the Grid elements among them by name, and
        /// crosses them into named crossings. Elements that are not grids are ignored at this
        /// stage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReName(UIApplication uiapp,ReName_parameter parameter)
        {
            Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;
            Document doc = uiapp.ActiveUIDocument.Document;
            IElementPick iep = new IElementPick(parameter.Pick_ID);
             
            List<Element> list = null;

            // State 0 reads the ids in Pick_ID. A null Pick_ID in that state leaves list null, and
            // the method returns below.
            if (parameter.Choose_state == 0 && parameter.Pick_ID != null)
            {
                // A result of 1 from CALSATIAProgram.DocGroup stops the run before any element is
                // read.
                int i_Check = CALSATIAProgram.DocGroup(parameter.uiapp);
                if (i_Check == 1)
                { return; }

                // Each id is looked up in the active document and collected in an ElementSet
                // before becoming a list.
                ElementSet elst = new ElementSet();
                foreach (int id in parameter.Pick_ID)
                {
                    Element ele = doc.GetElement(new ElementId(id));
                    elst.Insert(ele);
                }
                list = elst.Cast<Element>().ToList();
            }

            // State 1 reuses the list object that Choose_element already filtered by category.
            if (parameter.Choose_state == 1)
            {
                list = parameter.elementList;
            }

            // Any other Choose_state, or state 0 without ids, ends here with nothing done.
            if (list == null)
            {
                return;
            }

            List<Grid> GridNumList = new List<Grid>();
            List<Grid> GridEngList = new List<Grid>();
            foreach (Element e in list)
            {
                Grid grid = e as Grid;
                if (grid != null)
                {
                    // A grid whose name is all ASCII digits, such as "12", counts as numbered;
                    // names such as "A", "1a" or "1-1" go to the other list.
                    if (IsNumeric(e.Name, out int num))
                    {
                        GridNumList.Add(grid);
                    }
                    else
                    {
                       GridEngList.Add(grid);
                    }
                }
            }

            // Get_interGridList removes every grid from GridNumList as it works, so that list is
            // empty after this call returns.
            List<inter_Grid> inter_GridList = Get_interGridList(GridNumList, GridEngList);


            //数字倒序排序
            GridNumList.Sort((a,b)=> { return b.Name.CompareTo(a.Name);});

            //字母正序
            GridEngList.Sort((a,b) => { return a.Name.CompareTo(b.Name); });
        }


        /// <summary>
        /// 获取矩形外轮廓左上角点
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ Get_LUPoint(Element e)
        {

            // Returns a vertex of the first planar face that has no other vertex to its left
            // (smaller X) and none above it (larger Y). For a rectangle with corners (0,0),
            // (10,0), (0,5) and (10,5), (0,5) passes, while (0,0) fails because (0,5) lies higher.
            // A diamond such as (0,1), (1,0), (0,-1), (-1,0) has no vertex that passes both tests
            // and gives null.
            XYZ returnXyz = null;
            Face f1 = null;
            bool Numf1 = false;
            Options op = new Options();
            op.ComputeReferences = true;
            op.IncludeNonVisibleObjects = false;
            GeometryElement geomElemnet = e.get_Geometry(op);
            IEnumerator<GeometryObject> geometryEnumerator = geomElemnet.GetEnumerator();
            while (geometryEnumerator.MoveNext())
            {
                GeometryObject geometryObject = geometryEnumerator.Current;
                if (geometryObject is Solid)
                {
                    Solid geometrySolid = geometryObject as Solid;
                    FaceArray faceArray = geometrySolid.Faces;
                    foreach (Face face in faceArray)
                    {
                        // Numf1 is set once and never cleared, so f1 stays the first planar face
                        // found across all solids, and later solids repeat the search on that same
                        // face.
                        if (Numf1)
                        {
                            continue;
                        }

                        if (!(face is PlanarFace))
                        {
                            continue;
                        }

                        f1 = face;
                        Numf1 = true;
                    }
                    // Triangulate gives the face's mesh vertices, and the two nested scans below
                    // compare every vertex with every other one.
                    Mesh mesh = (f1 as PlanarFace).Triangulate();
                    IList<XYZ> pointsList = mesh.Vertices;
                    for (int i = 0; i < pointsList.Count; i++)
                    {
                        bool CheckFlag1 = true;
                        for (int j = 0; j < pointsList.Count; j++)
                        {
                            if (j == i)
                            {
                                continue;
                            }
                            // The strict comparison lets vertices with equal X pass, so both left
                            // corners of a rectangle survive this first test.
                            if (pointsList[j].X < pointsList[i].X)
                            {
                                CheckFlag1 = false;
                                break;
                            }
                        }

                        if (CheckFlag1 == false)
                        {
                            continue;
                        }

                        bool CheckFlag2 = true;
                        for (int j = 0; j < pointsList.Count; j++)
                        {
                            if (j == i)
                            {
                                continue;
                            }
                            // Among the vertices that passed the X test, the first in mesh order
                            // with nothing above it is returned.
                            if (pointsList[j].Y > pointsList[i].Y)
                            {
                                CheckFlag2 = false;
                                break;
                            }
                        }

                        if (CheckFlag2 == false)
                        {
                            continue;
                        }

                        returnXyz = pointsList[i];
                        break;

                    }


                }

                if (returnXyz == null)
                {
                    continue;
                }
            }
            return returnXyz;
        }


        /// <summary>
        /// 判断一个字符串是否为合法数字(指整数)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsNumeric(string str,out int num)
        {
            // num is -1 whenever the method returns false. Only bytes 48 to 57, the digits 0 to 9,
            // pass, so "0012" gives true with 12, while "-3", "1.5" and " 7" give false.
            // ASCIIEncoding turns each non-ASCII character into '?', which also fails.
            num = -1;
            if (str == null || str.Length == 0)    //验证这个参数是否为空
                return false;                           //是，就返回False

           
            ASCIIEncoding ascii = new ASCIIEncoding();//new ASCIIEncoding 的实例
            byte[] bytestr = ascii.GetBytes(str);         //把string类型的参数保存到数组里

            foreach (byte c in bytestr)                   //遍历这个数组里的内容
            {
                if (c < 48 || c > 57)                          //判断是否为数字
                {
                    return false;                              //不是，就返回False
                  
                }
            }

            // A digit string beyond int.MaxValue, such as "99999999999", passes the byte test and
            // makes int.Parse throw OverflowException.
            num = int.Parse(str);
          
            return true;                                //到这里就返回true
        }

        /// <summary>
        /// 判断点与轴网关系
        /// </summary>
        /// <param name="GridNumList"></param>
        /// <param name="GridEngList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<inter_Grid> Get_interGridList(List<Grid> GridNumList,List<Grid> GridEngList)
        {
            // Takes the first numbered grid, intersects its curve with every other grid, and then
            // removes it; this repeats until the caller's list is empty. Each pair that Intersect
            // reports as Overlap gives one record at the first intersection point, named
            // numbered-then-other, so grids "3" and "B" give "3B". Pairs that never meet, such as
            // parallel grids, add nothing. Records follow numbered-grid order, then other-grid
            // order.
            List<inter_Grid> returninter_GridList = new List<inter_Grid>();

            while (GridNumList.Count > 0)
            {
                Grid num_grid = GridNumList[0];
                foreach (Grid eng_grid in GridEngList)
                {
                
                    IntersectionResultArray resultArray1 = new IntersectionResultArray();
                    SetComparisonResult result1 = (num_grid.Curve as Curve).Intersect(eng_grid.Curve as Curve, out resultArray1);
                    if (result1 == SetComparisonResult.Overlap)
                    {
                        XYZ p1 = resultArray1.get_Item(0).XYZPoint;
                        inter_Grid item = new inter_Grid(p1, num_grid.Name + eng_grid.Name, num_grid, eng_grid);
                        returninter_GridList.Add(item);          
                    }
                    else
                    {
                        continue;
                    }

                }

                // Remove takes out the first occurrence, which is index 0, so each pass shortens
                // the list by one and the loop ends.
                GridNumList.Remove(num_grid);
            }
            return returninter_GridList;
        
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static inter_Grid Get_NearinterGrid(List<inter_Grid> inter_GridList,XYZ point)
        {
            // Keeps crossings whose distance to point lies within 1 ft of the smallest distance
            // and that pass the angle test; when several qualify, the last in list order wins. For
            // example, crossings 5 ft and 5.6 ft away both pass the distance test, while one 7 ft
            // away does not. An empty list, or no crossing that passes both tests, gives null.
            XYZ p = point;
            // dis1 starts at 999 ft, so when every crossing is farther than that, only crossings
            // between 998 and 1000 ft away can pass the distance test.
            double dis1 = 999, dis2,dis3;
            foreach (inter_Grid inter_grid in inter_GridList)
            {
                dis1 = Math.Min(dis1, p.DistanceTo(inter_grid.point));
              
            }
            inter_Grid returninter_Grid = null;

            foreach (inter_Grid inter_grid in inter_GridList)
            {
                 
                dis2 = Math.Abs(p.DistanceTo(inter_grid.point) - dis1);
                // The angle between the numeric grid's direction and the vector from crossing to
                // point must lie between 45° and 135°, unless the point is on the crossing. The cast requires straight numeric grids.
                dis3 = p.IsAlmostEqualTo(inter_grid.point) ? 0 : Math.Abs((inter_grid.NumGrid.Curve as Line).Direction.Normalize().AngleTo((p - inter_grid.point).Normalize())-Math.PI/2);
                // With the numbered grid along Y, a point 2 ft along X from the crossing makes a
                // 90° angle and gives dis3 0, so it passes. A point 2 ft along Y makes 0°, gives
                // dis3 π/2, and fails.
                if (dis2<1&&dis3 < Math.PI / 4)
                {
                    returninter_Grid = inter_grid;
                }

            }
            return returninter_Grid;
        }
       



        /// <summary>
        /// 判断轴网交点属于第几名
        /// </summary>
        /// <param name="GridList"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Grid Get_NearGrid(List<Grid> GridList, XYZ point)
        {
            // Measures from the point to each grid line's Origin, not to the nearest point on the
            // grid, and expects straight grids. Among grids within 1e-6 ft of the smallest
            // distance, the last in list order is returned. If every grid is more than 999 ft away
            // the result is null. An empty list makes First() throw InvalidOperationException.
            double mindis = 999;
            foreach (Grid grid in GridList)
            {
                mindis = Math.Min(mindis, point.DistanceTo(((grid.Curve as Line).Origin)));
                
            }
            Curve curve = GridList.First().Curve;
            Grid returngrid = null;
            foreach (Grid grid in GridList)
            {
                if(Math.Abs(mindis- point.DistanceTo(((grid.Curve as Line).Origin)))<0.000001)
                {
                    returngrid = grid;
                }
                
            }
            return returngrid;
        }
        /// <summary>
        /// 按照点在轴网的哪个区域确定视图
        /// 1.东南区域2.西南区域3.西北区域4.东北区域
        /// </summary>
        /// <param name="NLine">数字轴网</param>
        /// <param name="ELine">字母轴网</param>
        /// <param name="line">构件定位线</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int Get_direction(Line NLine,Line ELine,Line line)
        {
            // Returns 0 unless the two grids are perpendicular within 1e-5 rad. If the element
            // line makes equal angles with both grid directions, the result is 4 when the line
            // runs opposite the numbered grid and 2 otherwise; if the angles differ, it is 3 when
            // opposite and 1 otherwise. With the numbered grid along (1,0,0) and the other along
            // (0,1,0), a line along (-1,0,0) gives 3, one along (1,0,0) or (0,1,0) gives 1, and
            // one along (1,1,0) gives 2.
            XYZ X1 = NLine.Direction.Normalize();
            XYZ Y1 = ELine.Direction.Normalize();
            bool CheckFlag1 = Math.Abs(X1.AngleTo(Y1) - Math.PI / 2) < 0.00001;
            bool CheckFlag2 = Math.Abs(Math.Abs(X1.AngleTo(line.Direction.Normalize())) - Y1.AngleTo(line.Direction.Normalize())) < 0.00001;
            int num = 0;
            if (CheckFlag1)
            {
                if (CheckFlag2)
                {
                    num = Math.Abs(X1.AngleTo(line.Direction.Normalize()) - Math.PI) < 0.0000001 ? 4 : 2;
                     
                }
                else
                {
                    num = Math.Abs(X1.AngleTo(line.Direction.Normalize()) - Math.PI) < 0.0000001 ? 3 : 1;
                }        

            }
            return num;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Get_NewName(string name, string Level, string OldName, string prefix, ReName_parameter parameter)
        {
            // prefix is the calling kind's (Col_Q, Wall_Q, Beam_Q or Floor_Q), the one its skip
            // test looks for. When it is all digits it is added as a number, so "100" and name "3"
            // give "103", provided name is all digits too. Otherwise
            // it is a prefix, so "KZ" and "3B" give "KZ3B".
            string returnname; 
            int Num = 0;
            if (IsNumeric(prefix, out Num) && IsNumeric(name, out int NameNum))
            {
                returnname = (Num + NameNum).ToString();
            }
            else
            {
                returnname = prefix + name;
            }

            // Level is joined with a hyphen only when it is non-empty; a null Level throws here.
            if (Level.Length > 0)
            {
                returnname += "-" + Level;
            }


            // The suffix test always uses the column suffix field, whichever element kind called.
            // For example, prefix "KZ", name "3B", Level "L2" and OldName "Old" give "KZ3B-L2-Old".
            if (OldName.Length > 0)
            {
                 // When OldName contains the column suffix, the old name is dropped and replaced
                 // by that suffix plus "号柱". Otherwise the whole old name follows a hyphen.
                 if (OldName.Contains(parameter.Col_H))
                {
                    returnname += "-" + parameter.Col_H + "号柱";
                }
                else
                {
                    returnname += "-" + OldName;
                }


            }
            return returnname;
        



        }
        /// <summary>
        /// 增加共享参数
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="e"></param>
        /// <param name="ParameterName"></param>
        /// <param name="NewName"></param>
        /// <param name="ElementCategory"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Set_ShareParameter(UIApplication uiapp, Element e,string ParameterName, string NewName, BuiltInCategory ElementCategory)
        {
            // Each call binds a shared text parameter named ParameterName to one category and
            // writes NewName into it on e, all inside its own transaction. It must therefore not
            // be called while another transaction on doc is open. The file at filepath is created
            // empty if missing and becomes the application's shared parameter file, and that
            // setting stays after the call. Any exception inside the try is swallowed and the
            // transaction is still committed, so steps finished before the failure are kept.
            Document doc = uiapp.ActiveUIDocument.Document;
            string filepath = @"D:\RevitProgram(2)\UniversalTools\LORLANIA\Project_Processing\图名标注构件重命名程序\图名重命名共享文件.txt";
            string s;
            if (File.Exists(filepath) == false)
            {
                FileStream file = new FileStream(filepath, FileMode.CreateNew);
                file.Close();
            }
            using (Transaction t = new Transaction(doc, "SetParameter"))
            {
                t.Start();
                try
                {
                    Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
                    uiapp.Application.SharedParametersFilename = filepath;
                    DefinitionFile DF = app.OpenSharedParameterFile();
                    CategorySet myCategorySet = app.Create.NewCategorySet();
                    app.Create.NewCategorySet();
                    Category cat = doc.Settings.Categories.get_Item(ElementCategory);
                    myCategorySet.Insert(cat);
                    DefinitionGroup myGroup = DF.Groups.Create("CALSATIA_parameter");
                    Definition myDefinition_MiTag = myGroup.Definitions.Create(ParameterName, ParameterType.Text, false);
                    InstanceBinding instanceBinding = app.Create.NewInstanceBinding(myCategorySet);
                    BindingMap bindingMap = doc.ParameterBindings;
                    bool flag = bindingMap.Insert(myDefinition_MiTag, instanceBinding);

                    // LookupParameter returns null when e has no parameter of that name, so
                    // AsString throws and the catch below ends the attempt.
                    s = e.LookupParameter(ParameterName).AsString();
                    e.LookupParameter(ParameterName).Set(NewName);
                }
                catch(Exception ex )
                {
                   
                }
               
                t.Commit();

            }


        }

        /// <summary>
        /// Renames the family of each column after the crossing nearest its location point, using
        /// the column prefix. It then writes the name into two shared parameters bound to
        /// structural columns. Elements must be family instances with a LocationPoint. Family.Name
        /// belongs to the family, so every instance of it takes the new name. Once that name
        /// contains Col_Q, later instances of the same family are skipped by the prefix test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReNameCol(List<inter_Grid> inter_GridList, List<Element> ColumnList,ReName_parameter parameter)
        {
            foreach (Element e in ColumnList)
            {

                string OriginalName = ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name;
                if (OriginalName.ToString().Contains(parameter.Col_Q))
                {
                    continue;
                }
                XYZ centerpoint = ((e as FamilyInstance).Location as LocationPoint).Point;

                inter_Grid inter_grid = Get_NearinterGrid(inter_GridList, centerpoint);
                // The level text comes from the type's parameter named by ExeConfigParameter.gFL;
                // a type without that parameter throws here.
                string level = (e as FamilyInstance).Symbol.LookupParameter(ExeConfigParameter.gFL).AsString();
                string newname = Get_NewName(inter_grid.pointName, level, OriginalName, parameter.Col_Q, parameter);
                ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name = newname;
                Set_ShareParameter(parameter.uiapp, e, "族类型名", newname, BuiltInCategory.OST_StructuralColumns);
                Set_ShareParameter(parameter.uiapp, e, "图纸上显示名", newname, BuiltInCategory.OST_StructuralColumns);                


            }
        }
        /// <summary>
        /// Same steps as ReNameCol for columns in OST_Columns; the column prefix and suffix still
        /// apply, and the shared parameters bind to that category.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReNameCol_bu(List<inter_Grid> inter_GridList, List<Element> ColumnList_bu, ReName_parameter parameter)
        {
            foreach (Element e in ColumnList_bu)
            {

                string OriginalName = ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name;
                if (OriginalName.ToString().Contains(parameter.Col_Q))
                {
                    continue;
                }
                XYZ centerpoint = ((e as FamilyInstance).Location as LocationPoint).Point;
                inter_Grid inter_grid = Get_NearinterGrid(inter_GridList, centerpoint);

               
                string level = (e as FamilyInstance).Symbol.LookupParameter(ExeConfigParameter.gFL).AsString();
                string newname = Get_NewName(inter_grid.pointName, level, OriginalName, parameter.Col_Q, parameter);
                ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name = newname;
                Set_ShareParameter(parameter.uiapp, e, "族类型名", newname, BuiltInCategory.OST_Columns);
                Set_ShareParameter(parameter.uiapp, e, "图纸上显示名", newname, BuiltInCategory.OST_Columns);

            }
        }

      

        /// <summary>
        /// Names each wall after the crossing nearest a probe point on its location line, plus a
        /// side character chosen from Get_direction. The result goes into the wall's "族类型名"
        /// parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReNameWall(List<inter_Grid> inter_GridList,List<Grid> GridNumList,List<Grid> GridEngList,List<Element> WallList, ReName_parameter parameter)
        {
            foreach (Element e in WallList)
            {
               
                // A wall without the parameter reads as "", so its old name adds nothing to the
                // new one.
                string OriginalName = ((e as Wall).LookupParameter("族类型名")?.AsString() ?? "");
                if (OriginalName.Contains(parameter.Wall_Q))
                {
                    continue;
                }
                Line line = (e.Location as LocationCurve).Curve as Line;

                int i;

                if (IsNumeric(line.GetEndPoint(1).ToString(),out i))
                {
                    continue;
                }
                else
                {
                    ;
                }

                // The numbered grid is chosen near the start point and the other grid near the end
                // point, each judged by distance to the grid line's Origin.
                Grid ngrid = Get_NearGrid(GridNumList, line.GetEndPoint(0));
                Grid egrid = Get_NearGrid(GridEngList, line.GetEndPoint(1));
                int n = Get_direction(ngrid.Curve as Line, egrid.Curve as Line, line);//为1返回东南方向，为2返回西南方向，为3返回西北方向
                // Both ends are pulled back 200 mm (200/304.8 ft) along the line before averaging,
                // so the probe is the midpoint moved 200 mm toward the start. A line from (0,0,0)
                // to (10,0,0) ft gives about (4.344,0,0).
                XYZ centerpoint = (line.GetEndPoint(0)-line.Direction.Normalize().Multiply(200/304.8))+(line.GetEndPoint(1)- line.Direction.Normalize().Multiply(200/304.8));
                centerpoint = centerpoint.Divide(2);
                inter_Grid inter_grid = Get_NearinterGrid(inter_GridList, centerpoint);
                // A name containing the wall suffix swaps cases 1 and 2; cases 3 and 4 stay as
                // they are.
                if (OriginalName.Contains(parameter.Wall_H))
                {
                    if (n == 1)
                    {
                        n = 2;
                    }
                    else if (n == 2)
                    {
                        n = 1;
                    }
                }
                // A result of 0, from grids that are not perpendicular, matches no case and leaves
                // the wall unchanged. For crossing "3B", case 1, prefix "Q", level "L2" and an
                // empty old name, the new name is "Q3B-东-L2".
                switch (n)
                {
                    case 1:
                        string level = (e as Wall).LookupParameter(ExeConfigParameter.gFL).AsString();
                        string newname = Get_NewName(inter_grid.pointName + "-东", level, OriginalName, parameter.Wall_Q, parameter);
                        (e as Wall).LookupParameter("族类型名")?.Set(newname);
                        Set_ShareParameter(parameter.uiapp, e, "族类型名", newname, BuiltInCategory.OST_Walls);
                        break;

                    case 2:
                        string level2 = (e as Wall).LookupParameter(ExeConfigParameter.gFL).AsString();
                        string newname2 = Get_NewName(inter_grid.pointName + "-南", level2, OriginalName, parameter.Wall_Q, parameter);
                        (e as Wall).LookupParameter("族类型名")?.Set(newname2);
                        Set_ShareParameter(parameter.uiapp, e, "族类型名", newname2, BuiltInCategory.OST_Walls);
                        break;
                    case 3:

                        string level3 = (e as Wall).LookupParameter(ExeConfigParameter.gFL).AsString();
                        string newname3 = Get_NewName(inter_grid.pointName + "-西", level3, OriginalName, parameter.Wall_Q, parameter);
                        (e as Wall).LookupParameter("族类型名")?.Set(newname3);
                        Set_ShareParameter(parameter.uiapp, e, "族类型名", newname3, BuiltInCategory.OST_Walls);
                        break;

                    case 4:

                        string level4 = (e as Wall).LookupParameter(ExeConfigParameter.gFL).AsString();
                        string newname4 = Get_NewName(inter_grid.pointName + "-北", level4, OriginalName, parameter.Wall_Q, parameter);
                        (e as Wall).LookupParameter("族类型名")?.Set(newname4);
                        Set_ShareParameter(parameter.uiapp, e, "族类型名", newname4, BuiltInCategory.OST_Walls);
                        break;

                }

            }

        }

        /// <summary>
        /// Follows the same steps as ReNameWall with the beam prefix and suffix. The name goes onto
        /// the beam's family, which all its instances share, and into two shared parameters bound
        /// to OST_StructuralFraming.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReNameBeam(List<inter_Grid> inter_GridList, List<Grid> GridNumList, List<Grid> GridEngList, List<Element> BeamList, ReName_parameter parameter)
        {
            foreach (Element e in BeamList)
            {

                string OriginalName = ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name;
                if (OriginalName.Contains(parameter.Beam_Q))
                {
                    continue;
                }
                Line line = (e.Location as LocationCurve).Curve as Line;
                int i;
                if (IsNumeric(line.GetEndPoint(1).ToString(), out i))
                {
                    continue;
                }

                Grid ngrid = Get_NearGrid(GridNumList, line.GetEndPoint(0));
                Grid egrid = Get_NearGrid(GridEngList, line.GetEndPoint(1));
                int n = Get_direction(ngrid.Curve as Line, egrid.Curve as Line, line);//为1返回东南方向，为2返回西南方向，为3返回西北方向
                XYZ centerpoint =(line.GetEndPoint(0) - line.Direction.Normalize().Multiply(200 / 304.8)) + (line.GetEndPoint(1) - 
                    line.Direction.Normalize().Multiply(200 / 304.8));
                centerpoint = centerpoint.Divide(2);
                inter_Grid inter_grid = Get_NearinterGrid(inter_GridList, centerpoint);
                if (OriginalName.Contains(parameter.Beam_H))
                {
                    if (n == 1)
                    {
                        n = 2;
                    }
                    else if (n == 2)
                    {
                        n = 1;
                    }
                }
                // A result of 0 again matches no case and leaves the beam untouched.
                switch (n)
                {
                    case 1:
                        string level = (e as FamilyInstance).Symbol.LookupParameter(ExeConfigParameter.gFL).AsString();
                        string newname = Get_NewName(inter_grid.pointName + "-东", level, OriginalName, parameter.Beam_Q, parameter);
                        ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name = newname;
                        Set_ShareParameter(parameter.uiapp, e, "族类型名", newname, BuiltInCategory.OST_StructuralFraming);
                        Set_ShareParameter(parameter.uiapp, e, "图纸上显示名", newname, BuiltInCategory.OST_StructuralFraming);
                        break;

                    case 2:
                        string level2 = (e as FamilyInstance).Symbol.LookupParameter(ExeConfigParameter.gFL).AsString();
                        string newname2 = Get_NewName(inter_grid.pointName + "-南", level2, OriginalName, parameter.Beam_Q, parameter);
                        ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name = newname2;
                        Set_ShareParameter(parameter.uiapp, e, "族类型名", newname2, BuiltInCategory.OST_StructuralFraming);
                        Set_ShareParameter(parameter.uiapp, e, "图纸上显示名", newname2, BuiltInCategory.OST_StructuralFraming);
                        break;
                    case 3:

                        string level3 = (e as FamilyInstance).Symbol.LookupParameter(ExeConfigParameter.gFL).AsString();
                        string newname3 = Get_NewName(inter_grid.pointName + "-西", level3, OriginalName, parameter.Beam_Q, parameter);
                        ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name = newname3;
                        Set_ShareParameter(parameter.uiapp, e, "族类型名", newname3, BuiltInCategory.OST_StructuralFraming);
                        Set_ShareParameter(parameter.uiapp, e, "图纸上显示名", newname3, BuiltInCategory.OST_StructuralFraming);
                        break;

                    case 4:

                        string level4 = (e as FamilyInstance).Symbol.LookupParameter(ExeConfigParameter.gFL).AsString();
                        string newname4 = Get_NewName(inter_grid.pointName + "-北", level4, OriginalName, parameter.Beam_Q, parameter);
                        ((e as FamilyInstance).Symbol as FamilySymbol).Family.Name = newname4;
                        Set_ShareParameter(parameter.uiapp, e, "族类型名", newname4, BuiltInCategory.OST_StructuralFraming);
                        Set_ShareParameter(parameter.uiapp, e, "图纸上显示名", newname4, BuiltInCategory.OST_StructuralFraming);
                        break;

                }

            }

        }
        /// <summary>
        /// Names each floor's type after the crossing nearest a point 3000 mm right of and 3000 mm
        /// below the floor's top-left corner. Floors whose first planar face has no such corner are
        /// skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReNameFloor(List<inter_Grid> inter_GridList, List<Element> FloorList, ReName_parameter parameter)
        {
            foreach (Element e in FloorList)
            {

                string OriginalName = ((e as Floor).FloorType as FloorType).FamilyName;
                if (OriginalName.Contains(parameter.Floor_Q))
                {
                    continue;
                }
                XYZ point = Get_LUPoint(e);
                if (point == null)
                {
                    continue;
                }
                // 3000/304.8 is about 9.843 ft, so a corner at (0,20,0) ft gives the probe point
                // (9.843,10.157,0).
                XYZ centerpoint = point + (new XYZ(3000.0 / 304.8, -3000.0 / 304.8, 0));
                inter_Grid inter_grid = Get_NearinterGrid(inter_GridList, centerpoint);

                string level = (e as Floor).FloorType.LookupParameter(ExeConfigParameter.gFL).AsString();
                string newname = Get_NewName(inter_grid.pointName, level, OriginalName, parameter.Floor_Q, parameter);
                ((e as Floor).FloorType as FloorType).Name = newname;
                // FloorType.Name is shared by every floor of that type, so all of them show the
                // new name, while the shared parameter is written only on e.
                Set_ShareParameter(parameter.uiapp, e, "族类型名", newname, BuiltInCategory.OST_Floors);

            }

        }

    }

    /// <summary>
    /// Selection filter that admits whole elements that have a category, limited to the ids in
    /// Pick_ID when that array is given.
    /// </summary>
    class IElementPick : ISelectionFilter
    {
        private int[] Pick_ID;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IElementPick(int[] Pick_ID)
        {
            this.Pick_ID = Pick_ID;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AllowElement(Element elem)
        {
            if (elem == null || elem.Category == null)
            {
                return false;
            }
            if (Pick_ID == null)
            {
                return true;
            }
            // Ids are compared through IntegerValue, the same int form that Pick_ID stores.
            return Pick_ID.Contains(elem.Id.IntegerValue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AllowReference(Reference reference, XYZ position)
        {
            // Returning false rejects every sub-element reference, so only whole elements can be
            // picked.
            return false;
        }
    }

    /// <summary>
    /// 点与轴网的关系
    /// </summary>
    class inter_Grid
    {
        /// <summary>
        /// Crossing point, its name joined from the numbered and other grid names, and the two
        /// grids that form it.
        /// </summary>
        public XYZ point;
        public string pointName;
        public Grid NumGrid;
        public Grid EngGrid;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public inter_Grid(XYZ point,string name,Grid NumGrid,Grid EngGrid)
        {
            this.point = point;
            this.pointName = name;
            this.NumGrid = NumGrid;
            this.EngGrid = EngGrid;
            
        }
    }




    /// <summary>
    /// Carries the configured prefixes and suffixes for each element kind, and the result of
    /// Choose_element, to the renaming code.
    /// </summary>
    public class ReName_parameter
    {
        public UIApplication uiapp;
        public Document doc;
        public string Col_Q;
        public string Col_H;
        public string Wall_Q;
        public string Wall_H;
        public string Beam_Q;
        public string Beam_H;
        public string Floor_Q;
        public string Floor_H;
        public bool Strat;
        public int NameForm;
        /// <summary>
        /// Pick_ID is filled when Choose_state is 0 and elementList when it is 1; ReName reads only
        /// the one that matches the state.
        /// </summary>
        public int[] Pick_ID;
        public List<Element> elementList;
        public int Choose_state;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReName_parameter(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            Col_Q = ExeConfigParameter.gPJCQZ;//柱前缀
            Col_H = ExeConfigParameter.gPJCHZ;//柱后缀
            Wall_Q = ExeConfigParameter.gQLQZ;//墙前缀
            Wall_H = ExeConfigParameter.gQLHZ;//墙后缀
            Beam_Q = ExeConfigParameter.gLQZ;//梁前缀
            Beam_H = ExeConfigParameter.gLHZ;//梁后缀
            Floor_Q = ExeConfigParameter.gLBQZ;//楼板前缀
            Floor_H = ExeConfigParameter.gLBHZ;//楼板后缀
        }
        /// <summary>
        /// 选择构件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Choose_element()
        {
            // The Yes/No answer chooses the route. False takes ids from UIHelper.PickElements and
            // sets state 0. True lets the user pick with PickObjects, keeps elements in the five
            // listed categories, and sets state 1.
            Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;
            Document doc = uiapp.ActiveUIDocument.Document;
            IElementPick iep = new IElementPick(null);         
            bool yesFlag = UIHelper.YesOrNoWindow("请选择提取范围", "选择全项目", "自选构件");
            if (yesFlag==false)
            {
                Pick_ID = UIHelper.PickElements();
                Choose_state = 0;
            }
            else
            {
                List<BuiltInCategory> wzdList = new List<BuiltInCategory>();
                wzdList.Add(BuiltInCategory.OST_Floors);
                wzdList.Add(BuiltInCategory.OST_Walls);
                wzdList.Add(BuiltInCategory.OST_StructuralColumns);
                wzdList.Add(BuiltInCategory.OST_Columns);
                wzdList.Add(BuiltInCategory.OST_StructuralFraming);

                // Cancelling this pick throws from PickObjects; the exception reaches the caller
                // with Choose_state and elementList unchanged.
                IList<Reference> refer1 = sel.PickObjects(ObjectType.Element, iep, "请选择构件");

                List<Element> refereleList = new List<Element>();
                if (refer1.Count > 0)
                {
                    foreach (Reference refer in refer1)
                    {
                        // Built-in category ids carry the enum value, so the cast turns a picked
                        // wall's category into OST_Walls. IElementPick has already rejected
                        // elements without a category.
                        if (wzdList.Contains((BuiltInCategory)doc.GetElement(refer.ElementId).Category.Id.IntegerValue))
                        {
                            refereleList.Add(doc.GetElement(refer.ElementId));
                        }
                       
                    }
                }

                // An empty pick still sets state 1 with an empty list, so ReName goes on and finds
                // no grids.
                Choose_state = 1;
                elementList = refereleList;
            }
        }

    }
}
