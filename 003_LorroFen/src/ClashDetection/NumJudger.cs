/*
 * Filters a text box key press as soon as it is constructed. A key passes if both the new text and
 * the key alone parse as a float, or if it is a digit, '.' or backspace; anything else is marked
 * handled and dropped. So 'a' typed after '1' is rejected, while '.' typed after '1.' passes.
 */
using System.Windows.Forms;
namespace ClashDetection
{
    class NumJudger
    {
        public NumJudger(object sender, KeyPressEventArgs e, TextBox textBox1)
        {
            bool bIsNumeric;
            bool bIsPartiallyNumeric;
            float resultNum = 0;
            bIsNumeric = float.TryParse(textBox1.Text + e.KeyChar, out resultNum);
            bIsPartiallyNumeric = float.TryParse(e.KeyChar.ToString(), out resultNum);
            if (!bIsNumeric || !bIsPartiallyNumeric)
            {
                char cPressedKey = e.KeyChar;
                e.Handled = (e.KeyChar != '.' && (cPressedKey < '0' || cPressedKey > '9') && cPressedKey != '\b');                
            }
        }
    }
}
