/*
 * Counts calls to Progress against a fixed maximum and keeps the last whole percentage reached.
 * For example, with max 200 the 3rd call gives 300/200 = 1 percent.
 */
namespace LanraVia
{
    using System.Runtime.CompilerServices;

    public class ReportPercentageSimple
    {
        private int _max;
        private int _i;
        private int _p0;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReportPercentageSimple(int max)
        {
            _max = max;
            _i = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Progress()
        {
            _i++;
            int p = (int)((_i * 100f) / _max);

            if (p != _p0)
            {
                _p0 = p;
            }
        }
    }
}
