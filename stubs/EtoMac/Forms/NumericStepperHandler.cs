// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless numeric stepper;
// as a Mac stepper does, it keeps its value within its range.
using System;

namespace Eto.Mac.Forms
{
	public class NumericStepperHandler : ControlHandler
	{
		public double Value
		{
			get => Value<double>("Value");
			set => SetValue("Value", Math.Max(MinValue, Math.Min(MaxValue, value)));
		}

		public double MinValue
		{
			get => Value<double>("MinValue");
			set
			{
				SetValue("MinValue", value);
				Value = Value;
			}
		}

		public double MaxValue
		{
			get => Value<double>("MaxValue");
			set
			{
				SetValue("MaxValue", value);
				Value = Value;
			}
		}
	}
}
