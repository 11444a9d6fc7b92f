/*
 * Appends and checks a single check digit derived from a string's character codes.
 */
using System;
using System.Linq;
using System.Management;

public class RecommendManager
{
    public static string ValicateString(string source)
    {
        string id = source;
        char[] charArr = id.ToCharArray();
        int idresult = 0;
        // The character codes are summed with the first one tripled, 2 is subtracted, and the last
        // digit is appended: "ABCDE" gives 195+66+67+68+69−2 = 463, so "ABCDE3".
        for (int i = 0; i < charArr.Count(); i++)
        {
            char id_char = charArr[i];
            int num = id_char;
            if (i == 0)
            {
                num = num * 3;
            }
            idresult += num;
        }
        idresult -= 2;
        string id_valicate = idresult.ToString();

        string code = id + id_valicate.Substring(id_valicate.Count() - 1, 1);
        return code;
    }

    public static bool IsValicatedString(string source)
    {
        bool bRet = false;

        if (source.Length < 6)
        {
            bRet = false;
            return bRet;
        }

        // Only the first five characters are recomputed and the whole string is compared, so only
        // six-character strings can pass.
        string preStr = source.Substring(0, 5);
        string validateStr = ValicateString(preStr);
        if (source == validateStr)
        {
            bRet = true;
        }

        return bRet;
    }
}
