namespace LanraVia.Cyterix
{
	public enum TextAlign
	{
		/// <summary>
		/// Center is 0, so an unset value centers text.
		/// </summary>
		Center = 0,	// like android renderitem system
		Left = 1,
		Right = 2
	}
}
