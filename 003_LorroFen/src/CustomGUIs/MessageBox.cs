namespace CustomGUIs
{
    /// <summary>
    /// 提示框
    /// </summary>
    public static class MessageBox
    {
        public static System.Windows.Forms.DialogResult ShowKM(string text)
        {
            return System.Windows.Forms.MessageBox.Show(text, "提示");
        }
    }
}
