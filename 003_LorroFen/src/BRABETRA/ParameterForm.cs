using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;

namespace BRABETRA
{
    /// <summary>
    /// 批量建板参数：楼板类型与要建板的楼层；确定时写入FloorsManager
    /// </summary>
    public class ParameterForm : Form
    {
        FloorsManager m_manager;
        ComboBox comboFloorType = new ComboBox();
        CheckedListBox listLevels = new CheckedListBox();
        Button buttonOK = new Button();
        Button buttonCancel = new Button();

        public ParameterForm(FloorsManager manager, ref ExternalCommandData commandData)
        {
            m_manager = manager;
            InitializeComponent();
            foreach (var type in manager.m_floorTypes)
                comboFloorType.Items.Add(type.Name);
            if (comboFloorType.Items.Count > 0)
                comboFloorType.SelectedIndex = 0;
            foreach (var level in manager.m_levels)
                listLevels.Items.Add(level.Name);
        }

        void InitializeComponent()
        {
            this.SuspendLayout();
            Label labelType = new Label { Text = "楼板类型", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            this.comboFloorType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboFloorType.Location = new System.Drawing.Point(80, 12);
            this.comboFloorType.Size = new System.Drawing.Size(200, 20);
            Label labelLevels = new Label { Text = "楼层", Location = new System.Drawing.Point(12, 44), AutoSize = true };
            this.listLevels.CheckOnClick = true;
            this.listLevels.Location = new System.Drawing.Point(80, 44);
            this.listLevels.Size = new System.Drawing.Size(200, 150);
            this.buttonOK.Text = "确定";
            this.buttonOK.Location = new System.Drawing.Point(110, 206);
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Text = "取消";
            this.buttonCancel.Location = new System.Drawing.Point(200, 206);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(292, 240);
            this.Controls.AddRange(new Control[] { labelType, comboFloorType, labelLevels, listLevels, buttonOK, buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "批量建板";
            this.ResumeLayout(false);
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            if (comboFloorType.SelectedIndex < 0 || listLevels.CheckedIndices.Count == 0)
            {
                MessageBox.Show("请选择楼板类型和楼层");
                return;
            }
            m_manager.m_floorType = m_manager.m_floorTypes[comboFloorType.SelectedIndex];
            m_manager.m_selectedLevels = listLevels.CheckedIndices.Cast<int>().Select(i => m_manager.m_levels[i]).ToList();
            this.DialogResult = DialogResult.OK;
        }
    }
}
