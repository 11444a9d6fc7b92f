/*
 * Starts a transaction, creates a schedule for the electrical circuit category and prepares a
 * FormScheduleCalc. The calculator is seeded with the names from its fieldsName plus the two type
 * parameter names M_H1 and M_W1. It then walks every instance element of one category id. For each
 * one it reads two instance parameters and two type parameters and strips the unit from one value
 * string. The transaction is committed at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;


using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using System.Text.RegularExpressions;
using Autodesk.Revit.UI;

namespace NorviRen.Cmds
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class cmd622 : IExternalCommand
    {
        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {

            Autodesk.Revit.UI.UIApplication UiApp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application rApp = UiApp.Application;
            Autodesk.Revit.DB.Document doc = UiApp.ActiveUIDocument.Document;
            Transaction t = new Transaction(doc, "createSchedule");
            t.Start();
            ViewSchedule inst = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_ElectricalCircuit));
            ScheduleDefinition sche = inst.Definition;
            IList<FieldParameterType> fields = new List<FieldParameterType>();
            // Converts a raw integer into a BuiltInCategory. ec is the first element type of that
            // category, or null if the category has none.
            BuiltInCategory bic= (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), 4010062);
            FilteredElementCollector Fc1 = new FilteredElementCollector(doc);
            ElementType ec=Fc1.OfCategory(bic).WhereElementIsElementType().FirstElement() as ElementType;
            FormScheduleCalc FSCALC=new FormScheduleCalc(doc, fields);
            string ColCal = "";
            string RowCal = "";
            bool bRet=false;
            FilteredElementCollector fec=new FilteredElementCollector(doc);
            List<string> cships =new List<string>();
            List<string> cshapes = new List<string>();
            // Each FieldParameterType from the calculator is passed to InitOpCode as its ToString
            // text.
            foreach (FieldParameterType fpt in FSCALC.fieldsName)
            {
                cships.Add(fpt.ToString());
            }
            cshapes.Add("M_H1");
            cshapes.Add("M_W1");
            FSCALC.InitOpCode(cships, cshapes);
            IList<Element> eles = fec.WhereElementIsNotElementType()
                .Where<Element>(x => x.Category != null && x.Category.Id.IntegerValue == -2001160).ToList<Element>();
            foreach (Element ee in eles)
            {
                Parameter ch = ee.LookupParameter("水头标高");
                Parameter cw = ee.LookupParameter("敞口标高");
                // A missing parameter gives an empty string, which GetValueFromString turns into
                // an empty result.
                string s3333 = GetValueFromString(cw?.AsValueString() ?? "");
                Debug.Print("hhhh=={0}", cw);
                ElementType et = ee.Document.GetElement(ee.GetTypeId()) as ElementType;
                Parameter check = et.LookupParameter("M_H1");
                Parameter width = et.LookupParameter("M_W1");

                string ss = "";
                string ss2 = "";
            }
            t.Commit();

            return Result.Succeeded;
        }
        //Get value from string such as "280.0cm","0.5mm"
        public string GetValueFromString(string valueWithUnit)
        {
            // The lazy group takes at least one character up to the first character that is not a
            // digit, dot or minus. For example "280.0cm" gives "280.0" and "0.5mm" gives "0.5". A
            // value with no trailing unit, such as "280", fails to match and gives an empty
            // string. "mm" gives "m".
            Regex r=new Regex("(.+?)[^0-9.-]");
            return r.Match(valueWithUnit).Groups[1].Value.ToString() ;
        }


    }
}
