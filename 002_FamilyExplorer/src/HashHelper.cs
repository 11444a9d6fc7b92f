using System.Text;
using System.Security.Cryptography;

sealed class HashHelper
{
    public static string ComputeMd5Hash(string p_strPwd)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        // This resolves to Encoding.Default, the system ANSI code page, not strict ASCII.
        byte[] bytes = ASCIIEncoding.Default.GetBytes(p_strPwd);
        byte[] hash = md5.ComputeHash(bytes);
        md5.Clear();

        string strmd5 = string.Empty;
        // The last byte is left out: the family server stores and compares this 30-character form.
        for (int i = 0; i < hash.Length - 1; i++)
        {
            // Single-digit bytes are padded, so byte 0x0a gives "a" and is stored as "0a".
            strmd5 = strmd5 + hash[i].ToString("x").PadLeft(2, '0');
        }
        return strmd5;
    }

}
