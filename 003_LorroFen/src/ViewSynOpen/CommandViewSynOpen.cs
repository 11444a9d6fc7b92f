/*
 * Revit external command that opens a modeless view-synchronisation form once. It keeps three
 * things in the static ExecuteStatus: the selected views, the form, and a map from open views to
 * their zoom corners. Each run refreshes that map from the document's open views; only the first
 * run, while ExecuteStatus.flag is false, shows the form. The two nested IExternalEventHandler
 * classes do the API work the form requests, since a modeless form has to go through
 * ExternalEvent. One toggles views in the map and can close selected views; the other zooms
 * selected views to fit and records their corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace ViewSynOpen
{
    /// <summary>
    /// None of the shown code opens a transaction; it only reads views and changes their zoom or
    /// open state.
    /// </summary>
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandViewSynOpen : Autodesk.Revit.UI.IExternalCommand
    {

        #region 1、变量区
        /// <summary>
        /// 已选择的视图列表
        /// </summary>
        public List<UIView> SelectViewList;
        public Autodesk.Revit.DB.Document doc;   
        /// <summary>
        /// Static, so it outlives this command object and can still be raised from the form later.
        /// </summary>
        public static ExternalEvent exEvent;
        #endregion

        #region 核心程序
        /// <summary>
        /// Revit启动此外部命令入口函数,执行GUI窗体
        /// </summary>
        /// <returns>
        /// Succeeded 提交成功,Failed撤消所有操作
        /// </returns>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
     
            //1、获取 激活项目文档
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            this.doc = uiDoc.Document;
            IList<UIView> openViews = uiDoc.GetOpenUIViews();    
            // A fresh list on each run; it is published to ExecuteStatus only when the form is
            // shown, so the form and both handlers then share this one list instance.
            SelectViewList = new List<UIView>();
            
    
            //2、事件处理
            ViewEvent evExcute = new ViewEvent();
            CommandViewSynOpen.exEvent = ExternalEvent.Create(evExcute);
            TileWindowsEvent window = new TileWindowsEvent();
            // This second assignment replaces the first, so exEvent, and the value passed to the
            // form, raise TileWindowsEvent; the ViewEvent instance reaches the form only as a
            // handler object.
            CommandViewSynOpen.exEvent = ExternalEvent.Create(window);

            //3、视图窗体初始化，并传入各参数
            FormViewSyn form = new FormViewSyn(exEvent, evExcute, window, this.doc, this.SelectViewList);
            // Created once and kept across runs; both handlers also read and change it.
            if (ExecuteStatus.uiviewDic == null)
            {
                ExecuteStatus.uiviewDic = new Dictionary<UIView, IList<XYZ>>();
            }
            foreach(UIView uiView in openViews)
            {
                IList<XYZ> corners = uiView.GetZoomCorners();
                // Existing entries get refreshed corners and new views are added; views closed
                // since an earlier run are not removed here.
                if (!ExecuteStatus.uiviewDic.ContainsKey(uiView))
                {
                    ExecuteStatus.uiviewDic.Add(uiView, corners); 
                }
                else
                { ExecuteStatus.uiviewDic[uiView] = corners; }
              
            }

            // The form is shown only while flag is false. Later runs just refresh the zoom
            // corners.
            if (!ExecuteStatus.flag)
            {
                ExecuteStatus.SelectViewList = this.SelectViewList;
                ExecuteStatus.closeForm = form;
                form.Show();
                ExecuteStatus.flag = true;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion

        #region 3、事件处理
        /// <summary>
        /// 视图同步处理
        /// </summary>
        public class ViewEvent : Autodesk.Revit.UI.IExternalEventHandler
        {
            #region 任务处理
            /// <summary>
            /// 处理视图同步任务
            /// </summary>
            /// <param name="app"></param>
            public void Execute(Autodesk.Revit.UI.UIApplication app)
            {
                if (ExecuteStatus.uiviewDic == null)
                {
                    return;
                }
                if (ExecuteStatus.SelectViewList == null)
                {
                    return;
                }
                // Case-sensitive suffix check on the document path; for such documents only the
                // active view is toggled in the map, and nothing is closed.
                if(app.ActiveUIDocument.Document.PathName.EndsWith(".rvt"))
                {
                    Autodesk.Revit.DB.Document doc = app.ActiveUIDocument.Document;
                    // FirstOrDefault on a dictionary returns a default pair with a null Key when
                    // nothing matches, which is what the null test detects.
                    var uiview = ExecuteStatus.uiviewDic.FirstOrDefault(view => view.Key.ViewId.Equals(doc.ActiveView.Id));
                    if (uiview.Key != null)
                    {
                        ExecuteStatus.uiviewDic.Remove(uiview.Key);
                    }
                    else
                    {
                        // First throws if no open UI view has the active view's id; the new entry
                        // is stored with null corners.
                        ExecuteStatus.uiviewDic.Add(app.ActiveUIDocument.GetOpenUIViews().First(view => view.ViewId.Equals(doc.ActiveView.Id)), null);
                    }
                    return;
                }
                //1、取得已打开视图与已选择列表的交集
                var SelectUIViewList = app.ActiveUIDocument.GetOpenUIViews().Where(uiview => ExecuteStatus.SelectViewList.Any(SeleView => SeleView.ViewId.Equals(uiview.ViewId)));

                //2、遍历所选择的视图
                foreach (var UIView_1 in SelectUIViewList)
                {
                    // A view already in the map is closed and removed; one not in it is added with
                    // null corners, so the next call would close it.
                    var uiview = ExecuteStatus.uiviewDic.FirstOrDefault(view => view.Key.ViewId.Equals(UIView_1.ViewId));
                    if (uiview.Key != null)
                    {
                       
                        UIView_1.Close();
                        ExecuteStatus.uiviewDic.Remove(uiview.Key);
                    }
                    else
                    {
                        ExecuteStatus.uiviewDic.Add(UIView_1, null);
                    }
                }

            }
            #endregion

            #region 事件名称

            /// <summary>
            /// 返回外部事件的名称
            /// </summary>
            public string GetName()
            {
                return "ViewsSyndDockingPanelView";
            }
            #endregion
        }
        #endregion

        #region 2、多视图平铺处理
        public class TileWindowsEvent:Autodesk.Revit.UI.IExternalEventHandler
        {
            #region  多视图平铺任务
            /// <summary>
            /// 多视图平铺
            /// </summary>
            /// <param name="app"></param>
            public void Execute(Autodesk.Revit.UI.UIApplication app)
            {
                // There is nothing to zoom until the command has published the selected list.
                if (ExecuteStatus.SelectViewList == null)
                {
                    return;
                }
                if (ExecuteStatus.uiviewDic == null)
                {
                    ExecuteStatus.uiviewDic = new Dictionary<UIView, IList<XYZ>>();
                }

                IList<UIView> activeUIViewList = app.ActiveUIDocument.GetOpenUIViews();
                List<UIView> SelectUIViewList = new List<UIView>();

                //1、取得已打开视图中被选择的视图
                foreach (UIView uiView in activeUIViewList)
                {
                    foreach (UIView seleView in ExecuteStatus.SelectViewList)
                    {
                        // break stops after the first match, so each open view is added at most
                        // once, even if it is selected twice.
                        if (seleView.ViewId.Equals(uiView.ViewId))
                        {
                            SelectUIViewList.Add(uiView);
                            break;
                        }
                    }
                }

                //2、各视图缩放至适合大小，并记录其角点
                for (int i = 0; i < SelectUIViewList.Count; i++)
                {
                    UIView view = SelectUIViewList[i];
                    // Only zooms each view to fit; the windows themselves are not arranged here.
                    // The indexer adds or overwrites, replacing any null corners left by
                    // ViewEvent.
                    view.ZoomToFit();
                    ExecuteStatus.uiviewDic[view] = view.GetZoomCorners();
                }

            }
            #endregion

            #region 事件名称
            /// <summary>
            /// 返回外部事件的名称
            /// </summary>
            /// <returns>事件名称</returns>
            public string GetName()
            {
                return "TileWindowsEvent";
            } 
            #endregion
        }
        #endregion
    }
}
