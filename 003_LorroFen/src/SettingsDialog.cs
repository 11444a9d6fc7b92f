using System;
using System.Windows.Forms;

/// <summary>
/// 设置对话框（矩形、弧形轴网，开洞）共用：两列排布的输入项，拾取按钮和确定、取消；每次显示时填入字段，确定或拾取时读回
/// </summary>
public abstract class SettingsDialog : Form
{
    readonly int rowsPerColumn;
    int row;

    protected SettingsDialog(int rowsPerColumn)
    {
        this.rowsPerColumn = rowsPerColumn;
        this.VisibleChanged += delegate { if (Visible) ShowFields(); };
    }

    protected abstract void ShowFields();

    /// <summary>
    /// 读回输入；有写错的数字时提示并留在对话框
    /// </summary>
    protected abstract bool ReadFields();

    protected T Add<T>(string label, T control) where T : Control
    {
        int x = row < rowsPerColumn ? 12 : 292, y = 12 + 27 * (row % rowsPerColumn);
        Controls.Add(new Label { Text = label, AutoSize = true, Location = new System.Drawing.Point(x, y + 3) });
        control.Location = new System.Drawing.Point(x + 110, y);
        control.Size = new System.Drawing.Size(150, 21);
        if (control is ComboBox combo) combo.DropDownStyle = ComboBoxStyle.DropDownList;
        Controls.Add(control);
        row++;
        return control;
    }

    /// <summary>
    /// 排好拾取按钮（各自读回输入后以 Retry 关闭），加上确定、取消
    /// </summary>
    protected void AddButtons(string title, params Button[] pickButtons)
    {
        int y = 16 + 27 * rowsPerColumn, x = 12;
        foreach (Button button in pickButtons)
        {
            button.AutoSize = true;
            button.Location = new System.Drawing.Point(x, y);
            x += 100;
        }
        Button buttonOK = new Button { Text = "确定", Location = new System.Drawing.Point(412, y) };
        buttonOK.Click += delegate { if (ReadFields()) DialogResult = DialogResult.OK; };
        Button buttonCancel = new Button { Text = "取消", Location = new System.Drawing.Point(493, y), DialogResult = DialogResult.Cancel };
        this.Controls.AddRange(pickButtons);
        this.Controls.AddRange(new Control[] { buttonOK, buttonCancel });
        this.AcceptButton = buttonOK;
        this.CancelButton = buttonCancel;
        this.ClientSize = new System.Drawing.Size(580, y + 35);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = title;
    }

    protected bool Fails(FormatException ex)
    {
        MessageBox.Show("输入有误：" + ex.Message, Text);
        return false;
    }
}
