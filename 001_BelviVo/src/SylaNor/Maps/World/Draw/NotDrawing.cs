/*
 * A do-nothing drawing mode: it never offers a point, ignores mouse moves, and reports every mouse
 * press as unhandled, so the map keeps its normal behaviour.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SylaNor.Maps.World.Draw
{

    public class NotDrawing : IDrawInMap
    {
        private string? cursor;
        public string? CursorName { get; private set; }
        public string? UsePointCommandLabel { get; private set; }
        /// <summary>
        /// Never assigned, so always false.
        /// </summary>
        public bool CanUsePoint { get; }
        /// <summary>
        /// Only stores the flag; no status button is updated or state reset.
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Never assigned, so it holds '\0'.
        /// </summary>
        public char KeyForActivation { get; }
        public bool IsPossibleNextPoint(List<LanraVia.Db.IMarkEx>? a)
        {
            return false;
        }

        public Task Mousemove(List<LanraVia.Db.IMarkEx> a, Rubberband? b, Magnet c, LanraVia.Geo.Coordinate d)
        {
            return Task.CompletedTask;
        }

        public async Task<bool> Mousedown(LanraVia.Maps.CurrentMouseKeysStatus a, LanraVia.Geo.Coordinate b, List<LanraVia.Db.IMarkEx>? c, Rubberband? d, Magnet e)
        {
            return false;
        }
    }
}
