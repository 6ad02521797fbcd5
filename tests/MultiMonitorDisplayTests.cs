/*
 * Tests for MultiMonitorCustomLayout, which checks chosen display rectangles against the connected
 * displays that each test sets through MONITOR_LAYOUT as semicolon-separated "X,Y,WIDTH,HEIGHT"
 * entries. The four 100 by 100 rectangles tile a 200 by 200 square. Validity, bounds, bitmask
 * encoding and building from bounds are all judged against that connected list and its order.
 */
using System;
using System.Drawing;
using Obrotro.Settings.Library;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Multi-monitor layouts checked against the displays that the display stand-in reports.
    /// </summary>
    public class MultiMonitorDisplayTests
    {
        static readonly Rectangle TopLeft = new Rectangle(0, 0, 100, 100);
        static readonly Rectangle TopRight = new Rectangle(100, 0, 100, 100);
        static readonly Rectangle BottomLeft = new Rectangle(0, 100, 100, 100);
        static readonly Rectangle BottomRight = new Rectangle(100, 100, 100, 100);

        /// <summary>
        /// The variable is process-wide, so every test sets it before building a layout.
        /// </summary>
        static void Connect(string layout) => Environment.SetEnvironmentVariable("MONITOR_LAYOUT", layout);

        static MultiMonitorCustomLayout Select(params Rectangle[] displays) =>
            new MultiMonitorCustomLayout(Array.ConvertAll(displays, bounds => new MultiMonitorDisplayInfo(bounds)));

        [Fact]
        public void AnLShapeOfConnectedDisplaysIsValidWithItsBounds()
        {
            Connect("0,0,100,100;100,0,100,100;0,100,100,100");

            Assert.True(Select(TopLeft, TopRight, BottomLeft).TryGetIntersectBounds(out Rectangle bounds));
            // The L-shape spans both columns and both rows; BottomRight is not connected, so no
            // unselected display lies inside.
            Assert.Equal(new Rectangle(0, 0, 200, 200), bounds);
            Assert.True(Select(TopLeft, TopRight, BottomLeft).IsValid());
        }

        [Fact]
        public void BoundsShrinkToWhatEverySelectedDisplayCovers()
        {
            // The taller display on the left would reach down beside the unselected one at the bottom right.
            Connect("0,0,100,100;100,0,100,50;100,50,100,50");

            Assert.True(Select(TopLeft, new Rectangle(100, 0, 100, 50)).TryGetIntersectBounds(out Rectangle bounds));
            // TopLeft spans y 0 to 100 and the half-height display y 0 to 50, so the bounds keep
            // the full width 0 to 200 but only the shared height 0 to 50, leaving out the
            // unselected display at y 50.
            Assert.Equal(new Rectangle(0, 0, 200, 50), bounds);
        }

        [Fact]
        public void LayoutsWithAnUnknownOverlappingOrEnclosedDisplayAreInvalid()
        {
            Connect("0,0,100,100;100,0,100,100;0,100,100,100;100,100,100,100");

            foreach (var layout in new[]
            {
                Select(TopLeft, TopRight, BottomLeft),          // the unselected bottom right lies inside
                Select(TopLeft, new Rectangle(200, 0, 100, 100)), // not connected
                Select(TopLeft, TopLeft),                       // overlaps itself
                MultiMonitorCustomLayout.Empty,
            })
            {
                // On failure the bounds come back as Rectangle.Empty.
                Assert.False(layout.TryGetIntersectBounds(out Rectangle bounds));
                Assert.Equal(Rectangle.Empty, bounds);
                Assert.False(layout.IsValid());
            }
        }

        [Fact]
        public void EncodeSetsABitPerConnectedDisplayAndDecodeReadsItBack()
        {
            Connect("0,0,100,100;100,0,100,100;0,100,100,100");

            Assert.True(Select(BottomLeft, TopLeft).TryEncode(out uint bitmask));
            // Bits follow the connected order: TopLeft is first, bit 0, and BottomLeft third, bit
            // 2, giving 0b101 whatever the selection order.
            Assert.Equal(0b101u, bitmask);
            Assert.True(MultiMonitorCustomLayout.TryDecode(bitmask, out MultiMonitorCustomLayout layout));
            // Decoding lists the displays in connected order, so TopLeft comes first.
            Assert.Equal("{0,0,100,100}|{0,100,100,100}", layout.ToString());
        }

        [Fact]
        public void EncodeAndDecodeRejectWhatNoConnectedDisplaysMatch()
        {
            Connect("0,0,100,100;100,0,100,100");

            Assert.False(Select(TopLeft, TopRight, BottomLeft).TryEncode(out uint bitmask)); // more than connected
            // A failed encode leaves the bitmask at 0.
            Assert.Equal(0u, bitmask);
            Assert.False(Select(TopLeft, BottomLeft).TryEncode(out _));                     // not connected
            Assert.False(Select(TopRight, TopRight).TryEncode(out _));                      // repeated
            Assert.False(MultiMonitorCustomLayout.Empty.TryEncode(out _));

            Assert.False(MultiMonitorCustomLayout.TryDecode(0, out MultiMonitorCustomLayout layout));
            Assert.Equal(MultiMonitorCustomLayout.Empty, layout);
            // Bit 2 names a third display, but only two are connected.
            Assert.False(MultiMonitorCustomLayout.TryDecode(0b100, out _));                 // past the connected count
        }

        [Fact]
        public void FromDisplayBoundsTakesOnlyConnectedDisplaysThatDoNotOverlap()
        {
            Connect("0,0,100,100;100,0,100,100");

            // Unlike decoding, building from bounds keeps the order given.
            Assert.Equal("{100,0,100,100}|{0,0,100,100}", MultiMonitorCustomLayout.FromDisplayBounds(new[] { TopRight, TopLeft }).ToString());
            // An unconnected display, a repeat, more displays than are connected, or null input
            // each give Empty.
            Assert.Equal(MultiMonitorCustomLayout.Empty, MultiMonitorCustomLayout.FromDisplayBounds(new[] { TopLeft, BottomLeft }));
            Assert.Equal(MultiMonitorCustomLayout.Empty, MultiMonitorCustomLayout.FromDisplayBounds(new[] { TopLeft, TopLeft }));
            Assert.Equal(MultiMonitorCustomLayout.Empty, MultiMonitorCustomLayout.FromDisplayBounds(new[] { TopLeft, TopRight, BottomLeft }));
            Assert.Equal(MultiMonitorCustomLayout.Empty, MultiMonitorCustomLayout.FromDisplayBounds(null));
        }
    }
}
