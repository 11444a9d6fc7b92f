/*
 * Places a copy of a chosen model text at each room tag on the selected levels, with its text
 * built from a formula of room parameters. CreateModelText has the user pick a template ModelText,
 * gets levels from FormRoomTagCentral, reads the formula through OTSetting.Read and splits out the
 * bracketed parameter names. For every room tag in each level's floor plan, it fills the formula
 * from the tagged room and copies the template so it lands on the tag point. It stores the copy,
 * the point and the view in three parallel lists. After a regenerate, each copy is shifted so the
 * centre of its view bounding box sits on that point, all within one transaction.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

using System.Windows.Forms;

using Autodesk.Revit.DB.Architecture;
using System.Linq;

using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Mechanical;

#endregion

//  生成房间的三维文字  field Room Name marching  3D Model Text


[Regeneration(RegenerationOption.Manual)]
[Transaction(TransactionMode.Manual)]
public class RoomModelTextCommand : IExternalCommand
{
    public Autodesk.Revit.UI.Result Execute(
       Autodesk.Revit.UI.ExternalCommandData commandData,
       ref string messages,
       Autodesk.Revit.DB.ElementSet elements)
    {
        if (!License.HaveLicense()) { return Autodesk.Revit.UI.Result.Cancelled; }
        return CreateModelText(commandData);
    }

    internal Autodesk.Revit.UI.Result CreateModelText(Autodesk.Revit.UI.ExternalCommandData commandData)
    {
        UIApplication app = commandData.Application;
        Document doc = app.ActiveUIDocument.Document;
        Selection sel = app.ActiveUIDocument.Selection;
        //  找出一个作为已选中的3D文字， 并记录其位置


        ModelText modExt = null;

        Reference selectref=null; 
        try
        {
            // If the pick fails or is cancelled, the method returns Failed before any dialog is
            // shown.
            selectref = sel.PickObject(ObjectType.Element, new ModelTextFilter(), "请选择一个已存在的模型文字作为样式模板");
            modExt = doc.GetElement(selectref) as ModelText;
        }
        catch (Exception e)
        {
            return Autodesk.Revit.UI.Result.Failed;
        }

        // The template's location point is the reference used to offset each copy.
        XYZ cenPoint = (modExt.Location as LocationPoint).Point;


        // 原始点


        XYZ originalPoint = new XYZ(0, 0, 0);


        FormRoomTagCentral form = new FormRoomTagCentral(doc);
        form.startCommand = "RoomModelText";

        if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        // Mode "0" takes the level of the active plan view; any other view type stops the command
        // with a message.
        if (form.selectMode == "0")
        {
            if ( doc.ActiveView is ViewPlan)
            {
                form.selectedLevels.Add(doc.ActiveView.GenLevel);
            }
            else
            {
                TaskDialog.Show("生成房间三维文字", "您选择对当前平面图所对应的楼层来操作，请将当前视图设置为平面图");
                return Autodesk.Revit.UI.Result.Failed;
                
            }
        }

        Transaction trans = new Transaction(doc);
        trans.Start("createModelRoomText");


        
        List<ModelText> modelTextList = new List<ModelText>();
        List<XYZ> xyzList = new List<XYZ>();
        List<ViewPlan> viewList = new List<ViewPlan>();


        //获取要显示的文字的字符串


        //  先分析字符串


        List<string> pNameList = new List<string>();
        List<string> strTemplateList = new List<string>();


        string strField = Autodesk.Revit.DB.LabelUtils.GetLabelFor(BuiltInParameter.ROOM_NAME);

        // The default formula is the localised label of the Room Name parameter in brackets, so
        // without a saved formula each text shows the room name.
        string tempgetstr = OTSetting.Read("RoomModelText", "Formula", "[" + strField + "]", 1000);

        // The stored formula encodes line breaks as '^' and '$', which are turned back into
        // newline and carriage return here.
        string strFormula = tempgetstr.Replace('^', '\n').Replace('$', '\r');

        System.Collections.Generic.List<int> pos0List = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<int> pos1List = new System.Collections.Generic.List<int>();
        // Bracket positions are collected separately and paired by index below, so the i-th '[' is
        // matched to the i-th ']'; the formula is expected to have flat, balanced brackets.
        for (int i = 0; i < strFormula.Length; i++)
        {
            if (strFormula.Substring(i, 1) == "[")
            {
                pos0List.Add(i);
            }

            else if (strFormula.Substring(i, 1) == "]")
            {
                pos1List.Add(i);
            }


        }

        for (int i = 0; i < pos0List.Count; i++)
        {

            // Example: in "[Name]-[Number]" the first pair is at 0 and 5, giving the template
            // "[Name]" (length 6) and the parameter name "Name" (length 4).
            string strTemp = strFormula.Substring(pos0List[i], pos1List[i] - pos0List[i] + 1);
            strTemplateList.Add(strTemp);
            strTemp = strFormula.Substring(pos0List[i] + 1, pos1List[i] - pos0List[i] - 1);
            pNameList.Add(strTemp);
        }
        bool bShowMessageBox = false;

        for (int n = 0; n < form.selectedLevels.Count; n++)
        {
            ViewPlan viewPlan = null;
            // Levels with no non-template floor plan are skipped.
            viewPlan = GetViewPlanFromLevel(form.selectedLevels[n].Id, doc);
            if (viewPlan == null)
            {
                continue;
            }


            FilteredElementCollector roomTagCollector = new FilteredElementCollector(doc, viewPlan.Id);
            roomTagCollector.OfCategory(BuiltInCategory.OST_RoomTags);
            IList<Element> roomTagList = roomTagCollector.ToElements();

            // The missing-tag message is shown at most once per run, for the first level whose
            // plan has no room tags.
            if (roomTagList.Count < 1 && bShowMessageBox == false)
            {
                TaskDialog.Show("生成三维房间文字", "楼层："+viewPlan.GenLevel.Name+"中的房间没有标记，无法生成三维文字。可先标记这些房间再执行本命令");
                bShowMessageBox = true;
            }

            foreach (Element elem in roomTagList)
            {
                RoomTag tagObj = elem as RoomTag;

                Room room = tagObj.Room;
                if (room == null)
                {
                    continue;
                }

                // The tag point is raised by the room's level elevation to give the target
                // location for the text.
                XYZ roomPoint = (tagObj.Location as LocationPoint).Point + new XYZ(0, 0, room.Level.Elevation);

                //建立新的文字




                XYZ pasteTo = roomPoint - cenPoint + originalPoint;

                string roomModelString = strFormula;

                for (int i = 0; i < pNameList.Count; i++)
                {
                    // Each name is looked up on the room first and then on its element type; if
                    // both fail, a message is shown for that tag and the placeholder stays in the
                    // text.
                    Parameter p = VerTools.GetParameterByName(room, pNameList[i]);
                    if (p == null)
                    {
                        ElementType typ = VerTools.GetElement(doc, room.GetTypeId() ) as ElementType;
                        if (typ != null)
                        {
                            p = VerTools.GetParameterByName(typ, pNameList[i]);
                        }
                    }

                    if (p == null)
                    {
                        TaskDialog.Show("房间三维名字", pNameList[i] + "参数在房间里面未找到. 您的房间名字字符串表达有误.中括号内不是有效的参数名字.请修改.");
                    }
                    else
                    {
                        string pvalue = null;
                        // AsValueString gives the formatted value with units, and AsString is the
                        // fallback when that is null.
                        pvalue = p.AsValueString();
                        if ( pvalue == null)
                        {
                            pvalue = p.AsString();
                        }
                        roomModelString = roomModelString.Replace(strTemplateList[i], pvalue);
                    }

                }


                // CopyElement shifts the copy by pasteTo, which is roomPoint minus the template
                // point, so the copy's location ends up at roomPoint; only the first ModelText
                // among the new ids is kept.
                ICollection<ElementId> copiedElem =ElementTransformUtils.CopyElement(doc, modExt.Id, pasteTo)
                    as ICollection<ElementId>;
                foreach (ElementId newElementId in copiedElem )
                {
                    Element element = VerTools.GetElement(doc, newElementId);
                    if(element is ModelText)
                    {
                        ModelText paste=element as ModelText;

                        paste.Text = roomModelString;
                        modelTextList.Add(paste);
                        xyzList.Add(roomPoint);
                        viewList.Add(viewPlan);
                        break;
                    }
                }

            }


        }

        // The document uses manual regeneration, so Regenerate is needed before the bounding boxes
        // of the new texts reflect their positions and changed strings.
        doc.Regenerate();

        
        for (int k = 0; k < modelTextList.Count; k++)
        {

            ModelText mtx = modelTextList[k];
            ViewPlan vp = viewList[k];

            BoundingBoxXYZ boundingbox = mtx.get_BoundingBox(vp);
            XYZ center = (boundingbox.Max + boundingbox.Min) * 0.5;

            // Moving by the target point minus the box centre centres the text's whole extent,
            // including its height, on the tag point rather than on its insertion point.
            ElementTransformUtils.MoveElement(doc, mtx.Id, xyzList[k] - center);
        }

        trans.Commit();

        return Autodesk.Revit.UI.Result.Succeeded;
    }
     
    // 取字符串中第一个空格之前的部分（数值），不含单位

    public string GetValueFromString( string  valueWithUnit)
    {
        string  strvalue = "";
        strvalue = valueWithUnit;
        // Returns the text before the first space, or the whole string when there is no space;
        // "12.5 m2" gives "12.5", and an empty string gives an empty string.
        for (int i = 0; i < valueWithUnit.Length; i++)
        {
            string stemp = valueWithUnit.Substring(i, 1);

            if (stemp == " ")
            {
                strvalue = valueWithUnit.Substring(0, i);
                break;
            }
        }

        return strvalue;

    }
    //根据Level 的ElementId查找对应的ViewPlan Document

    public ViewPlan GetViewPlanFromLevel(ElementId levelId,Document doc)
    {
        // Returns the first non-template floor plan whose generating level has this id, or null if
        // there is none.
        ViewPlan targetPlan=null;
        FilteredElementCollector fec = new FilteredElementCollector(doc);
        fec.OfClass(typeof(ViewPlan));
        foreach(Element elem in fec)
        {
            ViewPlan obj = elem as ViewPlan;
            if (obj.IsTemplate == false)
            { if (obj.ViewType == ViewType.FloorPlan)
                    {
                if (obj.GenLevel.Id.Equals(levelId))
                {
                    targetPlan = obj;
                    break;
                }
            }
            }
        }

        return targetPlan;
    }

}
