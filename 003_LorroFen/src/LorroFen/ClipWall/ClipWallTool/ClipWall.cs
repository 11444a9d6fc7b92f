/*
 * Splits a Revit wall into new walls along location curves from a subclass, then deletes the
 * original. CreateNewWalls asks CreateNewLocationCurves for the curves and creates one wall per
 * curve inside a sub-transaction. It copies parameters, height and top constraints from the old
 * wall and moves hosted family instances onto the new curves. Execute then links the new walls
 * through WallLinkService, first temporarily and then persistently. An empty list from
 * CreateNewWalls marks a failed split.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using LorroFen.ClipWall.WallLinkWall;

namespace LorroFen.ClipWall.ClipWallTool
{
    /// <summary>
    /// 剪断墙基类
    /// </summary>
    public abstract class ClipWall
    {
        public Document mydoc;
        public Wall mywall;
        /// <summary>
        /// Filled from the subclass override before each wall-building pass; read by the creation
        /// loop and by the timestamp branch that checks its count.
        /// </summary>
        private List<Curve> newLCList;
        /// <summary>
        /// 构建新位置线
        /// </summary>
        /// <returns></returns>
        public abstract List<Curve> CreateNewLocationCurves();
        /// <summary>
        /// 执行剪断
        /// </summary>
        public void Execute()
        {
            //构建新墙
            var newWalls = CreateNewWalls();
            //临时关联
            WallLinkService.SetLinkWall(newWalls);
            //永久关联
            WallLinkService.SaveLinkWall(newWalls, LinkState.SaveClippedLinkInfo);
        }
        /// <summary>
        /// 按子类参数重新构建位置线后执行剪断
        /// </summary>
        public void ExecuteCmd()
        {
            // CreateNewWalls, called from Execute, calls the override again and overwrites this
            // list before any wall is created.
            this.newLCList = CreateNewLocationCurves();
            Execute();
        }
        /// <summary>
        /// 基类构造函数
        /// </summary>
        /// <param name="wall"></param>
        public ClipWall(Wall wall)
        {
            this.mydoc = wall.Document;
            this.mywall = wall;
            // The new location curves are built in CreateNewWalls, after the subclass constructor
            // body has run, so the override can read subclass fields.
        }
        /// <summary>
        /// 构建新墙方法
        /// </summary>
        /// <returns>新墙</returns>
        public List<Wall> CreateNewWalls()
        {
            var newWallList = new List<Wall>();
            try
            {
                this.newLCList = CreateNewLocationCurves();
                // A SubTransaction can only start inside an open Transaction, so callers must
                // already hold one.
                using (var subTran = new SubTransaction(mydoc))
                {
                    //=== 开启子事务 ========
                    subTran.Start();

                    foreach (var edge in newLCList)
                    {
                        //生成墙
                        var _wallSectionData = mywall.CreateWallSectionData();
                        // Each piece gets the old wall's type and level, height and offset 10, no
                        // flip and the structural flag; the height is overwritten from the old
                        // wall's user height below.
                        var newWall = Wall.Create(mydoc, edge, _wallSectionData.WallTypeId,
                            _wallSectionData.LevelId, 10, 10, false, true);

                        //获取时间戳
                        Int64 startTime = mywall.GetTime();

                        //还原墙类型信息  
                        newWall.RepeatElementParameter(mywall);

                        //设置GUID时间戳
                        Int64 endTime = startTime + 1;
                        // A single curve keeps the old wall's timestamp; with two or more pieces
                        // every new wall gets startTime + 1, e.g. 500 becomes 501 for all of them.
                        if (newLCList.Count == 1)
                        {
                            newWall.SetParamInt64Value(newWall.ParaNames.lineTime, startTime);
                        }
                        else
                        {
                            newWall.SetParamInt64Value(newWall.ParaNames.lineTime, endTime);
                        }
                        newWallList.Add(newWall);

                        //还原高度  
                        newWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(
                            mywall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble());
                        //还原关联关系  
                        var tcList = mywall.GetTopConstraintList();
                        foreach (var t in tcList)
                        {
                            // The document is regenerated before each top constraint is applied,
                            // so the new wall's geometry is current when SetTopConstraint runs.
                            mydoc.Regenerate();
                            newWall.SetTopConstraint(t.Item1, t.Item2, t.Item3);
                        }
                    }

                    //获得门窗族实例  
                    var eidC = WallLinkService.GetHostEI(mydoc, mywall);
                    // A locked old wall has its lock removed, after a regenerate, before hosted
                    // instances are moved.
                    var lockPair = mywall.GetLockState();
                    var isLockC = lockPair.Item1;
                    mydoc.Regenerate();
                    if (isLockC)
                    {
                        mywall.RemoveLockState();
                    }

                    if (eidC.Any())
                    {
                        //如果墙是固结墙
                        //设墙的样式为单层（用于减小墙线移动时对门窗中心决定的影响）
                        var ctypeC = mywall.get_Parameter(
                            BuiltInParameter.FUNCTION_PARAM).AsInteger();
                        // While hosted instances exist, the old wall's function value is saved in
                        // ctypeC, set to Interior during the moves and written back afterwards.
                        mywall.get_Parameter(BuiltInParameter.FUNCTION_PARAM).Set(
                            (int)WallFunction.Interior);
                        mydoc.Regenerate();

                        // Each instance's location point is projected onto every new curve in
                        // turn. A null projection, an invalid instance or an already matching
                        // point skips that curve. Otherwise the instance is moved, the document
                        // regenerated and the element fetched again so later checks read its new
                        // location.
                        foreach (var p in eidC)
                        {
                            var tmpwallEi = mydoc.GetElement(p) as FamilyInstance;
                            var pointC = tmpwallEi.GetLocation() as LocationPoint;
                            foreach (var newWall in newWallList)
                            {
                                var curveC = newWall.GetLocationCurve();
                                var resultC = curveC.Project(pointC.Point);
                                if (resultC == null) continue;
                                var ptC = resultC.XYZPoint;
                                if (!tmpwallEi.IsValidObject) continue;
                                if (ptC == null) continue;
                                var refreshResult = ((LocationPoint)tmpwallEi.Location).Point;
                                if (refreshResult.IsAlmostEqualTo(ptC)) continue;
                                ((LocationPoint)tmpwallEi.Location).Point = ptC;
                                mydoc.Regenerate();
                                tmpwallEi = mydoc.GetElement(p) as FamilyInstance;
                            }
                        }
                        mywall.get_Parameter(BuiltInParameter.FUNCTION_PARAM).Set(ctypeC);
                    }

                    //删除老墙
                    mydoc.Delete(mywall.Id);

                    // 提交子事务

                    subTran.Commit();

                    // If Commit did not end in Committed, RollBack is called on the
                    // sub-transaction.
                    if (subTran.GetStatus() != TransactionStatus.Committed)
                    {
                        subTran.RollBack();
                    }
                }

            }
            catch (Exception ec)
            {
                // Any exception in the block returns an empty list instead of newWallList, and
                // Execute still passes that list to WallLinkService.
                return new List<Wall>();
            }
            return newWallList;
        }


    }
}
