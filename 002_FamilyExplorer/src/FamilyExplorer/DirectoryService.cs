using System;
using System.Collections.Generic;
using System.Linq;

namespace FamilyExplorer
{
	/// <summary>
	/// A folder of the family library
	/// </summary>
	public class DirectoryEntity
	{
		public string Dir { get; set; }

		public bool IsLocal { get; set; }
	}

	/// <summary>
	/// The local library folders the user added, kept in the setting "LocalDirectories" separated by '|'
	/// </summary>
	public static class DirectoryService
	{
		const string SettingKey = "LocalDirectories";

		static List<string> Load()
		{
			return SettingsStore.ReadSetting(SettingKey).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		public static List<DirectoryEntity> GetAllDirectories()
		{
			return Load().Select(d => new DirectoryEntity { Dir = d, IsLocal = true }).ToList();
		}

		public static void AddDirectory(DirectoryEntity dir)
		{
			List<string> dirs = Load();
			if (dirs.Contains(dir.Dir)) return;
			dirs.Add(dir.Dir);
			SettingsStore.WriteSetting(SettingKey, string.Join("|", dirs));
		}

		public static void RemoveDirectory(string dir)
		{
			List<string> dirs = Load();
			dirs.Remove(dir);
			SettingsStore.WriteSetting(SettingKey, string.Join("|", dirs));
		}
	}
}
