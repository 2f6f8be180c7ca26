namespace LanraVia.Diagnose
{
	/// <summary>
	/// The sources the program files its diagnose events under.
	/// </summary>
	public static class Department
	{
		public const string Cloud = "Cloud";
	}
}
