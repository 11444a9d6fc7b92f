namespace TorroTix
{
    partial class FormText
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btn_Close = new System.Windows.Forms.Button();
            this.button_GenRevitModel = new System.Windows.Forms.Button();
            this.textBox_ProgressInfo = new System.Windows.Forms.TextBox();
            this.checkBox_RoomName = new System.Windows.Forms.CheckBox();
            this.label_Text = new System.Windows.Forms.Label();
            this.comboBox_TextType = new System.Windows.Forms.ComboBox();
            this.button_SelLayer = new System.Windows.Forms.Button();
            this.textBox_TextLayer = new System.Windows.Forms.TextBox();
            this.label_Layer = new System.Windows.Forms.Label();
            this.checkBox_CreateRoom = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            this.label_Layer.Text = "文字图层";
            this.button_SelLayer.Text = "选择图层";
            this.label_Text.Text = "文字类型";
            this.checkBox_RoomName.Text = "房间名称";
            this.checkBox_CreateRoom.Text = "生成房间";
            this.button_GenRevitModel.Text = "生成";
            this.btn_Close.Text = "关闭";
            this.textBox_ProgressInfo.Multiline = true;
            this.textBox_ProgressInfo.Size = new System.Drawing.Size(380, 60);
            this.Load += new System.EventHandler(this.FormText_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormText_FormClosed);
            this.button_GenRevitModel.Click += new System.EventHandler(this.button_GenRevitModel_Click);
            this.button_SelLayer.Click += new System.EventHandler(this.button_SelLayer_Click);
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            this.checkBox_RoomName.CheckedChanged += new System.EventHandler(this.checkBox_RoomName_CheckedChanged);
            this.Text = "由图纸生成文字";
            this.ClientSize = new System.Drawing.Size(420, 220);
            FormLayout.Flow(this, this.label_Layer, this.textBox_TextLayer, this.button_SelLayer, this.label_Text, this.comboBox_TextType, this.checkBox_RoomName, this.checkBox_CreateRoom, this.textBox_ProgressInfo, this.button_GenRevitModel, this.btn_Close);
            this.ResumeLayout(false);
        }
    }
}
