using System.Drawing;
using System.Windows.Forms;

namespace TorroTix
{
    /// <summary>
    /// 手写窗体的布局：控件依次排列，排满一行换行；分组框随内容变大
    /// </summary>
    internal static class FormLayout
    {
        public static void Flow(Control parent, params Control[] controls)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            if (parent is Form)
            {
                panel.Dock = DockStyle.Fill;
                panel.AutoScroll = true;
            }
            else
            {
                panel.AutoSize = true;
                panel.MaximumSize = new Size(680, 0);
                panel.Location = new Point(6, 18);
                parent.AutoSize = true;
            }
            foreach (Control c in controls)
            {
                if (c is Label || c is CheckBox || c is RadioButton)
                    c.AutoSize = true;
            }
            panel.Controls.AddRange(controls);
            parent.Controls.Add(panel);
        }
    }
}
