using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoDecorateRooms
{
    /// <summary>
    /// 当前视图不是平面时，选择要切换到的楼层平面；取消时窗体随之释放
    /// </summary>
    public class FormJumpView : Form
    {
        public bool isPressOK;
        public int outSelViewIndex;
        ListBox listViews;

        public FormJumpView(List<string> viewNames)
        {
            this.listViews = new ListBox { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(240, 214) };
            this.listViews.Items.AddRange(viewNames.ToArray());
            if (viewNames.Count > 0) this.listViews.SelectedIndex = 0;
            Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(96, 236) };
            buttonOK.Click += delegate
            {
                outSelViewIndex = listViews.SelectedIndex;
                isPressOK = outSelViewIndex >= 0;
                Close();
            };
            Button buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(177, 236) };
            buttonCancel.Click += delegate { Close(); };
            this.Controls.AddRange(new Control[] { this.listViews, buttonOK, buttonCancel });
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(264, 271);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "选择楼层平面";
            this.FormClosed += delegate { if (!isPressOK) Dispose(); };
        }
    }
}
