using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 万能格式刷：勾选要从源对象复制到目标对象的参数，可同时复制类型
/// </summary>
public class FormSuperBrush : Form
{
    public List<string> selectParameterName = new List<string>();
    public bool copyType;
    CheckedListBox listParameters;
    CheckBox checkType;

    public FormSuperBrush(Element source)
    {
        InitializeComponent();
        foreach (string name in source.Parameters.Cast<Parameter>().Where(p => !p.IsReadOnly).Select(p => p.Definition.Name).Distinct().OrderBy(n => n))
            listParameters.Items.Add(name);
    }

    void InitializeComponent()
    {
        this.listParameters = new CheckedListBox { CheckOnClick = true, Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(240, 214) };
        this.checkType = new CheckBox { AutoSize = true, Location = new System.Drawing.Point(12, 234), Text = "同时复制类型" };
        Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(96, 262) };
        buttonOK.Click += delegate
        {
            selectParameterName = listParameters.CheckedItems.Cast<string>().ToList();
            copyType = checkType.Checked;
            DialogResult = DialogResult.OK;
        };
        Button buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(177, 262), DialogResult = DialogResult.Cancel };
        this.SuspendLayout();
        this.Controls.AddRange(new Control[] { this.listParameters, this.checkType, buttonOK, buttonCancel });
        this.AcceptButton = buttonOK;
        this.CancelButton = buttonCancel;
        this.ClientSize = new System.Drawing.Size(264, 297);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "万能格式刷";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
