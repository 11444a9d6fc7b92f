/*
 * Windows Forms and debugging helpers. ReadData resets a control to its starting state: a combo
 * box gets its saved selection back, and text boxes, check boxes and radio buttons are cleared.
 * AssistMethods shows values in message boxes or writes them to a fixed log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Management;
using Line = Autodesk.Revit.DB.Line;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Face = Autodesk.Revit.DB.Face;
using Form = System.Windows.Forms.Form;
using ComboBox = System.Windows.Forms.ComboBox;
using TextBox = System.Windows.Forms.TextBox;
using Autodesk.Revit.DB.Structure;

namespace FaceGenElement
{
    static class WindowsFormMethods
    {
        public static void ReadData(this Control control, Form form)
        {
            string key = form.GetType().ToString() + "." + control.Name;
            bool flag1 = control is ComboBox;
            if (flag1)
            {
                ComboBox combobox = (ComboBox)control;
                // The saved index is applied only if it lies within the current items. With 3
                // items, 2 is used, while 3 or a negative value leaves the selection unchanged.
                int value = Properties.Settings.Default.默认模板;
                bool flag2 = 0 <=value && value < combobox.Items.Count;
                if (flag2)
                {
                    combobox.SelectedIndex = value;
                }
                return;
            }
            else
            {
                bool flag3 = control is TextBox;
                if (flag3)
                {
                    TextBox textbox = (TextBox)control;

                    // Nothing is restored for text boxes, so they always start empty.
                    textbox.Text = null;
                    return;
                }
                bool flag4 = control is CheckBox;
                if (flag4)
                {
                    CheckBox checkBox = (CheckBox)control;

                    checkBox.Checked = false;

                    return;
                }
                bool flag5 = control is RadioButton;
                if (flag5)
                {
                    RadioButton radioButton = (RadioButton)control;

                    radioButton.Checked = false;
                }
            }
        }
    }

    static class AssistMethods
    {
        public static void Show(this string str)
        {
            MessageBox.Show(str);
        }

        public static void Show(this int a)
        {
            MessageBox.Show(a.ToString());
        }

        public static void Show(this double db)
        {
            // Rounded to four decimals, so 3.14159265 shows as 3.1416.
            MessageBox.Show(Math.Round(db,4).ToString());
        }

        public static void Show(this List<string> strList)
        {
            string str = "";
            // Every item, including the last, is followed by a newline, and all items appear in a
            // single message box.
            strList.ForEach(s =>  { str = str + s + "\n"; });
            str.Show();
        }

        public static void Download(this string str)
        {
            // The writer opens without append, so each call replaces the whole log file.
            StreamWriter sw = new StreamWriter(@"D:\simulation_code\Revit\GraduationDesign\PointGen\Log.txt");
            sw.WriteLine(str);
            sw.Close();
        }

        public static void Download(this List<string> strList)
        {
            StreamWriter sw = new StreamWriter(@"D:\simulation_code\Revit\GraduationDesign\PointGen\Log.txt");
            strList.ForEach(
                str => sw.WriteLine(str)
                );
            sw.Close();
        }

        public static void Download(this List<XYZ> points)
        {
            StreamWriter sw = new StreamWriter(@"D:\simulation_code\Revit\GraduationDesign\PointGen\Log.txt");
            // One point per line, written as X,Y,Z in Revit internal units.
            points.ForEach(pt => sw.WriteLine(pt.X + "," + pt.Y + "," + pt.Z));
            sw.Close();
        }

        public static void Download(this List<Curve> curves)
        {
            List<XYZ> pts = new List<XYZ>();
            // Tessellation turns each curve into sampled points along it, so the log holds points
            // rather than curve definitions.
            curves.ForEach(c => pts.AddRange(c.Tessellate()));
            pts.Download();
        }
    }
}
