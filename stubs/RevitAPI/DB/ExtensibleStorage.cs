// Stand-in for Revit's API (not Revit): extensible storage — schemas kept for the session, entities kept on elements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }

    public class Field
    {
        internal Field(Schema schema, string name, Type valueType) { Schema = schema; FieldName = name; ValueType = valueType; }
        public string FieldName { get; }
        public Type ValueType { get; }
        public Schema Schema { get; }
    }

    public class Schema : IDisposable
    {
        public void Dispose() { }
        static readonly List<Schema> all = new List<Schema>();
        internal readonly List<Field> fields = new List<Field>();

        internal Schema(Guid guid) { GUID = guid; }

        public Guid GUID { get; }
        public string SchemaName { get; internal set; }
        public string VendorId { get; internal set; }
        public string Documentation { get; internal set; }
        public Guid ApplicationGUID { get; internal set; }
        public AccessLevel ReadAccessLevel { get; internal set; }
        public AccessLevel WriteAccessLevel { get; internal set; }
        public bool IsValidObject => true;

        public static IList<Schema> ListSchemas() => all.ToList();
        public static Schema Lookup(Guid guid) => all.FirstOrDefault(s => s.GUID == guid);
        public Field GetField(string name) => fields.FirstOrDefault(f => f.FieldName == name);
        public IList<Field> ListFields() => fields.ToList();
        public bool ReadAccessGranted() => true;
        public bool WriteAccessGranted() => true;

        internal static Schema Register(Schema s)
        {
            if (Lookup(s.GUID) != null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A schema with this GUID exists already.");
            all.Add(s);
            return s;
        }
    }

    public class SchemaBuilder
    {
        readonly Schema schema;
        public SchemaBuilder(Guid guid) { schema = new Schema(guid); }
        public void SetReadAccessLevel(AccessLevel level) { schema.ReadAccessLevel = level; }
        public void SetWriteAccessLevel(AccessLevel level) { schema.WriteAccessLevel = level; }
        public void SetVendorId(string vendorId) { schema.VendorId = vendorId; }
        public void SetApplicationGUID(Guid guid) { schema.ApplicationGUID = guid; }
        public void SetSchemaName(string name) { schema.SchemaName = name; }
        public void SetDocumentation(string text) { schema.Documentation = text; }
        public FieldBuilder AddSimpleField(string name, Type type) { var f = new Field(schema, name, type); schema.fields.Add(f); return new FieldBuilder(); }
        public Schema Finish() => Schema.Register(schema);
    }

    public class FieldBuilder
    {
        public FieldBuilder SetDocumentation(string text) => this;
    }

    public class Entity
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Entity(Guid guid) { Schema = Schema.Lookup(guid); }
        internal Entity(Entity other) { Schema = other.Schema; foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public Schema Schema { get; }
        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;
        public bool IsValid() => Schema != null;
        public bool IsValidObject => true;

        Field Check(string name)
        {
            if (Schema == null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The entity is not valid.");
            return Schema.GetField(name) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("No field " + name + " in the schema.");
        }

        public void Set<T>(Field field, T value) { Check(field.FieldName); values[field.FieldName] = value; }
        public void Set<T>(string fieldName, T value) { Check(fieldName); values[fieldName] = value; }
        public T Get<T>(Field field) => Get<T>(field.FieldName);
        public T Get<T>(string fieldName) { Check(fieldName); object v; return values.TryGetValue(fieldName, out v) ? (T)v : default(T); }
        public void Clear(string fieldName) { values.Remove(fieldName); }
    }
}
