using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

namespace AutoDecorateRooms
{
    /// <summary>
    /// 精装修设置：装饰墙（墙面、柱面）的类型、顶标高和底部偏移，楼面与吊顶的类型和高度，踢脚线的轮廓和位置，以及要生成哪些。
    /// 长度：墙高、吊顶高、踢脚线距离为英尺，底部偏移和楼面偏移为毫米（命令按这些单位用它们）。取消时窗体随之释放。
    /// </summary>
    public class FormProperty : Form
    {
        public bool isPressOK;
        public int outSelWallIndex, outSelWallforColumnsIndex, outSelFloorIndex, outSelCeilingIndex, outSelCeilingSurfaceIndex;
        /// <summary>
        /// 楼面边界：1 墙中心，2 核心层边界，3 面层
        /// </summary>
        public int outFloorBoundaryLocation = 3;
        public double outDecoWallElevation, outDecoWallBottomOffset, outCeilingElevation, outOffset_Floor, outDis_Wallsweep_and_Wall, outDis_Wallsweep_and_Floor;
        public FamilySymbol outFamilySymbol;
        public bool outIsDefaultSweep = true;
        public bool isCreatDecoWallCheck = true, isCreatFloorCheck = true, isCreatFloorSurfaceCheck, isCreatCeilingCheck = true, isCreatCeilingSurfaceCheck, isCreatWreepCheck = true;

        readonly List<double> levelElevations;
        readonly double roomLevelElevation;
        readonly List<FamilySymbol> profiles;
        ComboBox comboWall, comboColumnWall, comboTopLevel, comboFloor, comboBoundary, comboCeiling, comboCeilingSurface, comboProfile;
        TextBox textBottomOffset, textFloorOffset, textCeiling, textSweepWall, textSweepFloor;
        CheckBox checkWall, checkFloor, checkFloorSurface, checkCeiling, checkCeilingSurface, checkSweep;
        int row;

        public FormProperty(List<string> wallTypeNames, List<string> floorTypeNames, List<string> floorTypeNamesForCeiling, List<string> ceilingTypeNames, List<string> ceilingSurfaceTypeNames,
            List<string> levelNames, List<string> levelElevationsInMetres, int roomLevelIndex, double roomLevelElevationInMetres, string docPathName, Document doc)
        {
            levelElevations = levelElevationsInMetres.Select(e => double.Parse(e, CultureInfo.CurrentCulture)).ToList();
            roomLevelElevation = roomLevelElevationInMetres;
            profiles = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_ProfileFamilies).Cast<FamilySymbol>().ToList();
            InitializeComponent();
            Fill(comboWall, wallTypeNames);
            Fill(comboColumnWall, wallTypeNames);
            Fill(comboFloor, floorTypeNames);
            Fill(comboCeiling, ceilingTypeNames);
            Fill(comboCeilingSurface, ceilingSurfaceTypeNames);
            Fill(comboProfile, profiles.Select(p => p.FamilyName + ": " + p.Name).ToList());
            Fill(comboTopLevel, levelNames);
            comboTopLevel.SelectedIndex = Math.Min(roomLevelIndex + 1, levelNames.Count - 1);
            comboBoundary.Items.AddRange(new object[] { "墙中心", "核心层边界", "面层" });
            comboBoundary.SelectedIndex = outFloorBoundaryLocation - 1;
            Text = "精装修 - " + System.IO.Path.GetFileNameWithoutExtension(docPathName);
        }

        static void Fill(ComboBox combo, List<string> items)
        {
            combo.Items.AddRange(items.ToArray());
            if (items.Count > 0) combo.SelectedIndex = 0;
        }

        T Add<T>(string label, T control, CheckBox check = null) where T : Control
        {
            int y = 12 + 27 * row++;
            Controls.Add((Control)check ?? new Label { Text = label, AutoSize = true });
            Controls[Controls.Count - 1].Location = new System.Drawing.Point(12, y + 2);
            if (check != null) { check.Text = label; check.AutoSize = true; }
            control.Location = new System.Drawing.Point(150, y);
            control.Size = new System.Drawing.Size(180, 21);
            if (control is ComboBox combo) combo.DropDownStyle = ComboBoxStyle.DropDownList;
            Controls.Add(control);
            return control;
        }

        void InitializeComponent()
        {
            this.SuspendLayout();
            comboWall = Add("装饰墙", new ComboBox(), checkWall = new CheckBox { Checked = true });
            comboColumnWall = Add("柱面装饰墙", new ComboBox());
            comboTopLevel = Add("装饰墙顶标高", new ComboBox());
            textBottomOffset = Add("装饰墙底部偏移(mm)", new TextBox { Text = "0" });
            comboFloor = Add("楼面", new ComboBox(), checkFloor = new CheckBox { Checked = true });
            checkFloorSurface = new CheckBox { Text = "楼面面层", AutoSize = true, Location = new System.Drawing.Point(12, 12 + 27 * row++) };
            Controls.Add(checkFloorSurface);
            comboBoundary = Add("楼面边界", new ComboBox());
            textFloorOffset = Add("楼面偏移(mm)", new TextBox { Text = "0" });
            comboCeiling = Add("吊顶", new ComboBox(), checkCeiling = new CheckBox { Checked = true });
            comboCeilingSurface = Add("吊顶面层", new ComboBox(), checkCeilingSurface = new CheckBox());
            textCeiling = Add("吊顶高度(mm)", new TextBox { Text = "2800" });
            comboProfile = Add("踢脚线轮廓", new ComboBox(), checkSweep = new CheckBox { Checked = true });
            textSweepWall = Add("踢脚线离墙(mm)", new TextBox { Text = "0" });
            textSweepFloor = Add("踢脚线离地(mm)", new TextBox { Text = "0" });
            Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(174, 16 + 27 * row) };
            buttonOK.Click += new EventHandler(this.buttonOK_Click);
            Button buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(255, 16 + 27 * row) };
            buttonCancel.Click += delegate { Close(); };
            this.Controls.AddRange(new Control[] { buttonOK, buttonCancel });
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(342, 50 + 27 * row);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormClosed += delegate { if (!isPressOK) Dispose(); };
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            double bottomOffset, floorOffset, ceiling, sweepWall, sweepFloor;
            if (!double.TryParse(textBottomOffset.Text, out bottomOffset) || !double.TryParse(textFloorOffset.Text, out floorOffset) || !double.TryParse(textCeiling.Text, out ceiling)
                || !double.TryParse(textSweepWall.Text, out sweepWall) || !double.TryParse(textSweepFloor.Text, out sweepFloor))
            {
                MessageBox.Show("请输入数字", Text);
                return;
            }
            outSelWallIndex = comboWall.SelectedIndex;
            outSelWallforColumnsIndex = comboColumnWall.SelectedIndex;
            outSelFloorIndex = comboFloor.SelectedIndex;
            outSelCeilingIndex = comboCeiling.SelectedIndex;
            outSelCeilingSurfaceIndex = comboCeilingSurface.SelectedIndex;
            outFloorBoundaryLocation = comboBoundary.SelectedIndex + 1;
            outDecoWallElevation = (levelElevations[comboTopLevel.SelectedIndex] - roomLevelElevation) / 0.3048;
            outDecoWallBottomOffset = bottomOffset;
            outOffset_Floor = floorOffset;
            outCeilingElevation = ceiling / 304.8;
            outDis_Wallsweep_and_Wall = sweepWall / 304.8;
            outDis_Wallsweep_and_Floor = sweepFloor / 304.8;
            outFamilySymbol = comboProfile.SelectedIndex >= 0 ? profiles[comboProfile.SelectedIndex] : null;
            outIsDefaultSweep = outFamilySymbol == null;
            isCreatDecoWallCheck = checkWall.Checked;
            isCreatFloorCheck = checkFloor.Checked;
            isCreatFloorSurfaceCheck = checkFloorSurface.Checked;
            isCreatCeilingCheck = checkCeiling.Checked;
            isCreatCeilingSurfaceCheck = checkCeilingSurface.Checked;
            isCreatWreepCheck = checkSweep.Checked;
            isPressOK = true;
            Close();
        }
    }
}
