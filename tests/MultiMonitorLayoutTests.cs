/*
 * Checks the text form of multi-monitor layouts, where displays are joined by "|" and each is
 * "{x,y,width,height}". Parse and ToString must round-trip. The display parser must accept both a
 * bare rectangle and a form with a leading count and several braced groups. Null must raise
 * ArgumentNullException and malformed text FormatException.
 */
using System;
using System.Drawing;
using Obrotro.Settings.Library;
using Xunit;

// The tests share the registry, the process environment and the library's static event handle.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class MultiMonitorLayoutTests
    {
        [Fact]
        public void ParseReadsBackWhatToStringWrites()
        {
            var layout = MultiMonitorCustomLayout.Parse("{-1920,0,1920,1080}|{0,0,2560,1440}");

            Assert.Equal(new[] { new Rectangle(-1920, 0, 1920, 1080), new Rectangle(0, 0, 2560, 1440) },
                new[] { layout.Displays[0].Bounds, layout.Displays[1].Bounds });
            Assert.Equal("{-1920,0,1920,1080}|{0,0,2560,1440}", layout.ToString());
        }

        [Fact]
        public void DisplayInfoParseTakesThePlainAndTheCountedForm()
        {
            // Surrounding spaces are expected to be ignored, and a zero width is kept as given
            // rather than rejected.
            Assert.Equal(new Rectangle(-1080, 34, 0, 1114), MultiMonitorDisplayInfo.Parse(" {-1080,34,0,1114} ").Bounds);
            // In the counted form, the expected bounds come from the first braced group after the
            // count; the later groups don't affect Bounds here.
            Assert.Equal(new Rectangle(-1920, -294, 1920, 1050),
                MultiMonitorDisplayInfo.Parse("4:{-1920,-294,1920,1050}:{0,0,1920,1080}:{96}:{-1080,34,0,1114}").Bounds);
        }

        [Fact]
        public void ParseRejectsNullAndText()
        {
            Assert.Throws<ArgumentNullException>(() => MultiMonitorCustomLayout.Parse(null));
            // An empty string is expected to be a format error, not an empty layout, unlike the
            // null case above.
            Assert.Throws<FormatException>(() => MultiMonitorCustomLayout.Parse(""));
            // A count prefix followed by only one braced group is expected to fail.
            Assert.Throws<FormatException>(() => MultiMonitorDisplayInfo.Parse("9:{1,2,3,4}"));
        }
    }
}
