namespace LanraVia.Xy
{
	/// <summary>
	/// What the y axis of a diagram shows. The lower-case names and Default are the names the
	/// program uses for the same modes.
	/// </summary>
	public enum YAxisMode
	{
		Altitude,
		Speed,
		AltSumUp,
		AltSumDown,
		Heartrate,
		Cadence,
		Counts,
		CountsLog,
		altitude = Altitude,
		speed = Speed,
		cumaltsup = AltSumUp,
		cumaltsdown = AltSumDown,
		heartbeats = Heartrate,
		cadence = Cadence,
		Default = Counts
	}
}
