using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TorroTix
{
    /// <summary>
    /// 图纸的图层显示和生成实例的参数
    /// </summary>
    public partial class LinkedDwgHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkedDwgHelper(Document doc, ImportInstance linkedDwginst) : this(linkedDwginst)
        {
        }

        /// <summary>
        /// 视图中的第一张图纸；与另一构造函数一样先做授权检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkedDwgHelper(Document doc, View view) : this(new FilteredElementCollector(doc, view.Id).OfClass(typeof(ImportInstance)).Cast<ImportInstance>().First())
        {
        }

        public List<string> GetAlllayers()
        {
            return GetCanControlvisibleyLayers();
        }

        public List<string> GetAllLayers()
        {
            return GetCanControlvisibleyLayers();
        }

        public void SetLayerVisibility(string layerName, bool bvisible)
        {
            SetVisibleLayers(new List<string> { layerName }, bvisible);
        }

        /// <summary>
        /// 图纸上各块参照的块名、插入点、范围、转角和图层
        /// </summary>
        public List<CADBlockInfo> GetCADBlockInfoFromImportInst(ImportInstance dwgInst)
        {
            return GetBlockInstances(null, null).Select(blk => new CADBlockInfo(blk.Symbol.Name, blk.Transform.Origin, blk.GetInstanceGeometry().GetBoundingBox()
                , System.Math.Atan2(blk.Transform.BasisX.Y, blk.Transform.BasisX.X), (m_doc.GetElement(blk.GraphicsStyleId) as GraphicsStyle).GraphicsStyleCategory.Name, m_doc)).ToList();
        }

        public void SetAllLayersToVisible()
        {
            SetVisibleLayers(GetCanControlvisibleyLayers(), true);
        }

        /// <summary>
        /// 在活动视图中隐藏或显示图纸的图层：图层按其线样式的id(文字)给出
        /// </summary>
        public static void SetDisplayLayerHidden(UIApplication uiapp, ImportInstance dwgInst, bool bHidden, List<string> layers)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            using (Transaction transaction = new Transaction(doc, "SetDisplayLayerHidden"))
            {
                transaction.Start();
                foreach (string id in layers)
                {
                    GraphicsStyle style = doc.GetElement(new ElementId(int.Parse(id))) as GraphicsStyle;
                    style?.GraphicsStyleCategory.set_Visible(doc.ActiveView, !bHidden);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// 按对齐方式设实例相对标高的偏移：参数表中的底部偏移(mm)，没有时为0
        /// </summary>
        private bool SetInstanceOffsetParameter(FamilyInstance inst, List<InstanceParameter> instParaList, double levelElevation, int alignStyle)
        {
            Parameter offset = inst.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM);
            if (offset == null || offset.IsReadOnly)
                return false;
            InstanceParameter item = instParaList?.FirstOrDefault(p => (p.RevitPara.Definition as InternalDefinition)?.BuiltInParameter == BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM
                && p.ParaValue != null && p.ParaValue.ToString() != string.Empty);
            double value = item == null ? 0 : double.Parse(item.ParaValue.ToString()) / 304.8;
            return offset.Set(value);
        }

        /// <summary>
        /// 设参数表中有值的实例参数(同名参数)；有一个设不上时返回false
        /// </summary>
        private bool SetInstanceParameter(FamilyInstance inst, List<InstanceParameter> instParaList, Element host)
        {
            if (instParaList == null)
                return true;
            foreach (InstanceParameter item in instParaList)
            {
                if (item.ParaValue == null || item.ParaValue.ToString() == string.Empty)
                    continue;
                Parameter para = inst.LookupParameter(item.RevitPara.Definition.Name);
                if (para == null || para.IsReadOnly)
                    continue;
                bool set = para.StorageType == StorageType.String ? para.Set(item.ParaValue.ToString()) : para.SetValueString(item.ParaValue.ToString());
                if (!set)
                    return false;
            }
            return true;
        }
    }
}
