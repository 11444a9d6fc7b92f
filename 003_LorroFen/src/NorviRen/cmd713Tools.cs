using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace NorviRen
{
    /// <summary>
    /// U形绕管用到的小工具
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 下一次提交事务时删去警告，不弹出（同 HideWarning）
        /// </summary>
        public static void SuppressErrors(UIApplication uiapp)
        {
            new BRABETRA.HideWarning().Execute(uiapp.ActiveUIDocument.Document);
        }

        public static Level GetLevel(Document doc, ElementId id)
        {
            return doc.GetElement(id) as Level;
        }

        public static double GetElevation(Document doc, Level level)
        {
            return level.Elevation;
        }

        /// <summary>
        /// 图元属于这个类别
        /// </summary>
        public static bool HasOwnerFamily(this Element elem, BuiltInCategory category)
        {
            return elem.Category != null && elem.Category.Id.IntegerValue == (int)category;
        }
    }

    public partial class cmd713
    {
        /// <summary>
        /// 选一根管线，按 Esc 时为 null
        /// </summary>
        Reference PickOnePipe(UIDocument uiDoc)
        {
            try
            {
                return uiDoc.Selection.PickObject(ObjectType.Element, new PipeDuctCableTrayFilter(), "请选择要绕行的管线");
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// 在一个事务里用喷淋翻模的 U 形绕管连接两根管线
        /// </summary>
        void CreateUPipes(Document doc, PipingSystemType pipingType, Level level, XYZ pt1, XYZ pt2, Connector conn1, Connector conn2, PipeType pt, double heightOffset, int size)
        {
            using (Transaction trans = new Transaction(doc, "U形绕管"))
            {
                trans.Start();
                new SprinklerPipeImportCommand().CreateUPipes(doc, pipingType, level, pt1, pt2, conn1, conn2, pt, heightOffset, size);
                trans.Commit();
            }
        }
    }
}
