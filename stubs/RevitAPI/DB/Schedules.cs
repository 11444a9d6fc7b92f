// Stand-in for Revit's API (not Revit): schedules. A schedule lists the elements of one category; its fields are the
// parameters it shows, by name.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ScheduleField
    {
        internal ScheduleDefinition owner;
        internal string name;
        public string GetName() => name;

        /// <summary>The id of the parameter of that name on the category's elements or types.</summary>
        public ElementId ParameterId =>
            owner.schedule.Document.All.Where(e => e.Category?.Id == owner.CategoryId).SelectMany(e => e.parameters).FirstOrDefault(p => p.Definition.Name == name)?.Id ?? ElementId.InvalidElementId;
    }

    public class ScheduleDefinition
    {
        internal ViewSchedule schedule;
        internal readonly List<ScheduleField> fields = new List<ScheduleField>();
        public ElementId CategoryId { get; internal set; }
        public int GetFieldCount() => fields.Count;
        public ScheduleField GetField(int index) => fields[index];
    }

    public class ViewSchedule : View
    {
        ViewSchedule() { viewType = ViewType.Schedule; }
        public ScheduleDefinition Definition { get; private set; }

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            var schedule = document.AddElement(new ViewSchedule());
            schedule.Definition = new ScheduleDefinition { schedule = schedule, CategoryId = categoryId };
            schedule.Name = (Category.GetCategory(document, categoryId)?.Name ?? "") + "明细表";
            return schedule;
        }

        internal void AddField(string name) => Definition.fields.Add(new ScheduleField { owner = Definition, name = name });

        /// <summary>Writes the schedule as text: a heading row of its fields, then a row for each element of its category, its values as the schedule shows them.</summary>
        public void Export(string folder, string name, ViewScheduleExportOptions options)
        {
            string q = options.TextQualifier == ExportTextQualifier.DoubleQuote ? "\"" : options.TextQualifier == ExportTextQualifier.Quote ? "'" : "";
            System.Func<IEnumerable<string>, string> row = cells => string.Join(options.FieldDelimiter, cells.Select(c => q + c + q));
            var lines = new List<string> { row(Definition.fields.Select(f => f.name)) };
            foreach (var e in Document.All.Where(x => !(x is ElementType) && x.Category?.Id == Definition.CategoryId))
                lines.Add(row(Definition.fields.Select(f => e.LookupParameter(f.name)?.AsValueString() ?? "")));
            System.IO.File.WriteAllLines(System.IO.Path.Combine(folder.Replace('\\', '/'), name), lines);
        }
    }

    public enum ExportTextQualifier { None, Quote, DoubleQuote }

    public class ViewScheduleExportOptions
    {
        public string FieldDelimiter { get; set; } = "\t";
        public ExportTextQualifier TextQualifier { get; set; } = ExportTextQualifier.DoubleQuote;
    }
}
