/*
 * A small dialog that loads a saved floor-cut count into its text box, checks the typed count on
 * OK, and exposes it as ClipNum with DialogResult.OK; Cancel returns DialogResult.Cancel.
 */
using System;
using System.IO;
using System.Windows.Forms;
namespace LorroVel.ClipFloor
{
    /// <summary>
    /// 从界面上获取数量的窗体
    /// </summary>
    public partial class NumInputeFrm : Form
    {
        /// <summary>
        /// 数据属性
        /// </summary>
        public int ClipNum { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public NumInputeFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumInputeFrm_Load(object sender, EventArgs e)
        {
            // The path is relative, so it resolves against the process's current directory;
            // splitting at the last backslash and re-appending the file name rebuilds the same
            // path.
            var paraPath = @".\数据参数\房间剪切楼板设置.txt";
            var index = paraPath.LastIndexOf(@"\", StringComparison.Ordinal);
            var path = paraPath.Substring(0, index + 1) + "房间剪切楼板设置.txt"; //读取楼板设置参数文件    
            if (File.Exists(path))
            {
                Read_Ini(path);
            }
        }

        /// <summary>
        /// 根据数据文本进行配置
        /// </summary>
        /// <param name="mypath">设置文件位置</param>
        private void Read_Ini(string mypath)
        {
            // Passes section Set, key Num, default 20 and 500 to OTSetting.Read, and the returned
            // text replaces the designer default of 20.
            tbInpute.Text = OTSetting.Read("Set", "Num", "20", 500, mypath);
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="mypath">保存位置</param>
        public void saveSetting(string mypath)
        {
            // Writes the trimmed text under the same section and key that Read_Ini reads.
            OTSetting.Write("Set", "Num", tbInpute.Text.Trim(), mypath);
        }

        /// <summary>
        /// 确认按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // TryParse rejects empty or non-numeric text but accepts a sign and surrounding
            // spaces, so " 12 " and "-3" pass and zero or negative counts reach ClipNum.
            bool isnum = int.TryParse(tbInpute.Text, out var num);

            if (isnum == false)
            {
                MessageBox.Show("输入数字格式不正确,请重新输入数字！", "蓝桥设计");
                return;
            }

            if (tbInpute.Text == "")
            {
                MessageBox.Show("切楼板数量不能为空,请重新输入数字！", "蓝桥设计");
                return;
            }

            // Convert.ToInt32 parses the same text TryParse accepted, so ClipNum equals num.
            ClipNum = Convert.ToInt32(tbInpute.Text);
            //设置窗口返回值  
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// 取消按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConcel_Click(object sender, EventArgs e) => DialogResult = DialogResult.Cancel;
    }
}
