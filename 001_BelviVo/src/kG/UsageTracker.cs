namespace kG
{
	public partial class UsageTracker
	{
		/// <summary>
		/// The UI element a usage event is about; its number is sent as the event's UiElement.
		/// </summary>
		public enum Category
		{
			Command,
			Execute,
			Info,
			Wo6g,
			QvMapControl76,
			QvMapControl79,
			_XX_MESSAGE_FORCED_NO_STATISTICS_,
			_XX_MESSAGE_FORCED_USAGE_
		}
	}
}
