using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 选择楼层：批量创建房间、房间标记居中、房间三维文字共用
/// </summary>
public class FormRoomTagCentral : Form
{
    /// <summary>
    /// 启动本窗体的命令：CreateRoomsInBatches、CentralTag 或 RoomModelText
    /// </summary>
    public string startCommand;
    /// <summary>
    /// "0"：当前视图的楼层；"1"：所选楼层
    /// </summary>
    public string selectMode = "0";
    /// <summary>
    /// 所选楼层，从低到高
    /// </summary>
    public List<Level> selectedLevels = new List<Level>();

    readonly List<Level> levels;
    RadioButton radioCurrent;
    RadioButton radioChosen;
    CheckedListBox listLevels;
    Button buttonOK;
    Button buttonCancel;

    public FormRoomTagCentral(Document doc)
    {
        InitializeComponent();
        levels = LevelTools.getLevelsInOrder(doc);
        foreach (Level level in levels)
            listLevels.Items.Add(level.Name);
    }

    void InitializeComponent()
    {
        this.radioCurrent = new RadioButton();
        this.radioChosen = new RadioButton();
        this.listLevels = new CheckedListBox();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        this.SuspendLayout();
        this.radioCurrent.AutoSize = true;
        this.radioCurrent.Checked = true;
        this.radioCurrent.Location = new System.Drawing.Point(12, 12);
        this.radioCurrent.Text = "当前楼层";
        this.radioChosen.AutoSize = true;
        this.radioChosen.Location = new System.Drawing.Point(12, 36);
        this.radioChosen.Text = "选择楼层";
        this.listLevels.CheckOnClick = true;
        this.listLevels.Location = new System.Drawing.Point(12, 60);
        this.listLevels.Size = new System.Drawing.Size(240, 184);
        this.listLevels.ItemCheck += delegate { radioChosen.Checked = true; };
        this.buttonOK.Location = new System.Drawing.Point(96, 254);
        this.buttonOK.Text = "确定";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(177, 254);
        this.buttonCancel.Text = "取消";
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(264, 289);
        this.Controls.AddRange(new Control[] { this.radioCurrent, this.radioChosen, this.listLevels, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Load += new EventHandler(this.FormRoomTagCentral_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void FormRoomTagCentral_Load(object sender, EventArgs e)
    {
        Text = startCommand == "CreateRoomsInBatches" ? "批量创建房间" : startCommand == "CentralTag" ? "房间及标记居中" : "房间三维文字";
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        // CheckedIndices come in ascending order, so the levels stay from low to high.
        selectedLevels = radioChosen.Checked ? listLevels.CheckedIndices.Cast<int>().Select(i => levels[i]).ToList() : new List<Level>();
        selectMode = radioChosen.Checked ? "1" : "0";
        DialogResult = DialogResult.OK;
    }
}
