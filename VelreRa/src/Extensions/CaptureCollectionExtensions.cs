/*
 * Turns a regex CaptureCollection into a lazily produced sequence of Capture objects, so that
 * typed LINQ-style code can consume captures.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace VelreRa.Extensions
{
    public static class CaptureCollectionExtensions
    {
        #region Methods

        /// <summary>
        /// Extends the <see cref="CaptureCollection"/> by implementing IEnumerable.
        /// </summary>
        public static IEnumerable<Capture> ToEnumerable(this CaptureCollection captureCollection)
        {
            // Walks by index up to Count and yields each capture in order, so an empty collection
            // yields nothing.
            for (var i = 0; i < captureCollection.Count; i++)
                yield return captureCollection[i];
        }

        #endregion
    }
}
