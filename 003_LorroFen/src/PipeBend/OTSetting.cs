using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace PipeBend 
{
    class OTSetting
    {
		/// <summary>
		/// Settings files live under the user's Documents folder; Write with no file name is the
		/// only method that creates the folder first.
		/// </summary>
		static string mConfigFilePath =
			Environment.GetFolderPath(Environment.SpecialFolder.Personal)
			+ @"\BRABETRA\BRIRODORNorviRenProj15.ini";
		static string mConfigFilePathShare =
			Environment.GetFolderPath(Environment.SpecialFolder.Personal)
			+ @"\BRABETRA\BRIRODORNorviRenShare15.ini";

		static string promotionRecordFile=Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            +@"\JunDian\Lic.fat";

		public static String GetConfigFile()
		{
			return mConfigFilePath;
		}

		/// <summary> 
		/// 写入INI设置文件，需要加载名位：KERNEL32.dll的函数WritePrivateProfileString这个函数中
		/// </summary> 
		/// <param name="lpAppName"> 字段名 </param> 
		/// <param name="lpKeyName">键名</param> 
		/// <param name="lpString">内容</param>
		public static void Write(string lpAppName, string lpKeyName, string lpString)
		{
			if (!System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BRABETRA"))
			{
				System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BRABETRA");
			}

			IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, mConfigFilePath);
		}

		public static void Write(string lpAppName, string lpKeyName, string lpString,string fielName)
		{
			IniAccess.WritePrivateProfileString(lpAppName,lpKeyName,lpString,fielName);
		}

		/// <summary>
		/// The share flag's value is ignored; this overload always writes to the shared file.
		/// </summary>
		public static void Write(string lpAppName, string lpKeyName, string lpString, bool share)
		{
			IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, mConfigFilePathShare);
		}

		/// <summary> 
		/// 读取INI设置文件，需要加载名位：KERNEL32.dll的函数GetPrivateProfileString这个函数中
		/// </summary> 
		/// <param name="lpAppName">字段名</param> 
		/// <param name="lpKeyName">键名</param>
		/// <param name="lpDefault">缺省时返回的默认值</param>
		/// <param name="nSize">读取字符串的最大长度即内容字符串长度</param>
		/// <returns>读取的结果值</returns>
		public static string Read(string lpAppName, string lpKeyName, string lpDefault, int nSize)
		{
			// The buffer is created with a capacity of 500, but the length passed to the API is
			// nSize, so nSize should not be larger than 500.
			StringBuilder result = new StringBuilder(500);

			IniAccess.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, result, nSize, mConfigFilePath);
			return result.ToString();
		}

		public static string Read(string lpAppName, string lpKeyName, string lpDefault, int nSize,string fileName)
		{
			StringBuilder result = new StringBuilder(500);

			IniAccess.GetPrivateProfileString( lpAppName, lpKeyName, lpDefault, result, nSize, fileName);
			return result.ToString();
		}

		public static string Read(string lpAppName, string lpKeyName, string lpDefault, int nSize, bool share)
		{
			StringBuilder result = new StringBuilder(500);

			IniAccess.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, result, nSize, mConfigFilePathShare);
			return result.ToString();
		}


		public static void WritePrompt(string lpAppName, string lpKeyName, string lpString)
		{
			IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, promotionRecordFile);
		}

		public static string ReadPrompt(string lpAppName, string lpKeyName, string lpDefault, int nSize)
		{
			StringBuilder result = new StringBuilder(500);

			IniAccess.GetPrivateProfileString( lpAppName, lpKeyName, lpDefault, result, nSize, promotionRecordFile);
			return result.ToString();
		}
	}

	/// <summary>
	/// Win32 wrappers; GetPrivateProfileString returns lpDefault when the file, section or key is
	/// missing.
	/// </summary>
	class IniAccess
	{
		//声明读写INI文件的API函数 
		[DllImport("kernel32")]
		public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
		[DllImport("kernel32")]
		public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

	}

}
