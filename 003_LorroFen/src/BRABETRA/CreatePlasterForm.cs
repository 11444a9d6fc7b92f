using System;
using System.Windows.Forms;
using Form = System.Windows.Forms.Form;

namespace BRABETRA
{
    /// <summary>
    /// 抹灰：抹灰厚(mm)
    /// </summary>
    public class CreatePlasterForm : Form
    {
        TextBox textThickness = new TextBox();
        Button buttonOK = new Button();
        Button buttonCancel = new Button();

        public CreatePlasterForm()
        {
            this.SuspendLayout();
            Label label = new Label { Text = "抹灰厚(mm)", Location = new System.Drawing.Point(12, 16), AutoSize = true };
            this.textThickness.Text = "20";
            this.textThickness.Location = new System.Drawing.Point(100, 12);
            this.buttonOK.Text = "确定";
            this.buttonOK.Location = new System.Drawing.Point(20, 48);
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Text = "取消";
            this.buttonCancel.Location = new System.Drawing.Point(110, 48);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.Controls.AddRange(new Control[] { label, textThickness, buttonOK, buttonCancel });
            this.ClientSize = new System.Drawing.Size(220, 84);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "抹灰";
            this.ResumeLayout(false);
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            double value;
            if (!double.TryParse(textThickness.Text, out value))
            {
                MessageBox.Show("请输入数值");
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        public void GetData(out PlasterData data)
        {
            data = new PlasterData { Thickness = double.Parse(textThickness.Text) };
        }
    }
}
