/*
 * Holds optional extra data for an item: a list of curve data, the diagram settings for it, and a
 * delegate for producing further details. All three are plain get/set properties with no checks,
 * and the constructor sets none of them, so each starts as null.
 */
using LanraVia.Xy;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LanraVia.Db
{
    public class MoreData
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MoreData()
        {
        }

        public List<CurveData> XYData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _xydata; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _xydata = value; }
        }
        List<CurveData> _xydata;

        public DiagranSettings XYSettings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _xysettings; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _xysettings = value; }
        }
        DiagranSettings _xysettings;

        /// <summary>
        /// The delegate is only stored here; calling it, and deciding what it takes and returns, is
        /// left to code that reads this property.
        /// </summary>
        public Func<object, object> DetailsMoreDataFunc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _detailedmore; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _detailedmore = value; }
        }
        Func<object, object> _detailedmore;
    }
}
