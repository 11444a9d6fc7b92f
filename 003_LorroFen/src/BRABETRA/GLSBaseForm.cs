using System.Windows.Forms;

namespace BRABETRA
{
    /// <summary>
    /// 由图纸生成模型的窗体的基类：结果、提示框、间距和所用的CAD图纸文件
    /// </summary>
    public class GLSBaseForm : Form
    {
        /// <summary>控件间距</summary>
        public int Span { get; set; }

        /// <summary>所用的CAD图纸文件</summary>
        public string File_DWG { get; set; }

        /// <summary>
        /// 设置窗体的结果；非模态窗体在有结果时关闭
        /// </summary>
        public void SetResult(DialogResult result)
        {
            DialogResult = result;
            if (result != DialogResult.None && !Modal)
            {
                Close();
            }
        }

        public void ShowMessageBox(string message)
        {
            MessageBox.Show(this, message, "提示");
        }
    }

    /// <summary>
    /// 由图纸生成模型的非模态窗体的基类
    /// </summary>
    public class RenleVio : Form
    {
        /// <summary>窗体已请求关闭</summary>
        protected bool requestingToClose;
    }
}
