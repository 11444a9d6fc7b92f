using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace TorroTix.Commands
{
    /// <summary>
    /// 结构模型设置中由"增加"和"参数"打开的对话框：所用的图纸、视图和隐藏的图层，确定或取消
    /// </summary>
    public class FormStruLayers : Form
    {
        public Document Doc { get; set; }
        public ImportInstance dwgInst { get; set; }
        public Autodesk.Revit.DB.View ActiveView { get; set; }
        public List<string> HideLayers { get; set; }

        public FormStruLayers(string title)
        {
            Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Left = 60, Top = 20 };
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Left = 150, Top = 20 };
            Text = title;
            Width = 280;
            Height = 100;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.Manual;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }

    public class FormParameters : FormStruLayers
    {
        public FormParameters() : base("构件参数") { }
    }

    public class FormWindow : FormStruLayers
    {
        public FormWindow() : base("门窗") { }
    }

    public class FormColum : FormStruLayers
    {
        public FormColum() : base("柱") { }
    }

    public class FormWall : FormStruLayers
    {
        public FormWall() : base("墙") { }
    }
}
