namespace kG
{
    /// <summary>
    /// The cell one call of a ParallelRunner loop works on: row Qg9, column AgO.
    /// </summary>
    public struct ThreadRange
    {
        public int Qg9;
        public int AgO;
    }
}
