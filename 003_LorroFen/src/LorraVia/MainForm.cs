using System.Collections.Generic;

namespace CALSAZA_DevicesBuckling
{
	/// <summary>
	/// The saved control values, keyed by each control's Tag, that WindowsFormMethods.ReadData restores.
	/// </summary>
	internal static class MainForm
	{
		public static Dictionary<string, object> dic_Value = new Dictionary<string, object>();
	}
}
