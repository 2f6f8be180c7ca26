namespace kG
{
	/// <summary>
	/// A size in floating point: Width, and the height read through klY and set through ylZ.
	/// </summary>
	public struct fdj
	{
		public fdj(float width, float height)
		{
			pya.KLDsXz();
			this.Width = width;
			this.height = height;
		}

		public float Width;

		private float height;

		public float klY()
		{
			return this.height;
		}

		public void ylZ(float value)
		{
			this.height = value;
		}
	}
}
