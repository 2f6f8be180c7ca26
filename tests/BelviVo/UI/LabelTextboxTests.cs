/*
 * Fills a labelled text box from lists of values, as for several marks at once, and checks its
 * shared-value state and change events.
 */
using System.Collections.Generic;
using BelviVo.UI;
using Xunit;

namespace Tests.BelviVo.UI
{
    public class LabelTextboxTests
    {
        [Fact]
        public void SeveralMarksShowTheirSharedTextOrTheMultipleValuesMarker()
        {
            var box = new LabelTextbox("Comment");
            int raised = 0;
            box.OnNewValue += s => raised++;

            box.SetListValues(new List<string> { "hut", "hut" });
            Assert.Equal("hut", box.Text);
            Assert.True(box.HasValue);

            box.SetListValues(new List<string> { "hut", "lake", "hut" });
            Assert.False(box.HasValue);
            Assert.NotEqual("hut", box.Text);

            // filled from code, so no change is reported as the user's
            Assert.Equal(0, raised);

            // Setting Text directly counts as a new value: HasValue returns and the event fires
            // once.
            box.Text = "bridge";
            Assert.True(box.HasValue);
            Assert.Equal(1, raised);
        }
    }
}
