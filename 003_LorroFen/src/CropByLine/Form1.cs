using System.Collections.Generic;
using System.Windows.Forms;

namespace CropByLine
{
    /// <summary>
    /// 选择剪切的顶、底标高
    /// </summary>
    public class Form1 : Form
    {
        private readonly List<string> levelNames = new List<string>();
        private ComboBox comboBoxGao;
        private ComboBox comboBoxDi;

        public Form1()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            comboBoxGao = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(80, 12), Width = 160 };
            comboBoxDi = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(80, 44), Width = 160 };
            var buttonOK = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(84, 80) };
            var buttonCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(165, 80) };
            Controls.AddRange(new Control[] {
                new Label { Text = "顶标高", Location = new System.Drawing.Point(12, 15), AutoSize = true }, comboBoxGao,
                new Label { Text = "底标高", Location = new System.Drawing.Point(12, 47), AutoSize = true }, comboBoxDi,
                buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(260, 116);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "按线剪切";
            Load += (s, e) =>
            {
                comboBoxGao.Items.AddRange(levelNames.ToArray());
                comboBoxDi.Items.AddRange(levelNames.ToArray());
                if (levelNames.Count > 0)
                {
                    comboBoxGao.SelectedIndex = levelNames.Count - 1;
                    comboBoxDi.SelectedIndex = 0;
                }
            };
        }

        public IList<string> getLevelNames()
        {
            return levelNames;
        }

        public string getSelectGaoText()
        {
            return comboBoxGao.Text;
        }

        public string getSelectDiText()
        {
            return comboBoxDi.Text;
        }
    }
}
