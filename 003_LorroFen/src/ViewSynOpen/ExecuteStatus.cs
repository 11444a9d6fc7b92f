using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ViewSynOpen
{
    /// <summary>
    /// 包括三个存储值和一个窗体对象
    /// </summary>
    static class ExecuteStatus
    {
        /// <summary>
        /// 窗体打开标志值，初始为False
        /// </summary>
        public static bool flag { get; set; }
        /// <summary>
        /// 视图及其缩放角点
        /// </summary>
        public static Dictionary<UIView, IList<XYZ>> uiviewDic { get; set; }
        /// <summary>
        /// 已选择的视图列表
        /// </summary>
        public static IList<UIView> SelectViewList { get; set; }
        /// <summary>
        /// 窗体对象
        /// </summary>
        public static FormViewSyn closeForm { get; set; }
    }
}
