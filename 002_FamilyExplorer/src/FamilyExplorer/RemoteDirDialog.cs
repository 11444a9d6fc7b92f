using System;
using System.IO;
using System.Windows.Forms;
using FamilyExplorer.RemoteFamilyService;

namespace FamilyExplorer
{
	/// <summary>
	/// Asks for the name of a new folder under a folder of the server
	/// </summary>
	public class RemoteDirDialog : PromptDialog
	{
		readonly WebService _webService;
		readonly string _parentPath;

		public RemoteDirDialog(WebService webService, string parentPath)
		{
			_webService = webService;
			_parentPath = parentPath;
			this.Text = "新建目录：" + parentPath;
		}

		/// <summary>
		/// Name of the new folder
		/// </summary>
		public string NewDirName
		{
			get { return KeyWords; }
		}

		/// <summary>
		/// Full server path of the new folder
		/// </summary>
		public string DirName
		{
			get { return _parentPath + "\\" + NewDirName; }
		}

		protected override bool IsValid()
		{
			if (NewDirName.Length == 0 || NewDirName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || NewDirName.Contains("\\"))
			{
				MessageBox.Show("目录名称无效");
				return false;
			}
			if (Array.Exists(_webService.GetRootFamilyDirectory2(_parentPath), d => string.Equals(d, DirName, StringComparison.OrdinalIgnoreCase)))
			{
				MessageBox.Show("目录已存在");
				return false;
			}
			return true;
		}
	}
}
