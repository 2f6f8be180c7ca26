namespace kG
{
	/// <summary>
	/// A rotated box: its centre qBN, its size JBb and its angle nBj in degrees. Ellipse converts to and from it.
	/// </summary>
	public struct ldM
	{
		public FloatPoint qBN;

		public fdj JBb;

		public float nBj;
	}
}
