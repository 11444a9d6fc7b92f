using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;

/// <summary>
/// Reads and writes the two extensible-storage schemas: the free-edition mark on model types and
/// the converter run mark.
/// </summary>
public class ExtensibleTools
{
    /// <summary>
    /// These GUIDs identify the schemas stored in saved documents; changing them would orphan the
    /// marks already written into existing files.
    /// </summary>
    public static Guid _guid = new Guid("87aaad89-6f1b-45e1-9397-2985e1560a02");
    public static Guid _guidRunMark = new Guid("0B50624F-E1EE-4494-8D58-1F409C82A053");
    /// <summary>
    /// The field name is part of the stored schema definition, so it must stay the same for as long
    /// as the GUID does.
    /// </summary>
    public static string fieldName = "Time";
    public static string fieldNameRunMark = "Run";
    /// <summary>
    /// Schema handles are cached in static fields for the Revit session and are shared by every
    /// open document.
    /// </summary>
    public static Schema schema = null;
    public static Schema schemaRunMark = null;

    public static Guid appGuid;

    /// <summary>
    /// Sets the cached schema field as a side effect, even though the GUID comes in as a parameter.
    /// </summary>
    public static Schema CheckSchemaExist(Guid guid)
    {
        // Schema.ListSchemas covers every schema in memory for the session, so a schema loaded
        // with any open document is found.
        IList<Schema> schemas = Schema.ListSchemas();
        foreach (Schema s in schemas)
        {
            if (s.GUID.Equals(guid))
            {
                schema = s;
                return s;
            }
        }
        return null;
    }

    public static Schema CheckRunMarkSchemaExist(Guid guid)
    {
        IList<Schema> schemas = Schema.ListSchemas();
        foreach (Schema s in schemas)
        {
            if (s.GUID.Equals(guid))
            {
                schemaRunMark = s;
                return s;
            }
        }
        return null;
    }

    public static void ChangeDataToElement(ElementId id, Document doc, string value)
    {
        Element element = VerTools.GetElement(doc, id);
        // This step runs only if the schema was already cached; otherwise the call returns without
        // touching the element.
        if (schema == null)
        {
            return;
        }
        CheckSchemaExist(_guid);

        if (schema == null)
            return;

        try
        {
            // Deleting the entity is what clears the mark; the value argument is never written to
            // the element.
            if (schema != null)
            {
                Entity ent = element.GetEntity(schema);
                if (ent != null)
                {
                    element.DeleteEntity(schema);
                }
            }
        }
        catch (System.Exception ex)
        {
            // Failures are shown to the user instead of being thrown, so the caller carries on and
            // commits its transaction either way.
            TaskDialog.Show("operDataError", ex.Message);
        }
    }

    public static void AddDataToElement(ElementId id, Document doc)
    {
        Element element = VerTools.GetElement(doc, id);
        // The schema is created only once per session, and only when no schema with this GUID is
        // already loaded, because building one that already exists is not allowed.
        if (schema == null)
        {
            CheckSchemaExist(_guid);
            if (schema == null)
            {
                SchemaBuilder schemaB = new SchemaBuilder(_guid);
                // Public read and write access lets any add-in see and clear these entities.
                schemaB.SetReadAccessLevel(AccessLevel.Public);
                schemaB.SetWriteAccessLevel(AccessLevel.Public);
                schemaB.SetVendorId("DORVEDOR");
                schemaB.SetApplicationGUID(appGuid);
                schemaB.SetSchemaName("Revit_BIM");
                schemaB.SetDocumentation("QM");
                schemaB.AddSimpleField(fieldName, typeof(string));
                schema = schemaB.Finish();
            }
        }

        // SetEntity replaces any existing entity for this schema, so marking the same element
        // twice leaves a single "1".
        Entity ent = new Entity(schema);
        Field field = schema.GetField(fieldName);
        ent.Set<string>(field, "1");
        element.SetEntity(ent);
    }

    /// <summary>
    /// Mirrors AddDataToElement, but uses the separate run-mark schema and field, so the mark it
    /// sets is not the one CanSave scans.
    /// </summary>
    public static void AddDataMarkRunConverter(ElementId id, Document doc)
    {
        Element element = VerTools.GetElement(doc, id);
        if (schemaRunMark == null)
        {
            CheckRunMarkSchemaExist(_guidRunMark);
            if (schemaRunMark == null)
            {
                SchemaBuilder schemaB = new SchemaBuilder(_guidRunMark);
                schemaB.SetReadAccessLevel(AccessLevel.Public);
                schemaB.SetWriteAccessLevel(AccessLevel.Public);
                schemaB.SetVendorId("DORVEDOR");
                schemaB.SetApplicationGUID(appGuid);
                schemaB.SetSchemaName("Revit_CAD");
                schemaB.SetDocumentation("QM");
                schemaB.AddSimpleField(fieldNameRunMark, typeof(string));
                schemaRunMark = schemaB.Finish();
            }
        }

        Entity ent = new Entity(schemaRunMark);
        Field field = schemaRunMark.GetField(fieldNameRunMark);
        ent.Set<string>(field, "1");
        element.SetEntity(ent);
    }
}
