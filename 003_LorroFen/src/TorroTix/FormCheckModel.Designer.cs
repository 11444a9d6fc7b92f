using System.ComponentModel;
using System.Windows.Forms;

namespace TorroTix
{
    partial class FormCheckModel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Button button_ClearLayer;
        private System.Windows.Forms.TextBox textBox_GridLayer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_GridLayer;
        private System.Windows.Forms.CheckBox checkBox_ChkCol;
        private System.Windows.Forms.CheckBox checkBox_ChkBeam;
        private System.Windows.Forms.CheckBox checkBox_ChkWall;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_ColumnLayer;
        private System.Windows.Forms.GroupBox panel_Col;
        private System.Windows.Forms.Button button_ColumnLayer;
        private System.Windows.Forms.TextBox textBox_ColTagLayer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_ColumnTagLayer;
        private System.Windows.Forms.GroupBox panel_Beam;
        private System.Windows.Forms.TextBox textBox_BeamLineLayer;
        private System.Windows.Forms.TextBox textBox_BeamLayer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button button_BeamTagLayer;
        private System.Windows.Forms.Button button_BeamLayer;
        private System.Windows.Forms.TextBox textBox_OnsiteBeamTagLayer;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button button__BeamSiteTagLayer;
        private System.Windows.Forms.GroupBox panel_Wall;
        private System.Windows.Forms.TextBox textBox_WallLayer;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button button_WallLayer;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBox_UpDown;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBox_LLSize;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel panel_SourceGrid;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button button_del;
        private System.Windows.Forms.Button button_Add;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Parameter;
        private System.Windows.Forms.GroupBox groupBox_ParaMeter;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox textBox_MaxColumn;
        private System.Windows.Forms.Button button_MaxColumn;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox textBox_MaxWall;
        private System.Windows.Forms.TextBox textBox_MaxBeam;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox textBox_MaxOnsiteBeamTag;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button button_MaxWall;
        private System.Windows.Forms.Button button_MaxBeamTag;
        private System.Windows.Forms.Button button_MaxBeam;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox textBox_MaxSpanXBL;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ToolTip toolTip_Grid;
        private System.Windows.Forms.ToolTip toolTip_Column;
        private System.Windows.Forms.ToolTip toolTip_ColumnTag;
        private System.Windows.Forms.ToolTip toolTip_Beam;
        private System.Windows.Forms.ToolTip toolTip_BeamLineTag;
        private System.Windows.Forms.ToolTip toolTip_BeamSiteTag;
        private System.Windows.Forms.ToolTip toolTip_FloorAdd;
        private System.Windows.Forms.ToolTip toolTip_Wall;
        private System.Windows.Forms.GroupBox groupBox_Level;
        private System.Windows.Forms.ComboBox comboBox_DownLevel;
        private System.Windows.Forms.Label label_ColLevel;
        private System.Windows.Forms.ComboBox comboBox_UpLevel;
        private System.Windows.Forms.Label label_BeamLevel;
        private System.Windows.Forms.GroupBox groupBox_Col;
        private System.Windows.Forms.RadioButton radioButton_ColLebalPara;
        private System.Windows.Forms.RadioButton radioButton_ColLebalName;
        private System.Windows.Forms.CheckBox checkBox_ColHeight;
        private System.Windows.Forms.CheckBox checkBox_ColFace;
        private System.Windows.Forms.ComboBox comboBox_ColLabelPara;
        private System.Windows.Forms.CheckBox checkBox_ColLabel;
        private System.Windows.Forms.GroupBox groupBox_Beam;
        private System.Windows.Forms.ComboBox comboBox_BeamLabelPara;
        private System.Windows.Forms.RadioButton radioButton_BeamLabelName;
        private System.Windows.Forms.RadioButton radioButton_BeamLabelPara;
        private System.Windows.Forms.CheckBox checkBox_BeamLabel;
        private System.Windows.Forms.CheckBox checkBox_BeamFace;
        private System.Windows.Forms.GroupBox groupBox_Wall;
        private System.Windows.Forms.CheckBox checkBox_WallHeight;
        private System.Windows.Forms.CheckBox checkBox_WallWidth;
        private System.Windows.Forms.TextBox textBox_upLevelValue;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox textBox_downLevelValue;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.CheckBox checkBox_BeamOffset;
        private System.Windows.Forms.Label label29;
    }
}
