using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;
using Panel = System.Windows.Forms.Panel;

/// <summary>
/// BIM自动翻模：中间文件里每种墙对应的Revit墙类型，底部和顶部标高，要生成的构件，材料，插入点
/// </summary>
public class FormDWG2Rvt : Form
{
    public ExternalCommandData mExternalData;
    public List<ImportWallType> wallTypes;
    public List<ColumnType> columnTypes;
    public List<BeamType> beamTypes;
    public List<WindowType> windowTypes;
    public List<DoorType> doorTypes;
    public List<DoorWindowType> doorWindowTypes;
    public bool mArchStr = true;
    public bool positionMode;
    public double positionX;
    public double positionY;
    public bool drawColumn, drawWall, drawBeam, drawGrid, drawRoom, drawWindowDoor, drawShowBeamInfo, drawSuspirous, createJiegouColumn;
    public Level mBottomLevel;
    public Level mTopLevel;
    public string columnMaterial;
    public string beamKLMaterial;
    public string beamLLMaterial;
    public double beamOffSet;

    List<WallType> projectWallTypes;
    List<ComboBox> wallTypeBoxes = new List<ComboBox>();
    Panel panelWalls;
    ComboBox comboBottom, comboTop;
    CheckBox checkGrid, checkWall, checkColumn, checkBeam, checkWindowDoor, checkRoom, checkBeamInfo, checkSuspirous, checkJiegou, checkPick;
    TextBox textX, textY, textColumnMat, textKLMat, textLLMat, textBeamOffset;
    Button buttonOK, buttonCancel;

    public FormDWG2Rvt(Document doc)
    {
        InitializeComponent();
        List<Level> levels = LevelTools.getLevelsInOrder(doc);
        comboBottom.DisplayMember = comboTop.DisplayMember = "Name";
        comboBottom.Items.AddRange(levels.ToArray());
        comboTop.Items.AddRange(levels.ToArray());
        if (levels.Count > 0)
        {
            comboBottom.SelectedIndex = 0;
            comboTop.SelectedIndex = Math.Min(1, levels.Count - 1);
        }
        projectWallTypes = new FilteredElementCollector(doc).OfClass(typeof(WallType)).Cast<WallType>().Where(t => t.Kind == WallKind.Basic).ToList();
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        checkJiegou.Checked = !mArchStr;
        int y = 4;
        foreach (ImportWallType wt in wallTypes)
        {
            Label label = new Label();
            label.Location = new System.Drawing.Point(4, y + 3);
            label.Size = new System.Drawing.Size(150, 20);
            label.Text = "墙厚" + wt.coreWidth + " " + wt.material;
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.DisplayMember = "Name";
            box.Location = new System.Drawing.Point(158, y);
            box.Size = new System.Drawing.Size(200, 21);
            box.Items.AddRange(projectWallTypes.ToArray());
            if (box.Items.Count > 0) box.SelectedIndex = 0;
            panelWalls.Controls.Add(label);
            panelWalls.Controls.Add(box);
            wallTypeBoxes.Add(box);
            y += 26;
        }
    }

    void InitializeComponent()
    {
        this.panelWalls = new Panel();
        this.comboBottom = new ComboBox();
        this.comboTop = new ComboBox();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        this.SuspendLayout();
        this.panelWalls.AutoScroll = true;
        this.panelWalls.BorderStyle = BorderStyle.FixedSingle;
        this.panelWalls.Location = new System.Drawing.Point(12, 30);
        this.panelWalls.Size = new System.Drawing.Size(380, 150);
        this.Controls.Add(NewLabel("墙类型对应:", 12, 10));
        this.Controls.Add(this.panelWalls);
        this.Controls.Add(NewLabel("底部标高", 12, 193));
        this.comboBottom.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBottom.Location = new System.Drawing.Point(80, 190);
        this.comboBottom.Size = new System.Drawing.Size(110, 21);
        this.Controls.Add(NewLabel("顶部标高", 205, 193));
        this.comboTop.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboTop.Location = new System.Drawing.Point(275, 190);
        this.comboTop.Size = new System.Drawing.Size(110, 21);
        this.checkGrid = NewCheck("轴网", 12, 222, true);
        this.checkWall = NewCheck("墙", 92, 222, true);
        this.checkColumn = NewCheck("柱", 172, 222, true);
        this.checkBeam = NewCheck("梁", 252, 222, true);
        this.checkWindowDoor = NewCheck("门窗", 12, 248, true);
        this.checkRoom = NewCheck("房间", 92, 248, true);
        this.checkBeamInfo = NewCheck("梁集中标注", 172, 248, true);
        this.checkSuspirous = NewCheck("可疑的梁", 12, 274, false);
        this.checkJiegou = NewCheck("生成结构柱", 172, 274, false);
        this.Controls.Add(NewLabel("柱混凝土", 12, 307));
        this.textColumnMat = NewText("C30", 80, 304);
        this.Controls.Add(NewLabel("框架梁", 205, 307));
        this.textKLMat = NewText("C30", 275, 304);
        this.Controls.Add(NewLabel("连梁", 12, 335));
        this.textLLMat = NewText("C30", 80, 332);
        this.Controls.Add(NewLabel("梁顶偏移", 205, 335));
        this.textBeamOffset = NewText("0", 275, 332);
        this.checkPick = NewCheck("在Revit中点取插入点", 12, 360, false);
        this.Controls.Add(NewLabel("插入点X", 12, 391));
        this.textX = NewText("0", 80, 388);
        this.Controls.Add(NewLabel("插入点Y", 205, 391));
        this.textY = NewText("0", 275, 388);
        this.buttonOK.Location = new System.Drawing.Point(236, 424);
        this.buttonOK.Text = "确定";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(317, 424);
        this.buttonCancel.Text = "取消";
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(404, 459);
        this.Controls.AddRange(new Control[] { this.comboBottom, this.comboTop, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "橄榄山翻模";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    Label NewLabel(string text, int x, int y)
    {
        Label label = new Label();
        label.AutoSize = true;
        label.Location = new System.Drawing.Point(x, y);
        label.Text = text;
        return label;
    }

    CheckBox NewCheck(string text, int x, int y, bool check)
    {
        CheckBox box = new CheckBox();
        box.AutoSize = true;
        box.Checked = check;
        box.Location = new System.Drawing.Point(x, y);
        box.Text = text;
        this.Controls.Add(box);
        return box;
    }

    TextBox NewText(string text, int x, int y)
    {
        TextBox box = new TextBox();
        box.Location = new System.Drawing.Point(x, y);
        box.Size = new System.Drawing.Size(110, 21);
        box.Text = text;
        this.Controls.Add(box);
        return box;
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        double x, y, offset;
        if (!double.TryParse(textX.Text, out x) || !double.TryParse(textY.Text, out y) || !double.TryParse(textBeamOffset.Text, out offset))
        {
            MessageBox.Show("插入点和梁顶偏移请输入数字(毫米)");
            return;
        }
        if (comboBottom.SelectedItem == null || wallTypeBoxes.Any(b => b.SelectedItem == null))
        {
            MessageBox.Show("请选择标高和每种墙对应的Revit墙类型");
            return;
        }
        for (int i = 0; i < wallTypes.Count; i++)
        {
            WallType type = (WallType)wallTypeBoxes[i].SelectedItem;
            wallTypes[i].symbol = type.Id;
            wallTypes[i].typeName = type.Name;
        }
        foreach (WindowType wt in windowTypes)
        {
            wt.sill = -1;   // 不统一窗台高：各窗用中间文件里自己的窗台高
        }
        mBottomLevel = (Level)comboBottom.SelectedItem;
        mTopLevel = (Level)comboTop.SelectedItem;
        drawGrid = checkGrid.Checked;
        drawWall = checkWall.Checked;
        drawColumn = checkColumn.Checked;
        drawBeam = checkBeam.Checked;
        drawWindowDoor = checkWindowDoor.Checked;
        drawRoom = checkRoom.Checked;
        drawShowBeamInfo = checkBeamInfo.Checked;
        drawSuspirous = checkSuspirous.Checked;
        createJiegouColumn = checkJiegou.Checked;
        columnMaterial = textColumnMat.Text;
        beamKLMaterial = textKLMat.Text;
        beamLLMaterial = textLLMat.Text;
        beamOffSet = offset;
        positionMode = checkPick.Checked;
        positionX = x;
        positionY = y;
        DialogResult = DialogResult.OK;
    }
}
