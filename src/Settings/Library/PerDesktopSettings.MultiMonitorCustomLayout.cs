using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Numerics;
using Obrotro.Utilities;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Represents the custom layout for multi-monitor desktop launching.
    /// </summary>
    public readonly record struct MultiMonitorCustomLayout(IReadOnlyList<MultiMonitorDisplayInfo> Displays)
    {
        /// <summary>
        /// Represents an unset value for the custom layout.
        /// </summary>
        public static readonly MultiMonitorCustomLayout Empty;

        /// <summary>
        /// Attempts to get the intersection bounds of the custom layout.
        /// </summary>
        /// <param name="bounds">The intersection bounds if the layout is valid; otherwise, <see cref="Rectangle.Empty"/>.</param>
        /// <returns>
        /// <see langword="true"/> if the layout is valid and the intersection bounds were determined; otherwise, <see langword="false"/>.
        /// </returns>
        public bool TryGetIntersectBounds(out Rectangle bounds)
        {
            TraceModule<MyTraceModuleInstaller>.TraceInformation($"{nameof(TryGetIntersectBounds)}: layout={this}");

            // Set before any early return, so callers always see Rectangle.Empty when this returns
            // false.
            bounds = Rectangle.Empty;

            if (IsEmpty)
            {
                return false;
            }

            IReadOnlyList<MultiMonitorDisplayInfo> displays = Displays ?? Array.Empty<MultiMonitorDisplayInfo>();
            // A null display layout is treated as empty, which makes every selected display fail
            // the lookup below.
            IReadOnlyList<DisplayInfo> layout = DisplayHelper.GetDisplayLayout() ?? Array.Empty<DisplayInfo>();

            // Holds the bounds of the selected displays seen so far. It serves the overlap check
            // here and later excludes selected displays from the coverage check.
            HashSet<Rectangle> boundsSet = new HashSet<Rectangle>();
            Rectangle layoutBounds = Rectangle.Empty;

            foreach (MultiMonitorDisplayInfo displayInfo in displays)
            {
                // Displays are matched by exact position and size, so a display that has moved or
                // been resized since selection no longer matches.
                if (GetDisplayIndex(layout, displayInfo.Bounds) < 0)
                {
                    // This multi-monitor custom layout is invalid because it contains a selected display that
                    // is not in the display layout.
                    TraceModule<MyTraceModuleInstaller>.TraceInformation($"Rejecting multi-monitor custom layout with an invalid selected display: {displayInfo}");
                    return false;
                }

                // Rectangles that only share an edge do not intersect, so side-by-side displays
                // pass. Two identical non-empty bounds always intersect, so a display listed twice
                // is rejected here.
                if (boundsSet.Any(x => x.IntersectsWith(displayInfo.Bounds)))
                {
                    // This multi-monitor custom layout is invalid because it contains selected displays that intersect.
                    TraceModule<MyTraceModuleInstaller>.TraceInformation("Rejecting invalid multi-monitor custom layout where the selected displays intersect.");
                    return false;
                }

                // Starting from the first display avoids a union with Rectangle.Empty, which would
                // stretch to the origin: (1920,0,1920,1080) joined with Empty gives
                // (0,0,3840,1080).
                layoutBounds = layoutBounds.IsEmpty
                    ? displayInfo.Bounds
                    : Rectangle.Union(layoutBounds, displayInfo.Bounds);

                boundsSet.Add(displayInfo.Bounds);
            }

            // Must run before the check below, which tests unselected displays against the
            // adjusted bounds and not the raw union.
            layoutBounds = TryShrinkIntersectBounds(displays, layoutBounds);

            // This multi-monitor custom layout is invalid because its intersection bounds includes some displays that
            // are not selected by the layout.
            // NOTE: We intentionally chose not to check the layout bounds is fully covered by the selected displays
            // mainly because it's too strict for some valid custom layouts, e.g.,
            // x | y | z
            // --|---|--
            //   |   |  a
            foreach (DisplayInfo displayInfo in layout)
            {
                // Touching an unselected display along an edge is allowed. Any real overlap with
                // one rejects the whole layout.
                if (!boundsSet.Contains(displayInfo.Bounds) &&
                    layoutBounds.IntersectsWith(displayInfo.Bounds))
                {
                    TraceModule<MyTraceModuleInstaller>.TraceInformation($"Rejecting invalid multi-monitor custom layout where the intersect bounds include non-selected displays.");
                    return false;
                }
            }

            bounds = layoutBounds;

            return true;
            // Four passes run in a fixed order: left, right, top, then bottom. Each pass starts
            // from the previous pass's result, and later passes use its X, Y, Left and Top.
            static Rectangle TryShrinkIntersectBounds(IReadOnlyList<MultiMonitorDisplayInfo> selectedDisplays, Rectangle layoutBounds)
            {
                // HACK: Some users expect the selected displays to touch on all sides, even if these sides
                // don't affect the size of the intersection rectangle.
                // For example, ("selected displays" | "intersection rectangle"):
                /* 
                    | 1 | 2 | |   | 1 | 2 | |  O | 1 | 2 | | O | 1 | 2 | |  O | 1 | 2 | |  O | 1 | 2 | |  O | 1 | 2 | | O | 1 | 2 | |  O | 1 | 2 | |  O | 1 | 2 | | O | 1 | 2 | |  O
                    | 3 | 4 | | O | 3 | 4 | | O  | 3 | 4 | | O | 3 | 4 | | O  | 3 | 4 | | O  | 3 | 4 | | O  | 3 | 4 | | O  | 3 | 4 | | O  | 3 | 4 | | O  | 3 | 4 | | O  | 3 | 4 | | O  | 3 | 4 | | O  |
                    | | |  O | | | |   | | | | O  | | | |  O | | | |  O | | | |  O | | | |  O | | | |   | | | | O  | | | |  O | | | |  O | | | |  O | | | |  O | | | |  O
                    | | |  O | | | |   | | | | O  | | | |  O | | | |  O | | | |  O | | | |  O | | | |   | | | | O  | | | |  O | | | |  O | | | |  O | | | |  O | | | |  O
                */

                layoutBounds = Shrink(layoutBounds, selectedDisplays.OrderBy(display => display.Bounds.X)
                    .Select(display => new Rectangle(display.Bounds.X, layoutBounds.Y, layoutBounds.Width, layoutBounds.Height)));

                // Widths are measured from the Left left by the first pass, so this pass depends
                // on running after it.
                layoutBounds = Shrink(layoutBounds, selectedDisplays.OrderByDescending(display => display.Bounds.Right)
                    .Select(display => new Rectangle(layoutBounds.X, layoutBounds.Y, display.Bounds.Right - layoutBounds.Left, layoutBounds.Height)));

                layoutBounds = Shrink(layoutBounds, selectedDisplays.OrderBy(display => display.Bounds.Y)
                    .Select(display => new Rectangle(layoutBounds.X, display.Bounds.Y, layoutBounds.Width, layoutBounds.Height)));

                // Heights are measured from the Top left by the third pass.
                layoutBounds = Shrink(layoutBounds, selectedDisplays.OrderByDescending(display => display.Bounds.Bottom)
                    .Select(display => new Rectangle(layoutBounds.X, layoutBounds.Y, layoutBounds.Width, display.Bounds.Bottom - layoutBounds.Top)));


                return layoutBounds;

                // Candidates are tried in order, and each is kept only if it intersects every
                // selected display. The first failure ends the pass with the last kept candidate.
                // If none is kept, the bounds come back unchanged. The candidate sequence is
                // evaluated lazily here, but it is built from the bounds held at the start of the
                // pass, not from earlier accepted candidates.
                Rectangle Shrink(Rectangle layoutBounds, IEnumerable<Rectangle> intersectBoundsCandidates)
                {
                    foreach (Rectangle intersectBoundsCandidate in intersectBoundsCandidates)
                    {
                        foreach (MultiMonitorDisplayInfo selectedDisplay in selectedDisplays)
                        {
                            // Touching along an edge does not count as covering, so such a
                            // candidate ends the pass.
                            if (!intersectBoundsCandidate.IntersectsWith(selectedDisplay.Bounds))
                            {
                                // This candidate is invalid now because of the selected display doesn't cover it.
                                // So the last candidate is the result.
                                return layoutBounds;
                            }
                        }

                        layoutBounds = intersectBoundsCandidate;
                    }

                    return layoutBounds;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the layout is empty.
        /// </summary>
        public bool IsEmpty => Displays == null || Displays.Count == 0;

        /// <summary>
        /// Determines whether the custom layout is valid.
        /// </summary>
        /// <returns><see langword="true"/> if the layout is valid; otherwise, <see langword="false"/>.</returns>
        public bool IsValid() => !IsEmpty && TryGetIntersectBounds(out _);

        /// <summary>
        /// Attempts to encode the current custom layout into a bitmask.
        /// </summary>
        /// <param name="bitmask">A 32-bits integer that represents the encoded custom layout.</param>
        /// <returns><see langword="true"/> if the layout can be encoded successfully; otherwise, <see langword="false"/>.</returns>
        public bool TryEncode(out uint bitmask)
        {
            TraceModule<MyTraceModuleInstaller>.TraceInformation($"{nameof(TryEncode)}: layout={this}");

            // Left at 0 on every failure. TryDecode also rejects 0, so a failed encode never
            // decodes into a layout.
            bitmask = 0;

            if (IsEmpty)
            {
                return false;
            }

            IReadOnlyList<MultiMonitorDisplayInfo> selectedDisplays = Displays ?? Array.Empty<MultiMonitorDisplayInfo>();
            IReadOnlyList<DisplayInfo> connectedDisplays = DisplayHelper.GetDisplayLayout() ?? Array.Empty<DisplayInfo>();
            // This multi-monitor custom layout is invalid if it has more displays than AUTO-ALL.
            if (selectedDisplays.Count > connectedDisplays.Count ||
                // This multi-monitor custom layout is invalid because <see cref="uint"/> is a 32-bits integer.
                selectedDisplays.Count > 32)
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation($"Invalid number of displays selected: ConnectedDisplays={connectedDisplays.Count} SelectedDisplays={selectedDisplays.Count} MaxSelectedDisplaysAllowed={32}");
                return false;
            }

            HashSet<Rectangle> boundsSet = new HashSet<Rectangle>();

            // Each bit represents a display in the current layout, and the bit value (0 or 1) indicates
            // whether the corresponding display is selected.
            uint intBitmask = 0;

            // Checks run in this order: known display, no overlap, no repeat. The first failure
            // rejects the whole layout with no partial mask.
            foreach (MultiMonitorDisplayInfo displayInfo in selectedDisplays)
            {
                int displayIndex = GetDisplayIndex(connectedDisplays, displayInfo.Bounds);
                if (displayIndex < 0)
                {
                    // This multi-monitor custom layout is invalid because it contains a selected display that
                    // is not in the display layout.
                    TraceModule<MyTraceModuleInstaller>.TraceInformation($"Failed to encode multi-monitor custom layout with an invalid selected display: {displayInfo}");
                    return false;
                }

                if (boundsSet.Any(x => x.IntersectsWith(displayInfo.Bounds)))
                {
                    // This multi-monitor custom layout is invalid because it contains selected displays that intersect.
                    TraceModule<MyTraceModuleInstaller>.TraceInformation("Failed to encode invalid multi-monitor custom layout where the selected displays intersect.");
                    return false;
                }

                // This multi-monitor custom layout is invalid because it contains the same display multiple times.
                uint bit = 1u << displayIndex;
                // The bit position is the display's index in the connected-display list. For
                // example, selecting indices 0 and 2 gives 0b101, which is 5.
                if ((intBitmask & bit) != 0)
                {
                    TraceModule<MyTraceModuleInstaller>.TraceInformation($"Failed to encode invalid multi-monitor custom layout where a display is selected more than once: {displayInfo}");
                    return false;
                }

                intBitmask |= bit;
                boundsSet.Add(displayInfo.Bounds);
            }

            // Assigned only after every display has been accepted.
            bitmask = intBitmask;
            return true;
        }

        /// <summary>
        /// Attempts to decode a custom layout from the given bitmask.
        /// </summary>
        /// <param name="bitmask">The bitmask indicating the i-th bit as 1 if the i-th display is selected; otherwise, 0.</param>
        /// <param name="layout">When this method returns, contains the decoded layout if successful; otherwise, <see cref="Empty"/>.</param>
        /// <returns><see langword="true"/> if the layout was decoded; otherwise, <see langword="false"/>.</returns>
        public static bool TryDecode(uint bitmask, out MultiMonitorCustomLayout layout)
        {
            TraceModule<MyTraceModuleInstaller>.TraceInformation($"{nameof(TryDecode)}: bitmask={Convert.ToString(bitmask, 2)}");

            layout = Empty;
            // Zero means no display selected and is never a valid layout.
            if (bitmask == 0)
            {
                return false;
            }

            IReadOnlyList<DisplayInfo> connectedDisplays = DisplayHelper.GetDisplayLayout() ?? Array.Empty<DisplayInfo>();
            // This multi-monitor custom layout is invalid because it selects a display that is not connected.
            if ((ulong)bitmask >> connectedDisplays.Count != 0)
            {
                return false;
            }

            List<MultiMonitorDisplayInfo> selectedDisplays = new List<MultiMonitorDisplayInfo>(connectedDisplays.Count);
            // Output follows connected-display order, not the order used when encoding. A round
            // trip can therefore reorder the displays.
            for (int i = 0; i < connectedDisplays.Count; ++i)
            {
                uint bit = 1u << i;

                // Check if the i-th bit is 1 in the bitmask.
                if ((bitmask & bit) != 0)
                {
                    DisplayInfo displayInfo = connectedDisplays[i];
                    // Only the index is stored in the mask. A bit decodes to whatever display
                    // currently holds that index.
                    selectedDisplays.Add(new MultiMonitorDisplayInfo(displayInfo.Bounds));
                }
            }

            layout = new MultiMonitorCustomLayout(selectedDisplays);

            return true;
        }

        /// <summary>
        /// Gets the index of a display in the provided display list by its bounds.
        /// </summary>
        /// <param name="displays">The list of displays to search through.</param>
        /// <param name="bounds">The bounds of the display to find.</param>
        static int GetDisplayIndex(IReadOnlyList<DisplayInfo> displays, Rectangle bounds)
        {
            int displayCount = displays?.Count ?? 0;
            // Empty bounds never match. When bounds repeat, the first matching index is returned.
            if (displayCount > 0 && bounds.IsEmpty == false)
            {
                for (int i = 0; i < displayCount; ++i)
                {
                    if (bounds == displays[i].Bounds)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Converts a list of display rectangles to a <see cref="MultiMonitorCustomLayout"/>.
        /// </summary>
        /// <param name="displayRects">The display rectangles to convert from.</param>
        /// <returns>A struct <see cref="MultiMonitorCustomLayout"/> containing the converted display information for the given rectangle.</returns>
        public static MultiMonitorCustomLayout FromDisplayBounds(IList<Rectangle> displayRects)
        {
            IList<Rectangle> displayRectsToProcess = displayRects ?? new List<Rectangle>();
            IReadOnlyList<DisplayInfo> displays = DisplayHelper.GetDisplayLayout() ?? Array.Empty<DisplayInfo>();
            // Returns Empty when there are no rectangles or more rectangles than connected
            // displays.
            if (displayRectsToProcess.Count == 0 || displayRectsToProcess.Count > displays.Count)
            {
                return Empty;
            }

            List<MultiMonitorDisplayInfo> updatedDisplays = new List<MultiMonitorDisplayInfo>(displayRectsToProcess.Count);
            HashSet<Rectangle> displayRectsSet = new HashSet<Rectangle>();

            foreach (Rectangle displayBounds in displayRectsToProcess)
            {
                DisplayInfo display = displays.FirstOrDefault(x => x.Bounds == displayBounds);
                // This multi-monitor custom layout is invalid because it contains a selected display that
                // is not in the display layout.
                // This multi-monitor custom layout is invalid because it contains selected displays that intersect.
                if (display == DisplayInfo.Empty || displayRectsSet.Any(x => x.IntersectsWith(display.Bounds)))
                {
                    return Empty;
                }

                updatedDisplays.Add(new MultiMonitorDisplayInfo(display.Bounds));
                displayRectsSet.Add(display.Bounds);
            }

            return new MultiMonitorCustomLayout(updatedDisplays);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() => string.Join('|', Displays?.Select(x => x.ToString()) ?? Array.Empty<string>() );

        /// <summary>
        /// Creates a new <see cref="MultiMonitorCustomLayout" /> struct from a string.
        /// </summary>
        /// <param name="layout">The string that represents the struct to parse.</param>
        /// <returns>If empty returns <see cref="Empty"/>; otherwise, returns a valid <see cref="MultiMonitorCustomLayout"/> object instance.</returns>
        public static MultiMonitorCustomLayout Parse(string layout)
        {
            // Null throws. The expected format is the ToString output: entries joined by '|'.
            if (layout is null) throw new ArgumentNullException(nameof(layout));

            // Split always returns at least one element, so an empty string reaches
            // MultiMonitorDisplayInfo.Parse instead of returning Empty.
            MultiMonitorDisplayInfo[] displayInfoArray = layout.Split('|')
                ?.Select(MultiMonitorDisplayInfo.Parse)
                ?.ToArray();

            if (displayInfoArray == null || displayInfoArray.Length == 0)
            {
                return Empty;
            }

            return new MultiMonitorCustomLayout(displayInfoArray);
        }
    }
}
