using System;
using System.IO;

namespace LorraVia
{
	/// <summary>
	/// The backup file that the Download methods append to: Documents\LorraVia\备份.<ext>.
	/// </summary>
	internal static class MyUtils
	{
		public static string file;

		/// <summary>
		/// Makes the backup folder when it is missing.
		/// </summary>
		public static void CheckSaveFile()
		{
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "LorraVia"));
		}

		public static void DownloadFile(string ext)
		{
			file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "LorraVia", "备份." + ext);
		}
	}
}
