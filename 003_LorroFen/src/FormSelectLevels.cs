using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 选择要把组复制到的楼层（组所在的楼层不列出）
/// </summary>
public class FormSelectLevels : Form
{
    public List<Level> selectedLevels = new List<Level>();
    readonly List<Level> levels;
    CheckedListBox listLevels;

    public FormSelectLevels(Document doc, Level baseLevel)
    {
        InitializeComponent();
        levels = LevelTools.getLevelsInOrder(doc).Where(l => baseLevel == null || l.Id != baseLevel.Id).ToList();
        foreach (Level level in levels)
            listLevels.Items.Add(level.Name);
    }

    void InitializeComponent()
    {
        this.listLevels = new CheckedListBox { CheckOnClick = true, Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(240, 214) };
        Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(96, 236) };
        buttonOK.Click += delegate
        {
            selectedLevels = listLevels.CheckedIndices.Cast<int>().Select(i => levels[i]).ToList();
            DialogResult = DialogResult.OK;
        };
        Button buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(177, 236), DialogResult = DialogResult.Cancel };
        this.SuspendLayout();
        this.Controls.AddRange(new Control[] { this.listLevels, buttonOK, buttonCancel });
        this.AcceptButton = buttonOK;
        this.CancelButton = buttonCancel;
        this.ClientSize = new System.Drawing.Size(264, 271);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "选择楼层";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
