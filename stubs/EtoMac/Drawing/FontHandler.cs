// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless font. It keeps its
// family, size and style; its metrics and measured text come from SkiaSharp.
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Mac.Forms;
using SkiaSharp;

namespace Eto.Mac.Drawing
{
	public class FontHandler : WidgetHandler
	{
		SKFont font;

		public void Create(FontFamily family, float size, FontStyle style, FontDecoration decoration)
		{
			Proxy.Store("Family", family);
			Proxy.Store("Size", size);
			Proxy.Store("FontStyle", style);
			Proxy.Store("FontDecoration", decoration);
		}

		public void Create(SystemFont systemFont, float? size, FontDecoration decoration)
		{
			// the sizes of the Mac system fonts
			float systemSize = systemFont switch
			{
				SystemFont.Label => 10f,
				SystemFont.ToolTip => 11f,
				SystemFont.Palette => 11f,
				SystemFont.StatusBar => 12f,
				_ => 13f
			};
			// Each system font is the Sans family at a fixed size, bold only for SystemFont.Bold,
			// where Eto's Mac platform takes AppKit's own system font of that kind.
			Create(FontFamilies.Sans, size ?? systemSize, systemFont == SystemFont.Bold ? FontStyle.Bold : FontStyle.None, decoration);
		}

		public void Create(FontTypeface typeface, float size, FontDecoration decoration)
		{
			Create(typeface.Family, size, typeface.FontStyle, decoration);
		}

		public FontFamily Family => Value<FontFamily>("Family");

		public string FamilyName => Family?.Name;

		public float Size => Value<float>("Size");

		SKFont Font
		{
			get
			{
				if (font == null)
				{
					var style = Value<FontStyle>("FontStyle");
					var skStyle = new SKFontStyle(style.HasFlag(FontStyle.Bold) ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal, SKFontStyleWidth.Normal,
						style.HasFlag(FontStyle.Italic) ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
					font = new SKFont(SKTypeface.FromFamilyName(FamilyName, skStyle) ?? SKTypeface.Default, Size);
				}
				return font;
			}
		}

		public float Ascent => -Font.Metrics.Ascent;

		public float Descent => Font.Metrics.Descent;

		public float Leading => Font.Metrics.Leading;

		public float LineHeight => Ascent + Descent + Leading;

		public float Baseline => Ascent;

		public float XHeight => Font.Metrics.XHeight;

		public float UnderlinePosition => Font.Metrics.UnderlinePosition ?? Descent / 2;

		public float UnderlineThickness => Font.Metrics.UnderlineThickness ?? 1f;

		public SizeF MeasureString(string text)
		{
			var lines = (text ?? string.Empty).Split('\n');
			using (var paint = new SKPaint(Font))
				return new SizeF(lines.Max(line => paint.MeasureText(line)), lines.Length * LineHeight);
		}
	}
}
