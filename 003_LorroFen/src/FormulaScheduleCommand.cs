/*
 * Runs from an open schedule view and applies a bracketed formula to every element of the
 * schedule's category, writing the result into one chosen parameter. It first maps the schedule's
 * category id to a BuiltInCategory and labels each field as instance or type, built-in or shared,
 * by checking it against the parameters of one sample element type. FormScheduleCalc collects the
 * formula and the target field, prefilled from whatever ExtensibleToolsFormula last stored on the
 * view. Inside one transaction, each bracketed name is replaced with the element's own value (or
 * its type's), the text is evaluated with DataTable.Compute, and the result and the formula are
 * saved back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;

[Transaction(TransactionMode.Manual)]
public class FormulaScheduleCommand : IExternalCommand
{
    /// <summary>
    /// Returns Cancelled if the active view is not a schedule or the dialog is not confirmed, and
    /// Failed for an unknown category or unbalanced brackets; otherwise Succeeded, even when some
    /// elements were skipped.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        UIApplication uiApplication = commandData.Application;
        Autodesk.Revit.ApplicationServices.Application application = uiApplication.Application;
        Document document = uiApplication.ActiveUIDocument.Document;

        //获取当前视图
        ViewSchedule currentView=document.ActiveView as ViewSchedule;
        if(currentView==null)
        {
            TaskDialog.Show("明细表计算", "当前视图不是明细表视图，请切换到明细表视图再启动本命令");
            return Result.Cancelled;
        }

        ScheduleDefinition def=currentView.Definition;
        IList<String> fieldList = new List<String>();
        IList<FieldParameterType> typeParameter = new List<FieldParameterType>();
        ElementId id = def.CategoryId;
        BuiltInCategory bic = BuiltInCategory.INVALID;
        // Every enum value is compared with the integer category id, and the last match wins; with
        // no match, bic stays INVALID.
        foreach (BuiltInCategory tem in System.Enum.GetValues(typeof(BuiltInCategory)))
        {
            int x = (int)tem;
            if (x == id.IntegerValue)
            {
                bic = tem;
            }
        }

        if (bic == BuiltInCategory.INVALID)
        {
            TaskDialog.Show("添加计算公式", "读取到本表的类别为未知，无法添加计算公式");
            return Result.Failed;
        }

        FilteredElementCollector col = new FilteredElementCollector(document);
        col.OfCategory(bic).OfClass(typeof(ElementType));
        // One element type of the category serves as the sample for every field; when there is
        // none, every field is classed as an instance field.
        ElementType et=col.FirstElement() as ElementType;

        for (int i = 0; i < def.GetFieldCount(); i++)
        {
            ScheduleField scField = def.GetField(i);
            fieldList.Add(scField.GetName());
            FieldParameterType fpType = FieldParameterType.Unknown;
            // A negative parameter id is a built-in parameter; it becomes BuiltInType when the
            // sample type carries a parameter with the same id, otherwise BuiltInInstance.
            if (scField.ParameterId.IntegerValue < 0)
            {
                fpType = FieldParameterType.BuiltInInstance;
                if (et != null)
                {
                    foreach (Parameter paras in et.Parameters)
                    {
                        int paraId = paras.Id.IntegerValue;
                        if (paraId.Equals(scField.ParameterId.IntegerValue))
                        {
                            fpType = FieldParameterType.BuiltInType;
                            break;
                        }
                    }
                }
                typeParameter.Add(fpType);
            }
            else if (scField.ParameterId.IntegerValue == -1)
            {
                typeParameter.Add(FieldParameterType.PureSchedule);
            }
            else if (scField.ParameterId.IntegerValue > 0)
            {
                // Positive ids are non-built-in parameters and are classed as type or instance the
                // same way.
                fpType = FieldParameterType.SharedInstance;
                if (et != null)
                {
                    foreach (Parameter par in et.Parameters)
                    {
                        if (par.Id.IntegerValue.Equals(scField.ParameterId.IntegerValue))
                        {
                            fpType = FieldParameterType.SharedType;
                            break;
                        }
                    }
                }
                typeParameter.Add(fpType);
            }
        }

        FormScheduleCalc fCalc = new FormScheduleCalc();
        fCalc.fieldList = fieldList;
        fCalc.typeParameter = typeParameter;

        string formula = null;
        string cacField = null;
        // A formula stored on this view by an earlier run prefills the dialog; when nothing is
        // stored, the dialog starts empty.
        bool readData = ExtensibleToolsFormula.GetDataFromElement(currentView.Id, document, out formula, out cacField);
        if (readData)
        {
            fCalc.FinalExpression = formula;
            fCalc.calcField = cacField; 
        }

        if (fCalc.ShowDialog() != DialogResult.OK)
        {
            return Result.Cancelled;
        }

        Transaction action = new Transaction(document);
        action.Start("CalcFields");

        FilteredElementCollector sectionCollector = new FilteredElementCollector(document);
        sectionCollector.OfCategory(bic);
        sectionCollector.WhereElementIsNotElementType();
        IList<Element> children = sectionCollector.ToElements();
        IList<String> fName = new List<String>();
        IList<String> fFormula = new List<String>();
        String strFinalFormula = fCalc.FinalExpression;
        // Each "[" and "]" index is recorded separately, and the k-th "[" is paired with the k-th
        // "]".
        IList<int> left = new List<int>();
        IList<int> right = new List<int>();

        //找到所有的参数的位置
        for (int j = 0; j < strFinalFormula.Length; j++)
        {
            if (strFinalFormula.Substring(j, 1) == "[")
            {
                left.Add(j);
            }
            else if (strFinalFormula.Substring(j, 1) == "]")
            {
                right.Add(j);
            }
        }

        if (left.Count != right.Count)
        {
            TaskDialog.Show("添加明细表公式", "公式中的方括号不成对.");
            action.RollBack();
            return Result.Failed;
        }

        // For "[Width]*[Height]/2", the pairs are (0,6) and (8,15), giving fFormula "[Width]",
        // "[Height]" and fName "Width", "Height".
        for (int k = 0; k < left.Count; k++)
        {
            string namearg = strFinalFormula.Substring(left[k], right[k] - left[k] + 1);
            fFormula.Add(namearg);
            namearg = strFinalFormula.Substring(left[k] + 1, right[k] - left[k] - 1);
            fName.Add(namearg);
        }


        foreach (Element ec in children)
        {
            string final = strFinalFormula;
            bool missing = false;
            for (int j = 0; j < fFormula.Count; j++)
            {
                // 根据参数名找参数
                Parameter para = VerTools.GetParameterByName(ec, fName[j]);
                // Instance parameters are looked up first; the element's type is searched only
                // when the instance has no parameter with that name.
                if (para == null)
                {
                    ElementType et1 = VerTools.GetElement(document, ec.GetTypeId()) as ElementType;
                    if (et1 != null)
                    {
                        para = VerTools.GetParameterByName(et1, fName[j]);
                    }
                }

                // A missing parameter shows a dialog for each element, and that element is
                // skipped.
                if (para == null)
                {
                    TaskDialog.Show("添加明细表公式", fName[j] + "参数在实例和类型里面均未找到.");
                    missing = true;
                    break;
                }
                else
                {
                    // 参数存在
                    
                    string strValue = null; // 参数的字符串值

                    // AsValueString gives the display text with units; when it is null, AsString
                    // is used, and when both are null the element is skipped with no dialog.
                    strValue = para.AsValueString() ?? para.AsString();
                    if (strValue == null)
                    {
                        missing = true;
                        break;
                    }
                   
                    // Units are cut off before substitution, and Replace swaps every occurrence of
                    // the same "[name]" at once.
                    string tr_value = GetValueFromString(strValue);
                    final = final.Replace(fFormula[j], tr_value);
                }
            }


            if (missing)
            {
                continue;
            }

            // 修改其它的参数
            Parameter param = VerTools.GetParameterByName(ec, fCalc.calcField);
            if (param == null)
            {
                ElementType ecType = VerTools.GetElement(document, ec.GetTypeId()) as ElementType;
                if (ecType!=null)
                {
                    param = VerTools.GetParameterByName(ecType, fCalc.calcField);
                }
            }

            // Elements that lack the target parameter on both the instance and its type are left
            // unchanged.
            if (param == null)
            {
                continue;
            }

            //计算公式的值
            DataTable ctable = new DataTable();
            // DataTable.Compute evaluates the expression as text; for an Integer or Double target
            // the result must parse as a number, and an Integer target takes it rounded.
            string   v = ctable.Compute(final, "").ToString();
            if (param.StorageType == StorageType.Double)
            {
                double d = double.Parse(v);
                // SetValueString reads v as display-unit text, so a result of 3000 is taken in the
                // document's length units rather than Revit's internal feet.
                param.SetValueString(v);
            }
            else if (param.StorageType == Autodesk.Revit.DB.StorageType.Integer)
            {
                // Math.Round rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
                int x = (int)Math.Round(double.Parse(v));
                param.Set(x);
            }
            else if (param.StorageType == StorageType.String)
            {
                param.Set(v);
            }
            // The formula and target field are written to the schedule view once for each updated
            // element, all with the same values, so they are saved only when at least one element
            // was updated.
            ExtensibleToolsFormula.AddDataToElement(currentView.Id, document, fCalc.FinalExpression, fCalc.calcField);
        }
        action.Commit();

        return Result.Succeeded;
    }

    /// <summary>
    /// Keeps the text before the first space, so "3000 mm" gives "3000"; text without a space comes
    /// back whole, and an empty string stays empty.
    /// </summary>
    public string GetValueFromString(string valueWithUnit)
    {
        string valueUnText = "";
        valueUnText = valueWithUnit ;
        for (int i = 0; i < valueWithUnit.Length; i++)
        {
            string tmp=valueWithUnit.Substring(i, 1);
            if (tmp == " ")
            {
                valueUnText = valueWithUnit.Substring(0, i);
                break;
            }
        }
        return valueUnText;
    }
}
