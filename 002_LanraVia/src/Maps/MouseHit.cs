using LanraVia.Db;
using System.Runtime.CompilerServices;

namespace LanraVia.Maps
{
    /// <summary>
    /// Result of a mouse hit test on a map line; each index is null when the hit did not set it.
    /// </summary>
    public class MouseHit
    {
        int? fqa;
        int? fqb;
        int? fqc;
        object fqd;

        /// <summary>
        /// Gets or sets the line idx.
        /// </summary>
        /// <value>
        /// The line idx.
        /// </value>
        public int? LineIdx
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fqa; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fqa = value; }
        }

        /// <summary>
        /// Gets or sets the index of the pt.
        /// </summary>
        /// <value>
        /// The index of the pt.
        /// </value>
        public int? PointIdx
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fqb; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fqb = value; }
        }

        /// <summary>
        /// Gets or sets the index last.
        /// </summary>
        /// <value>
        /// The index last.
        /// </value>
        public int? IdxLast
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fqc; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fqc = value; }
        }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        public object Tag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fqd; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fqd = value; }
        }

        /// <summary>
        /// Determines whether [is first point].
        /// </summary>
        /// <returns>true if point is first point</returns>
        public bool IsFirstPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null PointIdx means no point was hit, so the result is false rather than
                // comparing null.
                return PointIdx != null && (PointIdx == 0);
            }
        }

        /// <summary>
        /// Determines whether [is last point].
        /// </summary>
        /// <returns>true if point is last point</returns>
        public bool IsLastPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Also false when IdxLast is null, since a set PointIdx never equals null; the
                // last point can only be detected when the hit filled in IdxLast.
                return PointIdx != null && (PointIdx == IdxLast);
            }
        }

        /// <summary>
        /// Checks if mousehit is not null and mousehit.lineidx is set
        /// </summary>
        /// <param name="mousehit">The mousehit.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasLineIdx(MouseHit mousehit)
        {
            // A negative LineIdx is treated the same as unset, so values below zero never count as
            // a line hit.
            return (mousehit != null && mousehit.LineIdx != null && mousehit.LineIdx >= 0);
        }
    }
}
