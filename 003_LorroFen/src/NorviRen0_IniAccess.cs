/*
 * Reads and writes key/value settings in INI files under the user's Documents folder
 * (SpecialFolder.Personal) by calling the Win32 profile-string functions declared in IniAccess.
 * OTSetting has overloads that target the main project file, the shared file or a path the caller
 * gives, plus a separate pair for the promotion record file. Paths are built once in static
 * initialisers. Every call goes straight to kernel32, so nothing is cached between a Write and a
 * later Read.
 */
#region namespace

using System;
using System.Text;
using System.Runtime.InteropServices;

#endregion

/// <summary>
/// 操作设置文件(INI文件)
/// </summary>
class OTSetting
{
    /// <summary>
    /// Default target for the Write and Read overloads that take no file argument; it is public and
    /// static, so an assignment changes the file used by all later calls.
    /// </summary>
    public static string mConfigFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\BRABETRA\\BRIRODORNorviRenProj15.ini";
    public static string mConfigFilePathShare = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\BRABETRA\\BRIRODORNorviRenShare15.ini";
    public static string mConfigFileSecrete = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\BRABETRA\\A4B5C6D.txt";
    /// <summary>
    /// 取得设置文件的完整路径.
    /// </summary>
    /// <returns></returns>
    public static string GetConfigFile()
    {
        return mConfigFilePath;
    }

    /// <summary>
    /// 添加信息
    /// </summary>
    /// <param name="lpAppName"></param>
    /// <param name="lpKeyName"></param>
    /// <param name="lpString"></param>
    public static void Write(string lpAppName, string lpKeyName, string lpString)
    {
        IniAccess.WritePrivateProfileString(
            lpAppName, lpKeyName, lpString, mConfigFilePath);
    }

    /// <summary>
    /// Writes to the file named by the caller instead of the default project file.
    /// </summary>
    public static void Write(string lpAppName, string lpKeyName, string lpString, string fielName)
    {
        IniAccess.WritePrivateProfileString(
            lpAppName, lpKeyName, lpString, fielName);
    }

    /// <summary>
    /// The share argument only selects this overload; its value is not read, so passing false still
    /// writes to the shared file.
    /// </summary>
    public static void Write(string lpAppName, string lpKeyName, string lpString, bool share)
    {
        IniAccess.WritePrivateProfileString(
            lpAppName, lpKeyName, lpString, mConfigFilePathShare);
    }

    /// <summary>
    /// 读取信息
    /// </summary>
    /// <param name="lpAppName"></param>
    /// <param name="lpKeyName"></param>
    /// <param name="lpDefault"></param>
    /// <param name="nSize"></param>
    /// <returns></returns>
    public static string Read(
        string lpAppName,
        string lpKeyName,
        string lpDefault,
        int nSize)
    {
        // The buffer starts at 500 characters and nSize is the limit handed to the API; when the
        // section or key is absent, the API copies lpDefault into the buffer, so the caller's
        // default comes back.
        StringBuilder retVal = new StringBuilder(500);
        IniAccess.GetPrivateProfileString(
            lpAppName, lpKeyName, lpDefault,
            retVal, nSize, mConfigFilePath);
        return retVal.ToString();
    }

    public static string Read(
        string lpAppName,
        string lpKeyName,
        string lpDefault,
        int nSize,
        string fileName)
    {
        StringBuilder retVal = new StringBuilder(500);
        IniAccess.GetPrivateProfileString(
            lpAppName, lpKeyName, lpDefault,
            retVal, nSize, fileName);
        return retVal.ToString();
    }

    /// <summary>
    /// As with the matching write overload, the bool only picks the shared file and its value is
    /// ignored.
    /// </summary>
    public static string Read(
        string lpAppName,
        string lpKeyName,
        string lpDefault,
        int nSize,
        bool share)
    {
        StringBuilder retVal = new StringBuilder(500);
        IniAccess.GetPrivateProfileString(
            lpAppName, lpKeyName, lpDefault,
            retVal, nSize, mConfigFilePathShare);
        return retVal.ToString();
    }

    // 用于操作推广提示文件
    private static string promotionRecordFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\BRABETRA\\Proj.data";
    /// <summary>
    /// Writes go to promotionRecordFile, which is kept apart from both settings files.
    /// </summary>
    public static void WritePrompt(string lpAppName, string lpKeyName, string lpString)
    {
        IniAccess.WritePrivateProfileString(
            lpAppName, lpKeyName, lpString, promotionRecordFile);
    }
    public static string ReadPrompt(
        string lpAppName,
        string lpKeyName,
        string lpDefault,
        int nSize)
    {
        StringBuilder retVal = new StringBuilder(500);
        IniAccess.GetPrivateProfileString(
            lpAppName, lpKeyName, lpDefault,
            retVal, nSize, promotionRecordFile);
        return retVal.ToString();
    }


}

/// <summary>
/// Windows API 操作INI文件
/// </summary>
class IniAccess
{
    /// <summary>
    /// Returns the number of characters copied into retVal, not counting the terminating null; the
    /// callers above ignore it and read the buffer instead.
    /// </summary>
    [DllImport("kernel32")]
    public static extern int GetPrivateProfileString(
        string section, string key, string def,
        StringBuilder retVal, int size,
        string filePath);

    /// <summary>
    /// Creates the file, section or key as needed; a null key deletes the whole section and a null
    /// value deletes the key.
    /// </summary>
    [DllImport("kernel32")]
    public static extern long WritePrivateProfileString(
        string section, string key, string val,
        string filePath);
}
