// Stand-in for Revit's API (not Revit): links to other models and viewports on sheets. A link type reads the linked model
// file (see ModelFile) and reads it again when reloaded; its instances give that document.
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ModelPath
    {
        internal string path;
    }

    public class FilePath : ModelPath { public FilePath(string path) { this.path = path; } }

    public static class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string path) => new FilePath(path);
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.path;
    }

    public class RevitLinkOptions
    {
        public RevitLinkOptions(bool relative) { }
    }

    public class RevitLinkLoadResult { public ElementId ElementId { get; internal set; } }

    public class RevitLinkType : ElementType
    {
        internal Document linked;
        internal string path;

        RevitLinkType() { Category = Category.Of(BuiltInCategory.OST_RvtLinks); }

        public static RevitLinkLoadResult Create(Document document, ModelPath path, RevitLinkOptions options)
        {
            var type = document.AddElement(new RevitLinkType { path = Path.GetFullPath(path.path), Name = Path.GetFileName(path.path) });
            type.Load();
            return new RevitLinkLoadResult { ElementId = type.Id };
        }

        /// <summary>Reads the linked model file again.</summary>
        public void Load() { linked = ModelFile.Read(doc.Application, path); }
    }

    public class RevitLinkInstance : Element
    {
        RevitLinkInstance() { Category = Category.Of(BuiltInCategory.OST_RvtLinks); }

        public static RevitLinkInstance Create(Document document, ElementId revitLinkTypeId)
        {
            var instance = document.AddElement(new RevitLinkInstance());
            instance.ChangeTypeId(revitLinkTypeId);
            instance.Name = document.GetElement(revitLinkTypeId).Name;
            return instance;
        }

        public Document GetLinkDocument() => (doc.GetElement(GetTypeId()) as RevitLinkType)?.linked;
        /// <summary>Links are placed origin to origin in the stand-in.</summary>
        public Transform GetTransform() => Transform.Identity;
    }

    public class Viewport : Element
    {
        Viewport() { Category = Category.Of(BuiltInCategory.OST_Viewports); }
        public ElementId SheetId { get; private set; }
        public ElementId ViewId { get; private set; }

        /// <summary>A view stands on one sheet at most; schedules and sheets are not placed this way.</summary>
        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId) =>
            document.GetElement(viewSheetId) is ViewSheet && document.GetElement(viewId) is View v && !(v is ViewSheet)
            && !document.All.OfType<Viewport>().Any(p => p.ViewId == viewId);

        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            if (!CanAddViewToSheet(document, viewSheetId, viewId)) throw new Autodesk.Revit.Exceptions.ArgumentException("The view cannot be added to the sheet.");
            var port = document.AddElement(new Viewport { SheetId = viewSheetId, ViewId = viewId });
            port.Location = new LocationPoint(point, 0);
            port.Name = document.GetElement(viewId).Name;
            return port;
        }

        internal override bool DependsOn(ElementId id) => SheetId == id || ViewId == id || base.DependsOn(id);
    }
}
