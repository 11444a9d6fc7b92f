namespace FamilyExplorer
{
	/// <summary>
	/// Setting keys of the remembered login
	/// </summary>
	public static class ConstName
	{
		public const string User_Name = "UserName";
		public const string User_Password = "UserPassword";
	}
}
