/*
 * Turns grids of elevation samples into coloured tile images. A shader is built from a ramp of
 * value/colour stops, which the constructor expands once into a 256-entry lookup table;
 * elevations, or slopes derived from them, are then mapped onto table indexes. GetDemTileZoom
 * takes a row-major grid whose outer ring of samples serves only as neighbours. It colours the
 * inner cells by plain elevation lookup, by slope in degrees, or by a computed hillshade grey, and
 * returns the pixels flipped vertically. FromShaderType supplies the fixed ramps, and the internal
 * members render test data or the table itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using LanraVia;

namespace SylaNor.Maps.Dems
{
    public class ColorShader
    {
        /// <summary>
        /// The five Atlas members pick an elevation range in FromShaderType; Slopeshader and
        /// Hillshading select their own branches in GetDemTileZoom, and every other member takes
        /// the plain elevation lookup.
        /// </summary>
        public enum ShaderType
        {
            Atlas1000, Atlas2500, Atlas5000, Atlas7000,Atlas9000,  Slopeshader, Hillshading
        }
        /// <summary>
        /// A ramp stop: a colour kept as separate ARGB bytes plus the value at which that colour
        /// applies exactly; _generateTable interpolates each channel between two neighbouring
        /// stops.
        /// </summary>
        public struct sColorValue
        {
            public byte A, R, G, B;
            public float Value;
            public sColorValue(Color c, float value)
            {
                this.A = c.A;
                this.R = c.R;
                this.G = c.G;
                this.B = c.B;
                this.Value = value;
            }
            public Color Col
            {
                get
                {
                    return Color.FromArgb(A, R, G, B);
                }
            }
        }
        /// <summary>
        /// Values at or below _minValue map to table index 0, and values at or above _maxValue map
        /// to the last index.
        /// </summary>
        float _maxValue;
        float _minValue;
        string _name;
        /// <summary>
        /// Number of interpolated entries; _generateTable appends one more, so the table holds 256
        /// colours and _value2col may return _tablecount itself.
        /// </summary>
        int _tablecount = 255;
        /// <summary>
        /// Sample values the table is interpolated at, filled only while the table is built.
        /// </summary>
        List<float> _tempValues;
        List<Color> _colorValueTable;
        List<sColorValue> _colorRamp;
        ShaderType _shaderType;

        /// <summary>
        /// All seven shader types in declaration order.
        /// </summary>
        public static List<ShaderType> ShaderList
        {
            get
            {
                return Enum.GetValues(typeof(ShaderType)).Cast<ShaderType>().ToList();
            }
        }

        /// <summary>
        /// Builds an eight-stop Atlas ramp at fixed fractions of a 2000 scale. For maxValue 5000
        /// the unit is 2.5, and the stops fall at 0, 1000, 1875, 2500, 3125, 3750, 4375 and 5000,
        /// running from green to white.
        /// </summary>
        static ColorShader _atlasbuild(ShaderType a, float maxValue)
        {
            float unit = maxValue / 2000;
                return new ColorShader(a, "Atlas " + maxValue.ToString("#"), 0, maxValue, new List<sColorValue>
                {
                    new sColorValue(Color.Green, 0 * unit),
                    new sColorValue(Color.LightGreen, 400 * unit),
                    new sColorValue(Color.Yellow, 750 * unit),
                    new sColorValue(Color.Orange, 1000 * unit),
                    new sColorValue(Color.Red, 1250 * unit),
                    new sColorValue(Color.Brown, 1500 * unit),
                    new sColorValue(Color.LightGray, 1750 * unit),
                    new sColorValue(Color.White, 2000 * unit)
                });
        }

        /// <summary>
        /// The default branch returns null, which only a number outside the enum reaches.
        /// </summary>
        public static ColorShader FromShaderType(ShaderType Shader)
        {
            switch(Shader)
            {
                case ShaderType.Atlas1000:
                    return _atlasbuild(Shader, 1000);
                case ShaderType.Atlas2500:
                    return _atlasbuild(Shader, 2500);
                case ShaderType.Atlas5000:
                    return _atlasbuild(Shader, 5000);
                case ShaderType.Atlas7000:
                    return _atlasbuild(Shader, 7000);
                case ShaderType.Atlas9000:
                    return _atlasbuild(Shader, 9000);
                case ShaderType.Slopeshader:
                    // Slope ramp in degrees: the 0 stop has alpha 0, so flat ground stays
                    // transparent, and the 14 stop is half transparent; slopes of 50 degrees or
                    // more get the last colour.
                    return new ColorShader(Shader, "Slope", 0, 50, new List<sColorValue>
                        {
                            new sColorValue(Color.FromArgb(0,255,255,255), 0),
                            new sColorValue(Color.FromArgb(128, 204,255,201), 14),
                            new sColorValue(Color.FromArgb(83,255,83), 25),
                            new sColorValue(Color.Yellow, 30),
                            new sColorValue(Color.FromArgb(255,150,42), 35),
                            new sColorValue(Color.FromArgb(255,57,57), 40),
                            new sColorValue(Color.FromArgb(255,76,255), 45),
                            new sColorValue(Color.FromArgb(175,93,255), 50)
                        });
                case ShaderType.Hillshading:
                    // The Hillshading branch of GetDemTileZoom computes its grey and alpha
                    // directly rather than through _valToColor.
                    return new ColorShader(Shader, "Hillshade", 0, 100, new List<sColorValue>
                        {
                            new sColorValue(Color.White, 0),
                            new sColorValue(Color.Black, 100)
                        });
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets only the name; no ramp or table is built, so the lookup methods need the other
        /// constructor.
        /// </summary>
        public ColorShader(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The ramp must hold at least two stops in ascending Value order, because _generateTable
        /// reads the first two and last two stops and searches for enclosing stops by value.
        /// </summary>
        public ColorShader(ShaderType type,  string name,  float min, float max, List<sColorValue> ramp)
        {
            _shaderType = type;
            _maxValue = max;
            _minValue = min;
            _name = name;
            _colorRamp = ramp;
            _generateTable();
        }

        /// <summary>
        /// Always true, so GetDemTileZoom treats the outermost ring of input samples as neighbours
        /// only and returns an image two pixels smaller in each dimension.
        /// </summary>
        public bool NeedExendedElevations
        {
            get { return true; }
        }

        /// <summary>
        /// Clamps to 0 and _tablecount at the range ends; otherwise it scales value by
        /// _tablecount/(max - min) and rounds. For Atlas5000, 2500 gives 255/5000*2500 = 127.5,
        /// which Math.Round rounds to even, giving 128.
        /// </summary>
        int _value2col(float value)
        {
            if (value <= _minValue)
                return 0;
            if (value >= _maxValue)
                return _tablecount;
            return (int)Math.Round(((_tablecount / (_maxValue - _minValue) * value)), 0);
        }

        /// <summary>
        /// Indexes run from 0 to 255, and all are valid because the table has 256 entries.
        /// </summary>
        Color _valToColor(float value)
        {
            int index = _value2col(value);
            return _colorValueTable[index];
        }

        void _generateTable()
        {
            _tempValues = new List<float>();
            // Spacing chosen so that 255 samples span min to max inclusive in 254 steps; for
            // Slopeshader that is 50/254, about 0.197 degrees.
            var delta = (_maxValue - _minValue)/(_tablecount - 1);
            
            float value = _minValue;
            // Float accumulation can push the last sample past _maxValue and out of the loop; the
            // check below then appends _maxValue, so there are at least _tablecount samples.
            while(value <= _maxValue)
            {
                _tempValues.Add(value);
                value += delta;
            }
            if(_tempValues.Count < _tablecount)
                _tempValues.Add(_maxValue);

            sColorValue ramp_min, ramp_max;
            _colorValueTable = new List<Color>();
            ramp_min = new sColorValue();
            ramp_max = new sColorValue();
            for(int i = 0; i < _tablecount; i++ )
            {
                var v = _tempValues[i];
                // The end samples use the outer stop pairs directly, since the searches below
                // could find no stop on one side: nothing below the minimum, or nothing at or
                // above a sample at the maximum.
                if(i == 0)
                {
                    ramp_min = _colorRamp[0];
                    ramp_max = _colorRamp[1];
                }
                else if (i == _tablecount - 1)
                {
                    var c = _colorRamp.Count;
                    ramp_min = _colorRamp[c - 2];
                    ramp_max = _colorRamp[c - 1];
                }
                else
                {
                    // Takes the nearest stop strictly below v and the first stop at or above it;
                    // when v equals a stop, that stop becomes ramp_max, diff is 1 and its colour
                    // is used unchanged.
                    ramp_min = _colorRamp.Where(c => c.Value < v).LastOrDefault();
                    ramp_max = _colorRamp.Where(c => c.Value >= v).FirstOrDefault();
                }
                
                // Fraction of the way from ramp_min to ramp_max. For Hillshading sample 127, v is
                // about 50 and diff 0.5, so each channel is 255 + (0 - 255) * 0.5 = 127.5,
                // truncated to 127 by the int casts below.
                var diff = (v - ramp_min.Value) / (ramp_max.Value - ramp_min.Value);
                float r = ramp_min.R + (ramp_max.R - ramp_min.R) * diff;
                float g = ramp_min.G + (ramp_max.G - ramp_min.G) * diff;
                float b = ramp_min.B + (ramp_max.B - ramp_min.B) * diff;
                float a = ramp_min.A + (ramp_max.A - ramp_min.A) * diff;
                _colorValueTable.Add(Color.FromArgb((int)a, (int)r, (int)g, (int)b));
            }
            // Appends the last stop's colour as entry 255, the index _value2col returns for values
            // at or above _maxValue.
            _colorValueTable.Add(_colorRamp.Last().Col);
        }



        public override string ToString()
        {
            return _name;
        }


        /// <summary>
        /// Creates an image for a specific tile format.
        /// This routine also does the color shading of the tile.
        /// </summary>
        public LanraVia.Pixels GetDemTileZoom(float[] values, double widthInPixel, double heightInPixel, LanraVia.Geo.LocationArea extentArea, float noElevationValue, float sunFromAngle = 337, float zfactor = 1f)
        {
            // values must hold width * height samples in row-major order, with row y at offset y *
            // width; the sizes are truncated, so 253.7 becomes 253.
            int width = (int)widthInPixel;
            int height = (int)heightInPixel;
            // Neighbour reads turn the no-elevation marker into 0, so a void beside a valid cell
            // enters the gradient as height 0.
            Func<int, float> ToFloat = i =>
            {
                float v = values[i];
                if(v == noElevationValue)
                    v = 0;
                return v;
            };
            // Only the inner cells are output: input cell (x, y) becomes pix[y - 1, x - 1].
            var pix = NeedExendedElevations  ?  new LanraVia.PixelColor[height - 2, width - 2 ] : new LanraVia.PixelColor[height, width];
            if (_shaderType == ShaderType.Slopeshader)
            {
                // Ground distance per sample row, used for both gradient axes; without an area it
                // is 1, and gradients stay in raw height units per sample.
                var scale = extentArea != null ? extentArea.HeightInMeter/height   : 1;
                for (int y = 1; y < height - 1; y++)
                {
                    for (int x = 1; x < width - 1; x++)
                    {
                        int index = y * width + x;
                        if (values[index] == noElevationValue)
                            pix[y - 1, x - 1] = LanraVia.PixelColor.Null();
                        else
                        {
                            int tl = index - 1;
                            int tr = index + 1;
                            int ul = tl - width;
                            int um = index - width;
                            int ur = tr - width;
                            int bl = tl + width;
                            int bm = index + width;
                            int br = tr + width;

                            float zul = ToFloat(ul);
                            float zum = ToFloat(um);
                            float zur = ToFloat(ur);
                            float zml = ToFloat(tl);
                            float zmr = ToFloat(tr);
                            float zbl = ToFloat(bl);
                            float zbm = ToFloat(bm);
                            float zbr = ToFloat(br);
                            
                            // Horn 3x3 gradient: each side sums its three neighbours with the
                            // middle one weighted 2, so dividing by 8 * scale gives rise over run
                            // across the two-cell span.
                            double dzdx = ((zur + 2 * zmr + zbr) - (zul + 2 * zml + zbl)) / (8 * scale);
                            double dzdy = ((zbl + 2 * zbm + zbr) - (zul + 2 * zum + zur)) / (8 * scale); ;
                            // Slope angle in degrees; for example, dzdx 1 and dzdy 0 give atan(1)
                            // = 45, which the Slope table colours close to its 45 stop.
                            double slope = Math.Atan(Math.Sqrt(dzdx * dzdx + dzdy * dzdy)) * 180 / Math.PI;
                            var c = _valToColor((float)slope);
                            // The table colour is passed to PixelColor as blue, green, red, alpha.
                            pix[y - 1, x - 1] = new LanraVia.PixelColor(c.B, c.G, c.R, c.A);
                        }
                    }
                }
            }
            else if (_shaderType == ShaderType.Hillshading)
            {
                // The sun elevation is fixed at 45 degrees; az holds 90 - 45 in radians, which the
                // illumination formula uses through its cosine and sine.
                int sunangle = 45;
                double az = (90 - sunangle) * Math.PI / 180;
                // Converts sunFromAngle to (360 - angle) + 90 degrees in radians; the default 337
                // gives 113 degrees, about 1.97 radians.
                double sunAngleRad = ((360 - sunFromAngle) + 90) * Math.PI /180;
                double scale = extentArea != null ? extentArea.HeightInMeter / height : 1;
                for (int y = 1; y < height - 1; y++)
                {
                    for (int x = 1; x < width - 1; x++)
                    {
                        int index = y * width + x;
                        if (values[index] == noElevationValue)
                            pix[y - 1, x - 1] = LanraVia.PixelColor.Null();
                        else
                        {
                            // Same 3x3 neighbourhood as the slope branch, but the t* indexes lie
                            // one row later in the array and the b* indexes one row earlier.
                            int m = index - 1;
                            int p = index + 1;

                            int tl = m + width;
                            int tm = index + width;
                            int tr = p + width;
                            int bl = m - width;
                            int bm = index - width;
                            int br = p - width;

                            float ztl = ToFloat(tl);
                            float ztm = ToFloat(tm);
                            float ztr = ToFloat(tr);
                            float zml = ToFloat(m);
                            float zmm = ToFloat(index);
                            float zmr = ToFloat(p);
                            float zbl = ToFloat(bl);
                            float zbm = ToFloat(bm);
                            float zbr = ToFloat(br);

                            double dzdx = ((ztr + 2 * zmr + zbr) - (ztl + 2 * zml + zbl)) / (8 * scale);
                            double dzdy = ((zbl + 2 * zbm + zbr) - (ztl + 2 * ztm + ztr)) / (8 *scale);

                            // Slope in radians, with the gradient scaled by zfactor + 0.1; the
                            // default zfactor 1 scales it by 1.1, and zfactor 0 still leaves 0.1.
                            double slope = Math.Atan((zfactor + 0.1) * (Math.Sqrt(dzdx * dzdx + dzdy * dzdy)));
                            // Aspect is kept in 0..2π; where dzdx is 0, fixed quarter turns
                            // replace atan2, and cells with no gradient keep 0.
                            double aspect = 0;
                            if (dzdx != 0)
                            {
                                aspect = Math.Atan2(dzdy, -dzdx);
                                // Wraps negative atan2 results into 0..2π, so -π/2 becomes 3π/2.
                                if (aspect < 0)
                                    aspect = 2 * Math.PI + aspect;
                            }
                            else
                            {
                                if (dzdy > 0)
                                    aspect = Math.PI / 2;
                                else if (dzdy < 0)
                                    aspect = 2 * Math.PI - Math.PI / 2;
                            }

                            // On flat ground the slope is 0, and this reduces to cos(π/4), about
                            // 0.707.
                            var color = (Math.Cos(az) * Math.Cos(slope) + Math.Sin(az) * Math.Sin(slope) * Math.Cos(sunAngleRad - aspect));

                            // Clipping keeps the byte conversion in range; faces turned away from
                            // the sun become 0.
                            LanraVia.HelperX.Clip(ref color, 0, 1);
                            // For the flat example, c is 180 and a is 75, so lit ground is light
                            // and mostly transparent while shadowed ground is dark and opaque.
                            byte c = (byte)(color * 255);
                            byte a = (byte)(255 - c);
                            pix[y - 1, x - 1] = new LanraVia.PixelColor(c, c, c, a);
                        }
                    }
                }
            }
            else
            {
                // Each inner cell's raw elevation is looked up directly; values below the range
                // get the first colour and values above it the last.
                for (int y = 1; y < height - 1; y++)
                {
                    for (int x = 1; x < width - 1; x++)
                    {
                        int index = y * width + x;
                        if(values[index] == noElevationValue)
                            pix[y - 1, x - 1] = LanraVia.PixelColor.Null();
                        else
                        {
                            var c = _valToColor(values[index]);
                            pix[y - 1, x - 1] = new LanraVia.PixelColor(c.B, c.G, c.R, c.A);
                        }
                    }
                }

            }
            var pixels = new LanraVia.Pixels(pix);
            // Reverses the row order of the finished image before it is returned.
            pixels.SetBits(LanraVia.PixelTools.Flip(pixels.GetBits(), LanraVia.FlipMode.Vertical));
            return pixels;
        }


        public static void Test()
        {

        }
        /// <summary>
        /// Random grid in row-major order with values from 0 up to _maxValue, shaped like the
        /// values input of GetDemTileZoom.
        /// </summary>
        internal float[] CreateDemTileZoomImage_Test( int width, int height)
        {
            var r = new Random();
            var v = new float[width * height];
            int i = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var p = r.NextDouble() *_maxValue;
                    v[i++] = (float)p;
                }
            }
            return v;
        }
        /// <summary>
        /// Draws one 20-pixel band per table entry into an image 110 wide and 256 * 20 = 5120 tall,
        /// then saves it.
        /// </summary>
        internal void DrawSchaderTable()
        {
            int stride = 20;
            int w = 110;
            int imagewidth = _colorValueTable.Count * stride;
            var pix = new LanraVia.Pixels(w, imagewidth);
            using (var lck = LanraVia.PixelToSKImageConverter.LockPixelArray(pix.GetBits()))
            {
                // Channel order is chosen per platform: RGBA on macOS and BGRA otherwise.
                var ct = PlatformDependant.OS_Platform == PlatformDependant.OS.MacOS ? SkiaSharp.SKColorType.Rgba8888 : SkiaSharp.SKColorType.Bgra8888;
                using (var s = SkiaSharp.SKSurface.Create(new SkiaSharp.SKImageInfo(pix.Width, pix.GetHeight(), ct,   SkiaSharp.SKAlphaType.Premul), lck.ImageData, pix.Width * 4))
                {
                    SkiaSharp.SKCanvas c = s.Canvas;
                    for (int i = 0; i <= _colorValueTable.Count - 1; i++)
                    {
                        // Bands are counted from the bottom: entry 0 is centred at y = 5120 - 5,
                        // so low values sit at the bottom and high values at the top.
                        int p = (i * stride) + 5;
                        var color = _colorValueTable[i];
                        var linePaint = new SkiaSharp.SKPaint
                        {
                            Color = new SkiaSharp.SKColor(color.R, color.G, color.B, color.A),
                            StrokeWidth = stride
                        };
                        c.DrawLine(0, imagewidth - p, w, imagewidth - p, linePaint);
                    }
                }
            }

            pix.Save("tam12");
        }

        /// <summary>
        /// True when the mean stop value is below 90: Slope averages 239/8, about 29.9, and
        /// Hillshading 50, so both are true; Atlas1000 averages 4325/8, about 541, so it is false.
        /// </summary>
        internal bool IsSlope
        { get
            {
                var a = 0f;
                for(int i = 0; i <= _colorRamp.Count -1; i++)
                {
                    a += _colorRamp[i].Value;
                }
                a = a / _colorRamp.Count;
                return a < 90;
            }
        }
    }
}
