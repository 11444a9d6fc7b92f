using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;

namespace ViewSynOpen
{
    /// <summary>
    /// 视图同步（非模态）：勾选已打开的视图，同步开关或平铺
    /// </summary>
    public class FormViewSyn : Form
    {
        readonly ExternalEvent tileEvent;
        readonly ExternalEvent viewEvent;
        readonly Document doc;
        readonly List<UIView> selectViewList;
        CheckedListBox listViews;
        Button buttonSyn;
        Button buttonTile;
        Button buttonClose;

        /// <summary>
        /// exEvent raises the tile handler; the view handler gets an external event of its own here.
        /// </summary>
        public FormViewSyn(ExternalEvent exEvent, CommandViewSynOpen.ViewEvent evExcute, CommandViewSynOpen.TileWindowsEvent window, Document doc, List<UIView> selectViewList)
        {
            this.tileEvent = exEvent;
            this.viewEvent = ExternalEvent.Create(evExcute);
            this.doc = doc;
            this.selectViewList = selectViewList;
            InitializeComponent();
        }

        void InitializeComponent()
        {
            this.listViews = new CheckedListBox();
            this.buttonSyn = new Button();
            this.buttonTile = new Button();
            this.buttonClose = new Button();
            this.SuspendLayout();
            this.listViews.CheckOnClick = true;
            this.listViews.Location = new System.Drawing.Point(12, 12);
            this.listViews.Size = new System.Drawing.Size(240, 214);
            this.listViews.ItemCheck += new ItemCheckEventHandler(this.listViews_ItemCheck);
            this.buttonSyn.Location = new System.Drawing.Point(12, 236);
            this.buttonSyn.Text = "同步开关";
            this.buttonSyn.Click += new EventHandler(this.buttonSyn_Click);
            this.buttonTile.Location = new System.Drawing.Point(95, 236);
            this.buttonTile.Text = "平铺视图";
            this.buttonTile.Click += new EventHandler(this.buttonTile_Click);
            this.buttonClose.Location = new System.Drawing.Point(178, 236);
            this.buttonClose.Text = "关闭";
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            this.ClientSize = new System.Drawing.Size(264, 271);
            this.Controls.AddRange(new Control[] { this.listViews, this.buttonSyn, this.buttonTile, this.buttonClose });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "视图同步";
            this.Load += new EventHandler(this.FormViewSyn_Load);
            this.FormClosed += new FormClosedEventHandler(this.FormViewSyn_FormClosed);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 列出命令记录的已打开视图
        /// </summary>
        void FormViewSyn_Load(object sender, EventArgs e)
        {
            foreach (UIView uiView in ExecuteStatus.uiviewDic.Keys)
                listViews.Items.Add(new ViewItem { uiView = uiView, name = doc.GetElement(uiView.ViewId).Name });
        }

        void listViews_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            UIView uiView = ((ViewItem)listViews.Items[e.Index]).uiView;
            if (e.NewValue == CheckState.Checked) selectViewList.Add(uiView);
            else selectViewList.Remove(uiView);
        }

        void buttonSyn_Click(object sender, EventArgs e)
        {
            viewEvent.Raise();
        }

        void buttonTile_Click(object sender, EventArgs e)
        {
            tileEvent.Raise();
        }

        void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 窗体关闭后，命令可再次打开它
        /// </summary>
        void FormViewSyn_FormClosed(object sender, FormClosedEventArgs e)
        {
            ExecuteStatus.flag = false;
        }

        class ViewItem
        {
            public UIView uiView;
            public string name;
            public override string ToString() { return name; }
        }
    }
}
