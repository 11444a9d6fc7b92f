/*
 * Sets a control from CALSAZA_DevicesBuckling.MainForm.dic_Value, using the control's Tag string
 * as the key. Combo boxes take an int index, text boxes a string, and check boxes and radio
 * buttons a bool.
 */
using System.Windows.Forms;

namespace LorraVia
{
	internal static class WindowsFormMethods
	{
		public static void ReadData(this Control control, Form form)
		{
			// A control whose Tag is not a string is left unchanged.
			string text = control.Tag as string;
			bool flag = text != null;
			if (flag)
			{
				bool flag2 = control is ComboBox;
				if (flag2)
				{
					ComboBox comboBox = control as ComboBox;
					// Unboxing to int, and later to bool, throws if the stored value has another
					// type.
					int num = (int)CALSAZA_DevicesBuckling.MainForm.dic_Value[text];
					comboBox.SelectedIndex = num;
				}
				else
				{
					bool flag3 = control is TextBox;
					if (flag3)
					{
						TextBox textBox = control as TextBox;
						// The 'as' cast sets the text to null when the stored value is not a
						// string.
						textBox.Text = (CALSAZA_DevicesBuckling.MainForm.dic_Value[text] as string);
					}
					else
					{
						bool flag4 = control is CheckBox;
						if (flag4)
						{
							CheckBox checkBox = control as CheckBox;
							checkBox.Checked = (bool)CALSAZA_DevicesBuckling.MainForm.dic_Value[text];
						}
						else
						{
							bool flag5 = control is RadioButton;
							if (flag5)
							{
								RadioButton radioButton = control as RadioButton;
								radioButton.Checked = (bool)CALSAZA_DevicesBuckling.MainForm.dic_Value[text];
							}
						}
					}
				}
			}
		}
	}
}
