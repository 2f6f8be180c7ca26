namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Where a copied part starts in a pixel grid: column X and row Y.
    /// </summary>
    public struct GridOffset
    {
        public GridOffset(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }

        public int Y { get; }
    }
}
