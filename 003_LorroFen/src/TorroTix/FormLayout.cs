using System.Drawing;
using System.Windows.Forms;

namespace TorroTix
{
    /// <summary>
    /// 手写窗体的布局：控件依次排列，排满一行换行；分组框两行高
    /// </summary>
    internal static class FormLayout
    {
        public static void Flow(Control parent, params Control[] controls)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            if (!(parent is Form))
                parent.Size = new Size(690, 90);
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
