/*
 * Declares a Revit slope adjustment dialog with controls for slope direction, starting level and
 * slope value. The starting level is set by the pipe-level, typed-value or project-level options.
 * The slope is set by uniform or typed-value options, and there are settings, select and cancel
 * buttons. It also holds a slopeSettings form, two lists of string pairs for iron and plastic
 * pipe, and the current Revit UIDocument and Document.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SlopeSettings
{
    public class slopeAjustment : System.Windows.Forms.Form
    {
        private SlopePipe.ExecuteEvent Exc;
        private slopeSettings form2;
        /// <summary>
        /// These two lists have the same Tuple&lt;string, string&gt; shape as
        /// slopeSettings.ironDates and plasticDates and as the list given to Function.
        /// </summary>
        private List<Tuple<string, string>> ironDate;
        private List<Tuple<string, string>> plasticDate;
        private bool isWhats;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_slopeSetting;
        private System.Windows.Forms.TextBox textBox_userDefinedLevel;
        private System.Windows.Forms.RadioButton radioButton_up;
        private System.Windows.Forms.GroupBox groupBox_slopeDirection;
        private System.Windows.Forms.RadioButton radioButton_down;
        private System.Windows.Forms.GroupBox groupBox_startingLevel;
        private System.Windows.Forms.RadioButton radioButton_withPipeLevel;
        private System.Windows.Forms.RadioButton radioButton_userDefinedLevel;
        private System.Windows.Forms.GroupBox groupBox_slopeSetting;
        private System.Windows.Forms.RadioButton radioButton_uniformSlope;
        private System.Windows.Forms.RadioButton radioButton_userDefinedSlope;
        private System.Windows.Forms.TextBox textBox_userDefinedSlope;
        private System.Windows.Forms.Button button_Select;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.RadioButton radioButton_projectLevel;
        private System.Windows.Forms.ComboBox comboBox_projectLevel;

        /// <summary>
        /// Public, settable handles to the active document, declared the same way as on Function.
        /// </summary>
        public Autodesk.Revit.UI.UIDocument uidoc { get; set; }
        public Autodesk.Revit.DB.Document doc { get; set; }
    }
}
