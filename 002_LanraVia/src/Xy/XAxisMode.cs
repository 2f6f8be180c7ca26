namespace LanraVia.Xy
{
	/// <summary>
	/// What the x axis of a diagram shows. The lower-case names and Day are the names the program
	/// uses for the same modes.
	/// </summary>
	public enum XAxisMode
	{
		Distance,
		Time,
		Duratation,
		Point,
		distance = Distance,
		time = Time,
		walltime = Duratation,
		Day = Time
	}
}
