/*
 * Runs a Revit command that checks a lock through DllTool, lets the user pick floors inside linked
 * models, and opens NetHeightAnalysisFloorForm to collect host-model elements above those floors.
 * In one branch it then lists the results and can jump to them. State passes between the command,
 * the form and later steps through the static DataClass properties. mapIdToElementIds is reset at
 * the start of each run, filled by the form and pruned after the jump list closes.
 * FloorFilterDocLink limits picking to floors inside link instances. TurnToElement and the mark
 * event are raised as external events, so they run outside this command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using View = Autodesk.Revit.DB.View;

namespace NetHeightAnalysis
{
    //打开NetHeightAnalysisFloorForm窗体

  [TransactionAttribute(TransactionMode.Manual)]

  public class NetHeightAnalysis:IExternalCommand
  {

      /// <summary>
      /// Set in Execute from the active UI document; the command reads it later when it sets the
      /// active view and opens its transaction.
      /// </summary>
      private Document doc = null;
      private Autodesk.Revit.ApplicationServices.Application app;
      /// <summary>
      /// Revit calls this when the command is run; the returned Result tells Revit whether the
      /// command succeeded, was cancelled or failed.
      /// </summary>
      public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
      {
              UIApplication uiapp = commandData.Application;
              UIDocument uidoc = commandData.Application.ActiveUIDocument;

                  app = commandData.Application.Application;
                  doc = uidoc.Document;
                  IntPtr hwnd = Process.GetCurrentProcess().MainWindowHandle;
                  DllTool dt = new DllTool();
                  UIOptions uiop = new UIOptions();
                  // Created up front so that its ExEvent can be handed to the floor form and its
                  // MarkLinkedEvent raised after the jump list closes.
                  MarkExternalEvent MarkEvent = new MarkExternalEvent();
              // Built now but raised only after the user confirms in the jump list; its handler
              // shows the element whose id is passed to the constructor here.
              ExternalEvent TurntoElementEvent = ExternalEvent.Create(new TurnToElement(new ElementId(1)));
              Result result;
              try
              {
                  // Each DllTool result is trimmed and compared with the string "0"; any other
                  // value here leads to the branch that goes on to check expiry.
                  bool success = dt.lic_is_nbr_issued()
                          .Trim() != ("0");
                  if (success)
                  {
                        // Here only the string "0" counts as valid; every other value shows the
                        // replacement message instead.
                        bool isValid = dt.lic_is_expired()
                                  .Trim() == "0";
                      if (isValid)
                      {
                          TaskDialog dialog = new TaskDialog("")
                          {
                              Title = "启动提示",
                              CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Cancel | Autodesk.Revit.UI.TaskDialogCommonButtons.Ok,
                              DefaultButton = Autodesk.Revit.UI.TaskDialogResult.Ok,
                              MainInstruction = "启动",
                              MainContent = "【嵌入式软件加密锁】检测正常！",
                          };

                          // In each of the three dialogs, Cancel ends the command as Cancelled;
                          // pressing Ok goes on to the selection step below.
                          if (Autodesk.Revit.UI.TaskDialogResult.Cancel == dialog.Show())
                          {
                              return Result.Cancelled;
                          }
                      }
                  else
                      {
                          TaskDialog dialog = new TaskDialog("")
                          {
                              Title = "启动提示",
                              CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Cancel | Autodesk.Revit.UI.TaskDialogCommonButtons.Ok,
                              DefaultButton = Autodesk.Revit.UI.TaskDialogResult.Ok,
                              MainInstruction = "启动",
                              MainContent = "当前加密狗使用时间过长，过期作废，请更换！",
                          };

                          if (Autodesk.Revit.UI.TaskDialogResult.Cancel == dialog.Show())
                          {
                              return Result.Cancelled;
                          }
                      }
                  }
                  else
                  {
                      // The title and main instruction show the DllTool values themselves, so the
                      // raw detail text reaches the user.
                      TaskDialog dialog = new TaskDialog("")
                      {
                          Title = "其他提示--" + dt.lic_get_last_err_details(),
                          CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Cancel | Autodesk.Revit.UI.TaskDialogCommonButtons.Ok,
                          DefaultButton = Autodesk.Revit.UI.TaskDialogResult.Ok,
                          MainInstruction = dt.lic_is_nbr_issued().Trim(),
                          MainContent = "【嵌入式软件加密锁】检测失败！",
                          FooterText = "详细错误",
                      };

                      if (Autodesk.Revit.UI.TaskDialogResult.Cancel == dialog.Show())
                      {
                          return Result.Cancelled;
                      }
                  }
                  // Replaces the default UIOptions with what UIOptions.Read returns;
                  // CurrentElementId must parse as an int, or int.Parse throws and the catch
                  // returns Failed.
                  uiop = UIOptions.Read();
                  ElementId eid = new ElementId(int.Parse(uiop.CurrentElementId));
                  // Each run starts with an empty map, so results from an earlier run are not
                  // shown; the floor form adds one entry per picked floor.
                  DataClass.mapIdToElementIds = new Dictionary<ElementId, List<ElementId>>();
                  // Both branches pick linked floors and show the floor form the same way; only
                  // the branch taken when HasCurrentSelection is true goes on to show results and
                  // the jump list.
                  if (uiop.HasCurrentSelection != true)
                  {
                      Autodesk.Revit.UI.Selection.Selection selection = uidoc.Selection;
                      FloorFilterDocLink floorFilter = new FloorFilterDocLink();
                      // Set before the form opens because the form's Load handler reads link
                      // documents from the picked references only when the mode is Selectlink.
                      DataClass.selectmode = Selectmode.Selectlink;
                      // FloorFilterDocLink makes only floors inside link instances pickable;
                      // pressing Esc makes Revit throw, and the catch below turns that into
                      // Failed.
                      IList<Reference> pickedRefs = selection.PickObjects(ObjectType.LinkedElement, floorFilter, "Select Links Floor");
                      NetHeightAnalysisFloorForm floorForm = new NetHeightAnalysisFloorForm(uiapp, pickedRefs);
                      floorForm.exevent = MarkEvent.ExEvent;
                      // ShowDialog blocks until the form closes; the form's OK button fills
                      // DataClass.mapIdToElementIds before it sets DialogResult to OK.
                      floorForm.ShowDialog();
                      if (floorForm.DialogResult == DialogResult.Cancel)
                      {
                          result = Autodesk.Revit.UI.Result.Cancelled;
                      }

                      else
                      {
                          result = Autodesk.Revit.UI.Result.Succeeded;
                      }
                  }
                  else
                  {
                      Autodesk.Revit.UI.Selection.Selection selection = uiapp.ActiveUIDocument.Selection;
                      FloorFilterDocLink floorFilter = new FloorFilterDocLink();
                      DataClass.selectmode = Selectmode.Selectlink;
                      IList<Reference> pickedRefs = selection.PickObjects(ObjectType.LinkedElement, floorFilter, "Select Links Floor");
                      NetHeightAnalysisFloorForm floorForm = new NetHeightAnalysisFloorForm(uiapp, pickedRefs);
                      floorForm.exevent = MarkEvent.ExEvent;
                      floorForm.ShowDialog();

                      if (floorForm.DialogResult == DialogResult.Cancel)
                      {
                          result = Autodesk.Revit.UI.Result.Cancelled;
                      }
                      // The map shown here is the one the floor form filled during ShowDialog
                      // above.
                      TaskDialog.Show("Result", DataClass.mapIdToElementIds.GetTaskDialogResult());
                      StiringListClass.Writedata("MapFLoor");
                      // Indexing Count - 1 reads the last entry of StiringListClass.strList, so
                      // the list must hold at least one entry after Writedata runs.
                      TaskDialog.Show("123", StiringListClass.strList[StiringListClass.strList.Count - 1].ToString());
                      // The using block disposes the jump list form when it is done; its entries
                      // come from strList, and the first one is preselected.
                      using (UIJumpViewForm lf = new UIJumpViewForm(StiringListClass.strList))
                      {
                          // OK comes from the OK button, from Enter, or from a double-click on an
                          // entry.
                          if (lf.ShowDialog() == DialogResult.OK)
                          {
                              // eid comes from the UIOptions read above; the as-cast gives null if
                              // that element is not a View.
                              uidoc.ActiveView = doc.GetElement(eid) as View;
                              DataClass.selectlink = SelectLink.FloorLink;
                              // Raise only queues each handler; Revit runs TurnToElement and the
                              // mark handler later, outside this command and its transaction.
                              TurntoElementEvent.Raise();
                              MarkEvent.MarkLinkedEvent.Raise();
                              // The transaction wraps only Regenerate, so the document is updated
                              // before the command returns.
                              Transaction trans = new Transaction(doc, "净高分析");
                              trans.Start();
                              doc.Regenerate();
                              trans.Commit();
                          }
                          // Each entry is split on '-' and its trimmed second part is matched
                          // against the ToString of the map keys; for "F1 - 305" the key whose
                          // text is "305" is removed.
                          foreach (string name in StiringListClass.strList)
                          {
                              DataClass.mapIdToElementIds.Remove(DataClass.mapIdToElementIds.Where(pair => pair.Key.ToString() == name.Split('-')[1].Trim()).FirstOrDefault().Key);
                          }
                      }
                      result = Autodesk.Revit.UI.Result.Succeeded;

                  }
              }

              catch (Exception ex)
              {
                  // Any exception, including one from PickObjects or int.Parse, shows its message
                  // with a request to contact the administrator and ends the command as Failed.
                  TaskDialog.Show("Revit", ex.Message + "\n请联系管理员处理解决");
                  result = Autodesk.Revit.UI.Result.Failed;
                  return result;
              }
              // Every path that leaves the try block normally returns Succeeded here.
              result = Autodesk.Revit.UI.Result.Succeeded;
              return result;

      }

  }


    /// <summary>
    /// Lets only elements in the Generic Models category be picked directly; AllowReference returns
    /// false for every reference.
    /// </summary>
    public class RoomFilterDocIn : ISelectionFilter  //ovid RoomFilter
    {
        public bool AllowElement(Element elem)
        {
            bool isLinkInstance = true;
            if (null != elem.Category && elem.Category.Id.IntegerValue==(int)BuiltInCategory.OST_GenericModel )
                isLinkInstance = true;
            else
                isLinkInstance = false;
            return isLinkInstance;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    /// <summary>
    /// Accepts only elements in the Floors category; AllowReference returns false for every
    /// reference.
    /// </summary>
    public class FloorFilterDocIn : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            bool isLinkInstance = true;
            //right selection is floor
            if (null != elem.Category && elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors)
                isLinkInstance = true;
            else
                isLinkInstance = false;
            return isLinkInstance;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    /// <summary>
    /// Only link instances pass as elements, so picks are allowed only through linked references
    /// checked in AllowReference.
    /// </summary>
    class FloorFilterDocLink : ISelectionFilter
    {
        /// <summary>
        /// Set by each AllowElement call and read by AllowReference, so AllowReference depends on
        /// Revit having called AllowElement for the link instance first; a non-link element leaves
        /// it null.
        /// </summary>
        private RevitLinkInstance m_currentInstance;

        public bool AllowElement(Element e)
        {
            // 记下链接实例，AllowReference在它的文档中找楼板
            this.m_currentInstance = e as RevitLinkInstance;
            return e is RevitLinkInstance;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            // LinkedElementId is an id inside the link's document, so the lookup goes through the
            // link instance's document rather than the host's.
            Document ldoc = this.m_currentInstance.GetLinkDocument();
            Element ele = ldoc.GetElement(refer.LinkedElementId);
            bool isLinkInstance = (null != ele.Category && ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors);
            bool isFloorInstance = ele is Floor;
            // A reference passes only when it is in the Floors category and is also a Floor
            // object.
            return isLinkInstance & isFloorInstance;
        }
    }

    class RoomFilterDocLink : ISelectionFilter
    {
        private RevitLinkInstance m_currentInstance;

        public bool AllowElement(Element e)
        {
            return false;
        }

        /// <summary>
        /// Uses the same lookup as FloorFilterDocLink.AllowReference, but accepts only Room objects
        /// in the Rooms category of the linked document.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ point)
        {
            Document ldoc = this.m_currentInstance.GetLinkDocument();
            Element ele = ldoc.GetElement(refer.LinkedElementId);
            bool isLinkInstance = (null != ele.Category && ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms);
            bool isRoomInstance = ele is Autodesk.Revit.DB.Architecture.Room;
            return isLinkInstance & isRoomInstance;
        }
    }

    /// <summary>
    /// Works as an external event handler: Revit calls Execute when the event is raised and the API
    /// is available, and Execute passes the stored element to ShowElements.
    /// </summary>
    public class TurnToElement: IExternalEventHandler
    {
        /// <summary>
        /// Fixed at construction, so each raise of the event shows the same element.
        /// </summary>
        private ElementId EId;

        public TurnToElement(ElementId Eid) { this.EId = Eid; }
        public void Execute(UIApplication app)
        {
 
            // The element is looked up in whichever document is active when the handler runs, not
            // in the one active when the event was created.
            Document doc = app.ActiveUIDocument.Document;
          
            app.ActiveUIDocument.ShowElements(doc.GetElement(EId));
        }
        public String GetName()
        {
            return "FloorRoomFinishedRate";
        }
    }

    /// <summary>
    /// Wraps a raw window handle so it can be used where WinForms expects an IWin32Window, such as
    /// the owner passed to ShowDialog.
    /// </summary>
    public class OTWindowHandle : IWin32Window
    {
        private IntPtr _hwnd;
        public OTWindowHandle(IntPtr handle)
        {
            this._hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }

    /// <summary>
    /// Static state shared between the command and NetHeightAnalysisFloorForm; values persist
    /// across command runs until reassigned, as the command does with mapIdToElementIds at the
    /// start of each run.
    /// </summary>
    class DataClass   //带入数据类
    {
        public static string Changeheight { get; set; }
        /// <summary>
        /// Replaced with a new empty dictionary by each linkedfloorheight call.
        /// </summary>
        public static Dictionary<ElementId, string> MapEidToChange { get; set; }
        /// <summary>
        /// Keys are floor ids from linked documents; values are the host-document element ids that
        /// the form found over each floor.
        /// </summary>
        public static Dictionary<ElementId, List<ElementId>> mapIdToElementIds { get; set; }
        public static void Writedata1(string changeheight)//写入需要扩大的高度数据
        {
            Changeheight = changeheight;
        }
        /// <summary>
        /// Read by the floor form's Load handler to decide whether to fetch link documents from the
        /// picked references.
        /// </summary>
        public static Selectmode selectmode { get; set; }
        public static SelectLink selectlink { get; set; }

    }

                    #region 跳转法规类放在这里是为了其他跳转和该跳转不产生冲突

    /// <summary>
    /// Lists result names and closes with DialogResult.OK or Cancel; outSelViewIndex holds the
    /// selected index once the form has closed.
    /// </summary>
    public class UIJumpViewForm : Form
    {
        public bool isPressOK = false;
        public int outSelViewIndex = 0;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox ViewList;
        private System.Windows.Forms.Button Ok_button;
        private System.Windows.Forms.Button Cancel_button;

        /// <summary>
        /// A null list leaves the box empty; otherwise each string becomes an item, and the first
        /// item is selected when there is at least one.
        /// </summary>
        public UIJumpViewForm(List<string> typeName)
        {
            this.InitializeComponent();
            int num = 0;
            bool flag = typeName != null;
            if (flag)
            {
                foreach (string current in typeName)
                {
                    this.ViewList.Items.Add(current);
                }
                num = this.ViewList.Items.Count;
                bool flag2 = num != 0;
                if (flag2)
                {
                    this.ViewList.SetSelected(0, true);
                }
            }
        }

        private void UIJumpViewForm_Load(object sender, EventArgs e)
        {
            // Resets the OK flag and records the starting selection, which is 0 when items exist
            // and -1 when the list is empty.
            this.outSelViewIndex = this.ViewList.SelectedIndex;
            this.isPressOK = false;
        }

        private void ViewList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click acts like the OK button, so it closes the form with DialogResult.OK.
            this.Ok_button_Click(new object(), new EventArgs());
        }

        private void UIJumpViewForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Records the last selection when the form closes, so the caller can read it
            // afterwards.
            this.outSelViewIndex = this.ViewList.SelectedIndex;
        }

        private void Ok_button_Click(object sender, EventArgs e)
        {
            this.isPressOK = true;
            // Setting DialogResult on a modal form closes it and becomes the return value of
            // ShowDialog, which the command checks.
            base.DialogResult = DialogResult.OK;
            this.Dispose();

        }

        private void Cancel_button_Click(object sender, EventArgs e)
        {
            this.isPressOK = false;
            base.DialogResult = DialogResult.Cancel;
            this.Dispose();
        }
        /// <summary>
        /// Standard designer disposal: components is disposed only when disposing is true, and then
        /// the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            bool flag = disposing && this.components != null;
            if (flag)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout: OK and Cancel are the form's AcceptButton and CancelButton, so Enter
        /// and Esc trigger them, and the icon is loaded from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIJumpViewForm));
            this.Ok_button = new System.Windows.Forms.Button();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.ViewList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // Ok_button
            // 
            this.Ok_button.Location = new System.Drawing.Point(456, 11);
            this.Ok_button.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Ok_button.Name = "Ok_button";
            this.Ok_button.Size = new System.Drawing.Size(87, 40);
            this.Ok_button.TabIndex = 65;
            this.Ok_button.Text = "确定";
            this.Ok_button.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.Ok_button.UseVisualStyleBackColor = true;
            this.Ok_button.Click += new System.EventHandler(this.Ok_button_Click);
            // 
            // Cancel_button
            // 
            this.Cancel_button.Location = new System.Drawing.Point(556, 11);
            this.Cancel_button.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.Size = new System.Drawing.Size(87, 40);
            this.Cancel_button.TabIndex = 66;
            this.Cancel_button.Text = "取消";
            this.Cancel_button.UseVisualStyleBackColor = true;
            this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
            // 
            // ViewList
            // 
            this.ViewList.FormattingEnabled = true;
            this.ViewList.ItemHeight = 18;
            this.ViewList.Location = new System.Drawing.Point(8, 11);
            this.ViewList.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ViewList.Name = "ViewList";
            this.ViewList.Size = new System.Drawing.Size(439, 292);
            this.ViewList.TabIndex = 67;
            this.ViewList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ViewList_MouseDoubleClick);
            // 
            // UIJumpViewForm
            // 
            this.AcceptButton = this.Ok_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel_button;
            this.ClientSize = new System.Drawing.Size(663, 312);
            this.Controls.Add(this.ViewList);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.Ok_button);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "UIJumpViewForm";
            this.ShowInTaskbar = false;
            this.Text = "识别结果";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UIJumpViewForm_FormClosed);
            this.Load += new System.EventHandler(this.UIJumpViewForm_Load);
            this.ResumeLayout(false);

        }
    }
    #endregion
}
