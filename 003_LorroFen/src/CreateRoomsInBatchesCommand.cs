/*
 * Creates rooms in bulk on chosen levels, all inside one transaction. A dialog supplies the
 * levels, and the active view's level can be added to them. For each level that has a floor or
 * engineering plan, rooms are placed in that plan's phase. GetViewPlanFromLevel finds the plan for
 * a level, and GetValueFromString cuts a value-with-unit string at its first space.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Windows.Forms;

/// <summary>
/// 根据标高生成房间
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class CreateRoomsInBatchesCommand : Autodesk.Revit.UI.IExternalCommand
{
    //根据标高批量放置房间
    public Result Execute(ExternalCommandData commandData,
                                               ref string messages, ElementSet elements)
    {
        if (!License.HaveLicense())
            return Autodesk.Revit.UI.Result.Cancelled;
        return CreateRooms(commandData);
    }

    internal Result CreateRooms(ExternalCommandData commandData)
    {
        UIApplication uiapp = commandData.Application;
        Document doc = uiapp.ActiveUIDocument.Document;
        FormRoomTagCentral frm = new FormRoomTagCentral(doc);
        frm.startCommand = "CreateRoomsInBatches";
        if (frm.ShowDialog() != DialogResult.OK)
        {
            return Autodesk.Revit.UI.Result.Cancelled;
        }
        // Mode "0" means the active view's level only; its GenLevel, if any, is appended to whatever the
        // dialog already put in selectedLevels.
        if (frm.selectMode == "0")
        {
            Level lvl = doc.ActiveView.GenLevel;
            if (lvl != null)
                frm.selectedLevels.Add(lvl);
        }

        Transaction transCrtRoomInBatch = new Transaction(doc);
        transCrtRoomInBatch.Start("CreateRoomsInBatches");
        // Levels with no matching plan view are skipped without any notice, and a level listed
        // twice has NewRooms2 run twice.
        for (int i = 0; i < frm.selectedLevels.Count; i++)
        {  
            ViewPlan viewPlan = null;
            viewPlan = GetViewPlanFromLevel(frm.selectedLevels[i].Id, doc);
            if (viewPlan != null)
            {
                Level lvlvi = frm.selectedLevels[i];
                // The phase comes from the plan view's VIEW_PHASE parameter; when it does not
                // resolve to a Phase, the level-only overload of NewRooms2 is used.
                ElementId eId = viewPlan.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId();
                Phase ph = VerTools.GetElement(doc, eId) as Phase;//视图所处的阶段
                if (ph != null)
                {
                    doc.Create.NewRooms2(lvlvi, ph);
                }
                else
                {
                    doc.Create.NewRooms2(lvlvi);
                }
            }
        }
        transCrtRoomInBatch.Commit();
        return Result.Succeeded;
    }



    //从字符串获取值（带单位）
    public string GetValueFromString(string valueWithUnit)
    {
        string pureValue = "";
        pureValue = valueWithUnit;
        // Returns the text before the first space, so "3000 mm" gives "3000"; a string with no
        // space comes back whole, and an empty string stays empty.
        for (int i = 0; i < valueWithUnit.Length; i++)
        {
            string str = valueWithUnit.Substring(i, 1);
            if (str == " ")
            {
                pureValue = valueWithUnit.Substring(0, i);
                break;
            }
        }
        return pureValue;
    }

    //从标高获取视图
    public ViewPlan GetViewPlanFromLevel(ElementId levelId, Document doc)
    {
        ViewPlan vp = null;

        FilteredElementCollector fec = new FilteredElementCollector(doc);
        fec.OfClass(typeof(ViewPlan));
        foreach (Element e in fec)
        {
            ViewPlan vi = e as ViewPlan;
            if (vi.IsTemplate)
            {
                continue;
            }
            // The first non-template floor or engineering plan whose GenLevel matches is returned,
            // in collector order; null means the level has no such plan.
            if (vi.ViewType == ViewType.FloorPlan || vi.ViewType == ViewType.EngineeringPlan)
            {
                if (vi.GenLevel.Id.Equals(levelId))
                {
                    vp = vi;
                    break;
                }
            }
        }
        return vp;
    }
}
