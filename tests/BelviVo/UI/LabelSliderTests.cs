/*
 * Checks that an inverted 0 to 100 slider reports the value set, shows its mirrored position and
 * stays silent when given differing values.
 */
using System.Collections.Generic;
using BelviVo.UI.Controls;
using Eto.Forms;
using Xunit;

namespace Tests.BelviVo.UI
{
    public class LabelSliderTests
    {
        [Fact]
        public void InvertedSliderShowsItsPositionAndKeepsMixedValuesQuiet()
        {
            var slider = new LabelSlider("Transparency", 0, 0, 100, invert: true, showvalue: LabelSlider.ValueMode.Value);
            int raised = 0;
            slider.OnNewValue += s => raised++;

            slider.Value = 70;

            Assert.Equal(70, slider.Value);
            // the readout shows the slider's own position, mirrored against the maximum
            Assert.Equal("30", ((Label)slider.Items[2].Control).Text);
            Assert.Equal(1, raised);

            // Differing values clear HasValue, leave the first one as Value and raise no event, so
            // raised stays 1.
            slider.AssignMultiValues(new List<int> { 10, 20 });

            Assert.False(slider.HasValue);
            Assert.Equal(10, slider.Value);
            Assert.Equal(1, raised);
        }
    }
}
