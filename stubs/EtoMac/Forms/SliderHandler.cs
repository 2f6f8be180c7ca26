// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless slider or progress
// bar; as a Mac slider does, it keeps its value within its range.
using System;

namespace Eto.Mac.Forms
{
	public class SliderHandler : ControlHandler
	{
		public int Value
		{
			get => Value<int>("Value");
			set => SetValue("Value", Math.Max(MinValue, Math.Min(MaxValue, value)));
		}

		public int MinValue
		{
			get => Value<int>("MinValue");
			set
			{
				SetValue("MinValue", value);
				Value = Value;
			}
		}

		public int MaxValue
		{
			get => Value<int>("MaxValue");
			set
			{
				SetValue("MaxValue", value);
				Value = Value;
			}
		}
	}
}
