namespace FamilyExplorer
{
	/// <summary>
	/// The logged-in user and his rights, as the server's user record holds them
	/// </summary>
	public class MyUser : DatabaseLayer.User
	{
	}
}
