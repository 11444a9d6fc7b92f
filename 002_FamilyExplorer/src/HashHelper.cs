using System.Text;
using System.Security.Cryptography;

sealed class HashHelper
{
    public static string ComputeMd5Hash(string p_strPwd)
    {
        MD5 _md5new = new MD5CryptoServiceProvider();
        byte[] _cleanstr_ = ASCIIEncoding.Default.GetBytes(p_strPwd);
        byte[] _md5new_ = _md5new.ComputeHash(_cleanstr_);
        _md5new.Clear();

        string strmd5 = string.Empty;
        for (int i = 0; i < _md5new_.Length - 1; i++)
        {
            strmd5 = strmd5 + _md5new_[i].ToString("x").PadLeft(2, '0');
        }
        return strmd5;
    }

}
