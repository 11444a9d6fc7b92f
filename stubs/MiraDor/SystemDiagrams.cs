// Stand-in for the MiraDor system-diagram generators (not them): each would draw a whole electrical or plumbing system
// diagram, and nothing here shows how. Each takes the document from the UI application, gathers the elements of its
// kind of system and reports what it found in the message. It draws nothing.
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace MiraDor
{
    public abstract class SystemDiagram
    {
        readonly string system;
        readonly BuiltInCategory[] categories;

        protected SystemDiagram(string system, params BuiltInCategory[] categories)
        {
            this.system = system;
            this.categories = categories;
        }

        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            return Execute(commandData.Application, ref messages, elements) ? Result.Succeeded : Result.Failed;
        }

        /// <summary>Reports the elements of the system, by category; false when the model has none.</summary>
        public bool Execute(UIApplication uiApp, ref string messages, ElementSet elements)
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            var found = categories
                .Select(c => new { Category.GetCategory(doc, c).Name, Count = new FilteredElementCollector(doc).OfCategory(c).WhereElementIsNotElementType().GetElementCount() })
                .Where(x => x.Count > 0).ToList();
            messages = found.Count == 0 ? system + "：模型中没有该系统的构件" : system + "：" + string.Join("，", found.Select(x => x.Name + " " + x.Count));
            return found.Count > 0;
        }
    }
}

namespace MiraDor.Electrical
{
    public class CreateFireControlSystem : SystemDiagram
    {
        public CreateFireControlSystem() : base("电消防系统", BuiltInCategory.OST_FireAlarmDevices, BuiltInCategory.OST_ElectricalCircuit) { }
    }

    public class CreatePowerSupplySystem : SystemDiagram
    {
        public CreatePowerSupplySystem() : base("供电系统", BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_LightingFixtures, BuiltInCategory.OST_ElectricalCircuit) { }
    }
}

namespace MiraDor.Plumbing
{
    public class CreateSprinklingSystem : SystemDiagram
    {
        public CreateSprinklingSystem() : base("喷淋系统", BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory) { }
    }

    public class CreateWaterSupplySystem : SystemDiagram
    {
        public CreateWaterSupplySystem() : base("给水系统", BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory) { }
    }

    public class CreateDrainageSystem : SystemDiagram
    {
        public CreateDrainageSystem() : base("排水系统", BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory) { }
    }
}
