/// <summary>
/// Decode XORs each character's low byte with the remaining length (length minus index) and its
/// high byte with the index, then interns the resulting string.
/// </summary>
public class StringDecoder
{
    public StringDecoder() { }
    public static string Decode(string value)
    {
        int length = value.Length;
        char[] chars = new char[length];
        for (int i = 0; i < length; ++i)
        {
            char ch = value[i];
            byte low = (byte)(ch ^ (length - i));
            byte high = (byte)((ch >> 8) ^ i);
            chars[i] = (char)((high << 8) | low);
        }
        return string.Intern(new string(chars));
    }
}
