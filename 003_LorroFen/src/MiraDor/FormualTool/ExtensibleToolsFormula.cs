/*
 * Saves a pair of strings, a formula and a calc value, on a Revit element through extensible
 * storage and reads them back. Both methods share the static schema field. AddDataToElement calls
 * GetField on it, so it must already be assigned. If either named field is missing, the method
 * builds a new schema under _guid and replaces the static one. GetDataFromElement reads with
 * whichever schema is current. Writing changes the element, so AddDataToElement needs an open
 * transaction on doc.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;


namespace MiraDor.FormualTool
{
    public class ExtensibleToolsFormula
    {
        //schema guid用来标记这个schema数据存储的位置
        public static Guid _guid = new Guid("5322f4d1-a2bf-4a9d-94f7-e1366d83b428");
        public static Guid _guidRunMark = new Guid("eafca75b-c9a3-4a8f-bb41-23822cb3c9d4");
        //项目安装目录的guid
        public static Guid appGuid = new Guid("5ec8eba8-ef49-43a8-84c3-979fd834765b");
        public static string fieldFormula = "FieldSaveFormula";
        public static string fieldCalc="FieldSaveCalc";
        public static Schema schema;
        //检查当前schema是否已经存在
        public static Schema CheckSchemaExist(Guid guid)
        {
            // Scans every schema loaded in memory and returns the first one whose GUID matches, or
            // null when none does.
            IList<Schema> schemas = Schema.ListSchemas();
            foreach (Schema schema in schemas)
            {
                if (schema.GUID == guid)
                    return schema;
            }
            return null;
        }
        //add data to element
        public static void AddDataToElement(ElementId id, Document doc, string formula,string calcField)
        {

            
            Element elem = doc.GetElement(id);
            Entity entity = new Entity(schema);
            Field field ;
            Field fieldCalc;
            field = schema.GetField(fieldFormula);
            fieldCalc = schema.GetField(ExtensibleToolsFormula.fieldCalc);
            // When the current schema lacks either named field, a new schema with two string
            // fields is built and stored in the static field, so later calls reuse it.
            if (field == null || fieldCalc == null)
            {
                SchemaBuilder sBuilder = new SchemaBuilder(_guid);
                FieldBuilder fBuilder = sBuilder.AddSimpleField(fieldFormula, typeof(string));
                FieldBuilder fBuilderCalc = sBuilder.AddSimpleField(ExtensibleToolsFormula.fieldCalc, typeof(string));
                schema = sBuilder.Finish();
                entity = new Entity(schema);
                field = schema.GetField(fieldFormula);
                fieldCalc=schema.GetField(ExtensibleToolsFormula.fieldCalc);
            }
            entity.Set(field, formula);
            entity.Set(fieldCalc, calcField);
            // SetEntity replaces any entity of the same schema already on the element.
            elem.SetEntity(entity);
        }
        //get data from element
        public static bool GetDataFromElement(ElementId id, Document doc,out string formula,out string calcField)
        {
            bool result = false;
            formula = "";
            calcField = "";
            Element elem = doc.GetElement(id);
            if (elem == null)
                return result;
            Entity entity = elem.GetEntity(schema);
            // An invalid entity means the element holds no data under this schema, so the outputs
            // stay empty and false is returned.
            if (!entity.IsValid())
                return result;
            result = true;
            formula = entity.Get<string>(ExtensibleToolsFormula.fieldFormula);

            calcField= entity.Get<string>(ExtensibleToolsFormula.fieldCalc);
           
           
            return result;
        }
    }
}
