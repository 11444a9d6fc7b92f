namespace FamilyExplorer
{
	/// <summary>
	/// Two values, as properties so that lists of pairs can be data sources (DisplayMember/ValueMember)
	/// </summary>
	public class Pair<T1, T2>
	{
		public Pair(T1 first, T2 second)
		{
			First = first;
			Second = second;
		}

		public T1 First { get; set; }

		public T2 Second { get; set; }
	}
}
