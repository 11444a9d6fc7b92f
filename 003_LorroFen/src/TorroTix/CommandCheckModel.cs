/*
 * Opens the model-check form as a modeless window from a Revit external command, once the active
 * view and document have passed a few checks. Before the form is shown, the active view must be a
 * floor plan and the shared parameters the check needs must be bound in the document. The command
 * creates one ModalLessEventWrap and gives it to the form, then hands over the document and UI
 * document, so the form has them when it loads. TransactionMode.Manual means Revit opens no
 * transaction for this command.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Document = Autodesk.Revit.DB.Document;
using System.Windows.Forms.VisualStyles;


namespace TorroTix
{
    /// <summary>
    /// 检查模型的命令
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    [JournalingAttribute(JournalingMode.NoCommandData)]
    public class CommandCheckModel : Autodesk.Revit.UI.IExternalCommand
    {
        FormCheckModel m_frm;        // 指向显示的modeless窗体
        ModalLessEventWrap m_modelLessEvent;              // 监控事件

        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            string appVer = commandData.Application.Application.VersionName == "2022" ? "2.2.1.6" : "2.2.1.2";
            // If this command instance already holds a form, that form is brought to the front
            // instead of a second one being created.
            if (m_frm != null)
            {
                m_frm.Focus();
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            m_frm = new FormCheckModel();
            // The same wrap object is kept in the field and passed to the form, so whatever the
            // form writes into it on closing can be read through this command's field.
            m_frm.ModalLessEventWrap = m_modelLessEvent = new ModalLessEventWrap();
            Autodesk.Revit.ApplicationServices.Application app = commandData.Application.Application;    // Revit应用
            Document doc = commandData.Application.ActiveUIDocument.Document;                // 活动的文档
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            try
            {
                // The as-cast gives null for any active view that is not a ViewPlan, and that case
                // is returned to Revit through message.
                Autodesk.Revit.DB.ViewPlan currentView = doc.ActiveView as Autodesk.Revit.DB.ViewPlan;
                if (currentView == null)
                {
                    message = "检查模型均需在平面视图操作";
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // ViewPlan covers other plan kinds as well, so this second test lets only
                // ViewType.FloorPlan through and warns the user for anything else.
                if (currentView.ViewType != ViewType.FloorPlan)
                {
                    MessageBox.Show("操作需要在平面视图中进行!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }
                UnitType unitType = UnitType.UT_Length;
                DllTool dllTool = new DllTool();
                if (!dllTool.CheckModelParameterBindingExist(doc, unitType))
                {
                    MessageBox.Show("缺乏设置检查模型功能的必要参数，请重新加载建模大师族库中参数文件 里的共享参数!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // ActiveDoc is set before Show because the form's Load handler reads the
                // document's path and its levels and elements at once.
                m_frm.ActiveDoc = doc;
                m_frm.UIDoc = uidoc;
                // Show is non-modal and returns at once, so the command reports Succeeded while
                // the form stays open.
                m_frm.Show();
            }
            catch (UnlockExpiredException ex)
            {
                // An expired licence is shown in a dialog and then rethrown to Revit, while any
                // other exception becomes a Failed result carrying its message.
                TaskDialog.Show("Exception", "授权到期" + ex.ToString());
                throw ex;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
