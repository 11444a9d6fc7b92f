using System;
using System.IO;
using System.Security.Cryptography;

namespace UpdateARXByCopy
{
    public partial class CheckNeedCopyFile
    {
        /// <summary>
        /// 文件内容的 MD5，十六进制小写
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(file)).Replace("-", "").ToLower();
            }
        }
    }
}
