namespace SylaNor.Maps.Source.Cal
{
	/// <summary>
	/// Type of a value in a calibration (.cal) file line "name = type = value".
	/// </summary>
	public enum CalParsOfd
	{
		Bool,
		UChar,
		ULong,
		Float,
		Double,
		Text,
		Markup
	}
}
