using System;
using System.Drawing;
using System.Text.RegularExpressions;

#nullable enable
namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Bounds are written as X,Y,Width,Height, and Parse reads them in the same order, so ToString
    /// output round-trips through the plain form.
    /// </summary>
    public readonly record struct MultiMonitorDisplayInfo
    {
        /// <summary>Initializes a new instance of the <see cref="MultiMonitorDisplayInfo"/> struct.</summary>
        public MultiMonitorDisplayInfo(Rectangle Bounds)
        {
            this.Bounds = Bounds;
        }

        /// <summary>Gets or sets the bounds.</summary>
        public Rectangle Bounds { get; init; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return $"{{{Bounds.X},{Bounds.Y},{Bounds.Width},{Bounds.Height}}}";
        }

        /// <summary>
        /// Parses MonitorInfo from a string.
        /// </summary>
        public static MultiMonitorDisplayInfo Parse(string info)
        {
            if (info is null) throw new ArgumentNullException(nameof(info));
            const string boundsPattern = @"{(-?\d+),(-?\d+),(-?\d+),(-?\d+)}";
            
            int leftInt;
            int topInt;
            int widthInt;
            int heightInt;
            
            if (info.Contains(':'))
            {
                // setting string is of the form: 4:{-1920,-294,1920,1050}:{0,0,1920,1080}:{96}:{-1080,34,0,1114}
                var boundsRegex = new Regex(@"([1-8]):" + boundsPattern);
                // Takes the first rect after a count of 1-8. The example gives X -1920, Y -294,
                // width 1920 and height 1050.
                var boundsMatch = boundsRegex.Match(info.Trim());

                leftInt = int.Parse(boundsMatch.Groups[2].Value);
                topInt = int.Parse(boundsMatch.Groups[3].Value);
                widthInt = int.Parse(boundsMatch.Groups[4].Value);
                heightInt = int.Parse(boundsMatch.Groups[5].Value);
            }
            else
            {
                // setting string is of the form: {-1080,34,0,1114}
                var boundsRegex = new Regex(boundsPattern);
                // Text with no match leaves empty groups, so int.Parse throws FormatException.
                var boundsMatch = boundsRegex.Match(info.Trim());

                leftInt = int.Parse(boundsMatch.Groups[1].Value);
                topInt = int.Parse(boundsMatch.Groups[2].Value);
                widthInt = int.Parse(boundsMatch.Groups[3].Value);
                heightInt = int.Parse(boundsMatch.Groups[4].Value);
            }

            var rect = new Rectangle(leftInt, topInt, widthInt, heightInt);
            
            return new MultiMonitorDisplayInfo(rect);
        }

        /// <summary>
        /// Represents the empty MonitorInfo.  This field is read-only.
        /// Not to be used by user code.
        /// </summary>
        public static readonly MultiMonitorDisplayInfo Empty;
    }

}
#nullable disable
