using System;
using System.Threading.Tasks;

namespace kG
{
    public static class ParallelRunner
    {
        /// <summary>
        /// Calls the action once for every cell of a width by height grid, the rows in parallel.
        /// </summary>
        public static void vgG(Action<ThreadRange> action, int width, int height)
        {
            Parallel.For(0, height, row =>
            {
                ThreadRange cell = new ThreadRange { Qg9 = row };
                for (int column = 0; column < width; column++)
                {
                    cell.AgO = column;
                    action(cell);
                }
            });
        }
    }
}
