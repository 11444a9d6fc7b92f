/*
 * Holds the WinForms dialog that Class1 fills and drives. biaoGeRowLists collects rows before
 * display, dataGridView1 shows them, and button3 and button7 receive Class1's rename and prefix
 * handlers. These members are public because the command class reads and writes them directly,
 * while the other controls stay private.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Modify_FamilySymbol_Name
{
    public partial class Form1 : Form
    {
        private bool tag_bei_replace;
        private bool tag_replace;
        private bool tag_qianZhui;
        private bool tag_houZhui;
        public IList<string> resultSearched_id = new List<string>();
        public int current_Index;
        /// <summary>
        /// Class1 adds one BiaoGeRow per listed family type here and then calls dataSort.
        /// </summary>
        public IList<BiaoGeRow> biaoGeRowLists = new List<BiaoGeRow>();
        private System.ComponentModel.IContainer components;
        private Panel panel2;
        public Panel panel1;
        public DataGridView dataGridView1;
        private Button button1;
        private TextBox textBox2;
        private Label label1;
        private TextBox textBox1;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private Label label3;
        private Label label2;
        private Button button2;
        private TextBox textBox4;
        private TextBox textBox3;
        private Button button4;
        public Button button3;
        private Label label5;
        private Label label4;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private Label label6;
        private Button button5;
        private Button button6;
        public TextBox textBox5;
        private Label label7;
        private Label label8;
        public Button button7;
        private CheckBox checkBox1;
        private Button button8;
        private GroupBox groupBox1;

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Win32 profile calls. GetPrivateProfileString copies the value of key in section of an
        /// INI file into retVal, up to size characters, falling back to def, and returns the count
        /// copied. WritePrivateProfileString writes val under that key.
        /// </summary>
        private class IniAccess
        {
            [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
            public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

            [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
            public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        }

        /// <summary>
        /// One grid row as text. Class1 fills str1 with the category, str2 with the family name and
        /// str3 with the type name, and leaves str4 and str5 unset.
        /// </summary>
        public class BiaoGeRow
        {
            public string str1;
            public string str2;
            public string str3;
            public string str4;
            public string str5;
        }
    }
}
