using System;
using System.Linq;
using System.Windows.Forms;
using Form = System.Windows.Forms.Form;

namespace BRABETRA
{
    /// <summary>
    /// 垫层：垫层宽、长、厚，防水层厚与类型，找平层厚(mm)，所在标高，是否侧面防水
    /// </summary>
    public class CreateFoundationBedForm : Form
    {
        TextBox[] texts = new TextBox[7];
        CheckBox checkSidePour = new CheckBox();
        Button buttonOK = new Button();
        Button buttonCancel = new Button();
        static readonly string[] labels = { "垫层宽", "垫层长", "垫层厚", "防水层厚", "找平层厚", "标高", "防水类型" };
        static readonly string[] defaults = { "1200", "1200", "100", "4", "20", "标高 1", "防水层" };

        /// <param name="owner">Revit主窗口；ShowDialog以当前窗口为父窗口</param>
        public CreateFoundationBedForm(IWin32Window owner)
        {
            this.SuspendLayout();
            for (int i = 0; i < texts.Length; i++)
            {
                this.Controls.Add(new Label { Text = labels[i], Location = new System.Drawing.Point(12, 16 + i * 30), AutoSize = true });
                texts[i] = new TextBox { Text = defaults[i], Location = new System.Drawing.Point(100, 12 + i * 30) };
            }
            this.checkSidePour.Text = "侧面防水";
            this.checkSidePour.Location = new System.Drawing.Point(12, 222);
            this.buttonOK.Text = "确定";
            this.buttonOK.Location = new System.Drawing.Point(20, 256);
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Text = "取消";
            this.buttonCancel.Location = new System.Drawing.Point(110, 256);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.Controls.AddRange(texts);
            this.Controls.AddRange(new Control[] { checkSidePour, buttonOK, buttonCancel });
            this.ClientSize = new System.Drawing.Size(220, 292);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "垫层";
            this.ResumeLayout(false);
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            double value;
            if (texts.Take(5).Any(t => !double.TryParse(t.Text, out value)))
            {
                MessageBox.Show("请输入数值");
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        public void GetData(out FoundationBedData data)
        {
            double[] v = texts.Take(5).Select(t => double.Parse(t.Text)).ToArray();
            data = new FoundationBedData { Width = v[0], Length = v[1], Height = v[2], Thickness = v[3], LevelSandHeight = v[4], Level = texts[5].Text, WaterType = texts[6].Text, SidePour = checkSidePour.Checked };
        }
    }
}
