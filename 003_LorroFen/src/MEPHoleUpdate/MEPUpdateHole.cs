/*
 * Dialog with three check boxes for choosing which hole updates to run: floors, shear walls and
 * beams. The choice comes back through three public flags. A caller may set the flags before
 * showing the form so the matching boxes start checked. Each box's CheckedChanged handler mirrors
 * the box into its flag.
 */
using System;
using System.Runtime.CompilerServices;
using Form = System.Windows.Forms.Form;
using System.Windows.Forms;

namespace MEPHoleUpdate
{
    public class MEPUpdateHole : Form
    {
        /// <summary>
        /// Read by the caller after the form closes. Only Cancel clears them; closing with OK or
        /// the window's close box leaves them as the boxes show.
        /// </summary>
        public bool floorHoleUpdate;
        public bool wallHoleUpdate;
        public bool beamHoleUpdate;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.CheckBox checkBox_FloorHoleUpdate;
        private System.Windows.Forms.CheckBox checkBox_WallHoleUpdate;
        private System.Windows.Forms.CheckBox checkBox_BeamHoleUpdate;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public MEPUpdateHole()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MEPUpdateHole_Load(object sender, EventArgs e)
        {
            // Only true flags are pushed into the boxes; a false flag leaves its box at the
            // designer default, unchecked. Setting Checked raises CheckedChanged, which writes the
            // same true back.
            if (floorHoleUpdate == true)
            {
                checkBox_FloorHoleUpdate.Checked = true;
            }
            if (wallHoleUpdate == true)
            {
                checkBox_WallHoleUpdate.Checked = true;
            }
            if (beamHoleUpdate == true)
            {
                checkBox_BeamHoleUpdate.Checked = true;
            }



        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_OK_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // Clearing all three lets the caller treat Cancel the same as choosing nothing.
            floorHoleUpdate = false;
            wallHoleUpdate = false;
            beamHoleUpdate = false;
            this.Close();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBox_FloorHoleUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox_FloorHoleUpdate.Checked == true)
            {
                floorHoleUpdate = true;
            }
            else
            {
                floorHoleUpdate = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBox_WallHoleUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox_WallHoleUpdate.Checked == true)
            {
                wallHoleUpdate = true;
            }
            else
            {
                wallHoleUpdate = false;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBox_BeamHoleUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox_BeamHoleUpdate.Checked == true)
            {
                beamHoleUpdate = true;
            }
            else
            {
                beamHoleUpdate = false;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MEPUpdateHole));
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.checkBox_FloorHoleUpdate = new System.Windows.Forms.CheckBox();
            this.checkBox_WallHoleUpdate = new System.Windows.Forms.CheckBox();
            this.checkBox_BeamHoleUpdate = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.Location = new System.Drawing.Point(300, 374);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 0;
            this.button_Cancel.Text = "取消";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(96, 374);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "确认";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // checkBox_FloorHoleUpdate
            // 
            this.checkBox_FloorHoleUpdate.AutoSize = true;
            this.checkBox_FloorHoleUpdate.Location = new System.Drawing.Point(22, 8);
            this.checkBox_FloorHoleUpdate.Name = "checkBox_FloorHoleUpdate";
            this.checkBox_FloorHoleUpdate.Size = new System.Drawing.Size(78, 19);
            this.checkBox_FloorHoleUpdate.TabIndex = 2;
            this.checkBox_FloorHoleUpdate.Text = "楼板开洞";
            this.checkBox_FloorHoleUpdate.UseVisualStyleBackColor = true;
            this.checkBox_FloorHoleUpdate.CheckedChanged += new System.EventHandler(this.checkBox_FloorHoleUpdate_CheckedChanged);
            // 
            // checkBox_WallHoleUpdate
            // 
            this.checkBox_WallHoleUpdate.AutoSize = true;
            this.checkBox_WallHoleUpdate.Location = new System.Drawing.Point(22, 33);
            this.checkBox_WallHoleUpdate.Name = "checkBox_WallHoleUpdate";
            this.checkBox_WallHoleUpdate.Size = new System.Drawing.Size(78, 19);
            this.checkBox_WallHoleUpdate.TabIndex = 3;
            this.checkBox_WallHoleUpdate.Text = "剪力墙开洞";
            this.checkBox_WallHoleUpdate.UseVisualStyleBackColor = true;
            this.checkBox_WallHoleUpdate.CheckedChanged += new System.EventHandler(this.checkBox_WallHoleUpdate_CheckedChanged);
            // 
            // checkBox_BeamHoleUpdate
            // 
            this.checkBox_BeamHoleUpdate.AutoSize = true;
            this.checkBox_BeamHoleUpdate.Location = new System.Drawing.Point(22, 58);
            this.checkBox_BeamHoleUpdate.Name = "checkBox_BeamHoleUpdate";
            this.checkBox_BeamHoleUpdate.Size = new System.Drawing.Size(78, 19);
            this.checkBox_BeamHoleUpdate.TabIndex = 4;
            this.checkBox_BeamHoleUpdate.Text = "结构梁开洞";
            this.checkBox_BeamHoleUpdate.UseVisualStyleBackColor = true;
            this.checkBox_BeamHoleUpdate.CheckedChanged += new System.EventHandler(this.checkBox_BeamHoleUpdate_CheckedChanged);
            // 
            // MEPUpdateHole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 421);
            this.Controls.Add(this.checkBox_BeamHoleUpdate);
            this.Controls.Add(this.checkBox_WallHoleUpdate);
            this.Controls.Add(this.checkBox_FloorHoleUpdate);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MEPUpdateHole";
            this.Text = "图元碰撞并修改洞口形状";
            this.Load += new System.EventHandler(this.MEPUpdateHole_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion



    }




}
