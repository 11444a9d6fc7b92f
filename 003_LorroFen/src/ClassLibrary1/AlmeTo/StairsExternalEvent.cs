/*
 * Creates a two-run stairs inside Revit's external event callback from the values held in
 * TwoRunData. The dominant axis of the vector from picked point A to point C becomes the run
 * direction, and the other axis picks the side where the second run sits. Runs and the landing are
 * built in a transaction nested in a StairsEditScope, whose commit drops warnings through
 * FailuresPreprocessor. Railings are added afterwards in their own transaction, because they need
 * the finished stairs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace ClassLibrary1.AlmeTo
{
    partial class StairsExternalEvent : IExternalEventHandler
    {
        private Curve cu = null;

        private UiInteroperateMLData uimlData;

        internal TwoRunData TwoRunData { get; set; }

        private CreatMethod creatMethod;

        /// <summary>
        /// 按TwoRunData建双跑楼梯：A为第一跑起步的外角，C为对角，长向为梯段方向；第一跑沿长向上到
        /// 第一跑步数的高度，隔梯井的第二跑返回到顶；两跑之间自动生成休息平台，勾选栏杆时加栏杆
        /// </summary>
        public void Execute(UIApplication app)
        {
            TwoRunData d = TwoRunData;
            Document doc = d.Doc;
            XYZ ac = d.uiPtC - d.uiPtA;
            // A tie goes to X, so A=(0,0) and C=(3,3) give dir +X and side +Y.
            bool alongX = System.Math.Abs(ac.X) >= System.Math.Abs(ac.Y);
            XYZ dir = alongX ? new XYZ(System.Math.Sign(ac.X), 0, 0) : new XYZ(0, System.Math.Sign(ac.Y), 0);
            XYZ side = alongX ? new XYZ(0, System.Math.Sign(ac.Y), 0) : new XYZ(System.Math.Sign(ac.X), 0, 0);
            ElementId stairsId;
            using (StairsEditScope scope = new StairsEditScope(doc, "双跑楼梯"))
            {
                // Start creates the stairs element between the two levels and returns its id; runs
                // and landings can only be added while the scope stays open.
                stairsId = scope.Start(d.SelectBottomLevel.Id, d.SelectTopLevel.Id);
                using (Transaction tran = new Transaction(doc, "双跑楼梯"))
                {
                    tran.Start();
                    Stairs stairs = doc.GetElement(stairsId) as Stairs;
                    stairs.ChangeTypeId(d.SelectStairsType.Id);
                    stairs.get_Parameter(BuiltInParameter.STAIRS_BASE_OFFSET).Set(d.BottomOffset);
                    stairs.get_Parameter(BuiltInParameter.STAIRS_TOP_OFFSET).Set(d.TopOffset);
                    stairs.DesiredRisersNumber = d.FirstStepNum + d.SecondStepNum;
                    // Each riser gets an equal share of the height, so a 10 ft height with 10+10
                    // steps gives 0.5 ft risers.
                    double riser = stairs.Height / stairs.DesiredRisersNumber;
                    // The run is center-justified, so moving half a step width toward the side
                    // puts its outer edge through A.
                    XYZ start1 = new XYZ(d.uiPtA.X, d.uiPtA.Y, 0) + side * (d.StepWidth / 2);
                    // The run length is steps times depth, so 10 steps at 0.9 ft give 9 ft along
                    // dir.
                    XYZ end1 = start1 + dir * (d.FirstStepNum * d.StepDeep);
                    StairsRun run1 = StairsRun.CreateStraightRun(doc, stairsId, Line.CreateBound(start1, end1), StairsRunJustification.Center);
                    run1.ActualRunWidth = d.StepWidth;
                    run1.TopElevation = d.FirstStepNum * riser;
                    // The center lines sit one run width plus the well width apart, which is two
                    // half widths plus the gap. The second run starts level with the top of run
                    // one.
                    XYZ start2 = end1 + side * (d.StepWidth + d.WellWidth) + XYZ.BasisZ * run1.TopElevation;
                    // The second run heads back along -dir and runs the same distance for its own
                    // step count.
                    StairsRun run2 = StairsRun.CreateStraightRun(doc, stairsId, Line.CreateBound(start2, start2 - dir * (d.SecondStepNum * d.StepDeep)), StairsRunJustification.Center);
                    run2.ActualRunWidth = d.StepWidth;
                    run2.TopElevation = stairs.Height;
                    // The landing fills the space between the end of run one and the start of run
                    // two.
                    StairsLanding.CreateAutomaticLanding(doc, run1.Id, run2.Id);
                    tran.Commit();
                }
                // Committing the scope with this preprocessor keeps warnings from stopping the
                // stairs creation.
                scope.Commit(new FailuresPreprocessor());
            }
            if (d.RailingInside || d.RailingOutside)
            {
                using (Transaction tran = new Transaction(doc, "栏杆"))
                {
                    tran.Start();
                    // Needs the committed stairs id, so it runs after the scope closes and places
                    // railings on the treads.
                    Railing.Create(doc, stairsId, d.SelectRailingType.Id, RailingPlacementPosition.Treads);
                    tran.Commit();
                }
            }
        }

        public string GetName()
        {
            // The name Revit shows for this external event handler.
            return "双跑楼梯";
        }
    }
}
