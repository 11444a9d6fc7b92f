/*
 * A dialog for picking pipe material and slope kind over a SourceGrid grid. Material is iron or
 * plastic, and the slope kind is standard, minimum or defined. The nested PopupMenu lets the user
 * append rows to a grid. The constructor only runs InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Views;
using System.Drawing.Printing;
using Rectangle = System.Drawing.Rectangle;

namespace SlopeSettings
{
    public partial class slopeSettings : System.Windows.Forms.Form
    {
        /// <summary>
        /// Public field that starts false until something assigns it.
        /// </summary>
        public bool isIron;
        private SourceGrid.Grid grid_slopeSelect;
        private SourceGrid.Cells.Views.Cell style;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton_ironPipe;
        private System.Windows.Forms.RadioButton radioButton_plasticPipe;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton radioButton_definedSlope;
        private System.Windows.Forms.RadioButton radioButton_minimumSlope;
        private System.Windows.Forms.RadioButton radioButton_standardSlope;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Public lists of string pairs for iron and plastic pipe, of the same shape as the lists
        /// that slopeAjustment holds.
        /// </summary>
        public List<Tuple<string, string>> ironDates { get; set; }
        public List<Tuple<string, string>> plasticDates { get; set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public slopeSettings()
        {
            InitializeComponent();
        }
    }
}
