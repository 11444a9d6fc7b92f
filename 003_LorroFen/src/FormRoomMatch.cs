using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Form = System.Windows.Forms.Form;

/// <summary>
/// 房间匹配：勾选要复制到其他房间的文字参数；可在点击处没有房间时创建房间
/// </summary>
public class FormRoomMatch : Form
{
    public List<string> selectParameterName = new List<string>();
    public bool createNewRoom;
    CheckedListBox listParameters;
    CheckBox checkCreate;
    Button buttonOK;
    Button buttonCancel;

    public FormRoomMatch(Room room)
    {
        InitializeComponent();
        foreach (string name in room.Parameters.Cast<Parameter>().Where(p => p.StorageType == StorageType.String && !p.IsReadOnly)
            .Select(p => p.Definition.Name).Distinct().OrderBy(n => n))
            listParameters.Items.Add(name);
    }

    void InitializeComponent()
    {
        this.listParameters = new CheckedListBox();
        this.checkCreate = new CheckBox();
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        this.SuspendLayout();
        this.listParameters.CheckOnClick = true;
        this.listParameters.Location = new System.Drawing.Point(12, 12);
        this.listParameters.Size = new System.Drawing.Size(240, 214);
        this.checkCreate.AutoSize = true;
        this.checkCreate.Location = new System.Drawing.Point(12, 234);
        this.checkCreate.Text = "点击处没有房间时创建房间";
        this.buttonOK.Location = new System.Drawing.Point(96, 262);
        this.buttonOK.Text = "确定";
        this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(177, 262);
        this.buttonCancel.Text = "取消";
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(264, 297);
        this.Controls.AddRange(new Control[] { this.listParameters, this.checkCreate, this.buttonOK, this.buttonCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "房间匹配";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    void buttonOK_Click(object sender, EventArgs e)
    {
        selectParameterName = listParameters.CheckedItems.Cast<string>().ToList();
        createNewRoom = checkCreate.Checked;
        DialogResult = DialogResult.OK;
    }
}
