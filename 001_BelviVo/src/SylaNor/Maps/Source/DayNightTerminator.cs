/*
 * Draws the day/night terminator line and the sun and moon icons as a vector overlay, taking zoom
 * range and bounds from _mainLayer. Init starts an hourly timer. Each PrepareZoomAsync call
 * rebuilds the cached pixel arrays only when the UTC minute or the main layer's name has changed,
 * then draws the sun, the moon and the terminator through _scene from those arrays.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Eto.Drawing;
using Eto.Forms;
using Eto.Mac.Forms;
using LanraVia;
using LanraVia.Db;
using SylaNor.Maps.Scene;
using LanraVia.Cyterix;
using SylaNor.Maps.World;
using LanraVia.Geo;

namespace SylaNor.Maps.Source
{
    public class DayNightTerminator : VectorMapSource
    {

        /// <summary>
        /// Level range and bounding box are delegated to _mainLayer, and the draw order is fixed at
        /// 1000.
        /// </summary>
        public override int MinLevel => _mainLayer.MinLevel;
        public override int MaxLevel => _mainLayer.MaxLevel;
        public override int DrawOrder => 1000;
        public override LocationArea Boundingbox => _mainLayer.Boundingbox;

        /// <summary>
        /// Holds the main layer's name at the last computation; together with _t it decides whether
        /// PrepareZoomAsync recomputes.
        /// </summary>
        string _mainlayer;
        Timer _autorefreshTimer;
        /// <summary>
        /// _x/_y hold the terminator polyline in pixels, _sx/_sy the sun's single point and _mx/_my
        /// the moon's.
        /// </summary>
        float[] _x;
        float[] _y;
        float[] _sx;
        float[] _sy;
        float[] _mx;
        float[] _my;

        /// <summary>
        /// UTC time truncated to the minute at the last computation.
        /// </summary>
        DateTime _t;

        Coordinate _sunZenith;
        Coordinate _moonZenith;

        SingleStyle blacklinestyle;
        SingleStyle labelstyle;
        SingleStyle sunstyle;
        SingleStyle moonstyle;

        public DayNightTerminator()
        {
            blacklinestyle = new SingleStyle()
            {
                Color = HelperX.Rgb2Color(0, 0, 0),
                Size = 1f,
                Flagstyle = 0,
            };
            labelstyle = new SingleStyle()
            {
                Color = HelperX.Rgb2Color(0, 0, 0),
                Color2 = HelperX.Rgb2Color(255, 255, 0),
                Size = 20,
                Size2 = 5,
                Flagstyle = (int)(SingleStyle.Flagstyles.DisplayName | SingleStyle.Flagstyles.DonotDeactivateNames)
            };
            // The sun icon is loaded once here, while the moon style gets its ImageSrc and Image
            // later, from the moon's altitude.
            sunstyle = new SingleStyle()
            {
                Flagstyle = (int)SingleStyle.Flagstyles.DonotRaiseCollisionFlag,
                ImageSrc = "sun-xxl.png",
                Size = 34,
                Image = BelviVo.QvxApp.StyleFactory.GetBitmapBytesResource("sun-xxl.png"),
            };
            moonstyle = new SingleStyle()
            {
                Flagstyle = (int)SingleStyle.Flagstyles.DonotRaiseCollisionFlag,
                Size = 28,
            };
        }

        public override void Init(IMarkEx mapitem, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportprogress)
        {
            base.Init(mapitem, mapcontrol, reportprogress);

            int delay = 3600000;   // 1 h
            // A System.Threading.Timer first fires after one delay and then after every further
            // delay, with its callback on a thread-pool thread; the field keeps the timer
            // referenced.
            _autorefreshTimer = new Timer(OnTimerElapsed, null, delay, delay);
        }

        void OnTimerElapsed(object x)
        {
            TilePreparer.yB4P();
        }

        public override void MarkChanged(IMarkEx mapitem, WhatsChanging whatschanging)
        {
            base.MarkChanged(mapitem, whatschanging);
        }
        protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            await base.PrepareZoomAsync(cancellationtoken, graphics);


            var dtt = DateTime.UtcNow;
            // Seconds are dropped, so the terminator is recomputed at most once per minute unless
            // the main layer changes.
            var d = new DateTime(dtt.Year, dtt.Month, dtt.Day, dtt.Hour, dtt.Minute, 0);
            if (d != _t || _mainlayer != _mainLayer.MarkEx.Mark.Name)
            {
                // calc only if necessary
                _t = d;
                _mainlayer = _mainLayer.MarkEx.Mark.Name;

                var pp = LanraVia.Geo.Astro.DayNightTerminator.CalcTerminator(DateTime.UtcNow, out _sunZenith, out _moonZenith);

                // Sun and moon are single-point arrays, so DrawPolygon draws them as icons in their
                // styles rather than as lines.
                _sx = new float[1];
                _sy = new float[1];
                CoordinateToPixel(_sunZenith, out _sx[0], out _sy[0]);

                _mx = new float[1];
                _my = new float[1];
                CoordinateToPixel(_moonZenith, out _mx[0], out _my[0]);

                var length = pp.Count;
                _x = new float[length];
                _y = new float[length];
                for (int i = 0; i < length; i++)
                {
                    // Each terminator point's Y is passed as the first Coordinate argument and its
                    // X as the second.
                    CoordinateToPixel(new Coordinate(pp[i].Y, pp[i].X), out _x[i], out _y[i]);
                }
                // The moon resource name uses the altitude truncated toward zero, so 12.7 gives
                // "Monduhr_12" and -3.6 gives "Monduhr_-3".
                var moontext = "Monduhr_" + ((int)_moonZenith.Altitude).ToString();
                // The bitmap is reloaded only when this name differs from the current one.
                if (moontext != moonstyle.ImageSrc)
                {
                    moonstyle.ImageSrc = moontext;
                    moonstyle.Image = BelviVo.QvxApp.StyleFactory.GetBitmapBytesResource(moontext);
                }
            }

            // Drawing runs on every call, reusing the cached arrays when no recomputation
            // happened.
            _scene.DrawPolygon(0, _sx, _sy, sunstyle, null, null);
            _scene.DrawPolygon(0, _mx, _my, moonstyle, null, null);
            _scene.DrawPolygon(0, _x, _y, blacklinestyle, null, null);
        }
    }
}
