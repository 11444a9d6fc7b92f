namespace FilterElement
{
    partial class FormDuctAvoidDuct
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbHorizontal;
        private System.Windows.Forms.RadioButton rbVertical;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbSpecifiedDist;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbAngle;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.RadioButton rbSpecify;
        private System.Windows.Forms.RadioButton rbPickObj;
        private System.Windows.Forms.TextBox tbObjDist;
        private System.Windows.Forms.Label label2;
    }
}
