using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using JetBrains.Annotations;

namespace DorvaLin.Core.Framework.Common.Web.Hosting
{
    /// <summary>
    /// Represents a relative path.
    /// </summary>
    [PublicAPI]
    public readonly struct WebPath : IEnumerable<string>, IEquatable<WebPath>
    {
        [NotNull, ItemNotNull] private readonly string[] _segments;

        private readonly int _skip;

        /// <summary>
        /// Gets the query string associated with this instance.
        /// </summary>
        [NotNull]
        public string Query { get; }

        [NotNull, ItemNotNull]
        private IEnumerable<string> PathSegments
        {
            get { return _segments.Skip(_skip); }
        }


        /// <summary>
        /// Gets the root path ("/").
        /// </summary>
        [NotNull]
        public static WebPath Root { get; } = new WebPath(new string[0]);

        /// <summary>
        /// Gets the number of segments in the path.
        /// </summary>
        public int Length
        {
            get { return _segments.Length - _skip; }
        }


        /// <summary>
        /// Initializes a new instance based on the specified relative path.
        /// </summary>
        /// <param name="relativePath">Potentially URL encoded relative path.</param>
        /// <returns>Path instance.</returns>
        [Pure, NotNull]
        public static WebPath FromRelativePath([NotNull] string relativePath)
        {
            // Empty entries are dropped, so "a//b/" and "/a/b" both give the segments "a" and "b",
            // and a leading or trailing slash makes no difference. The query is taken before
            // splitting on '/', so a '/' inside the query stays in it, and "a/?x=1" gives only "a".
            int queryStart = relativePath.IndexOf('?');
            string query = queryStart >= 0 ? relativePath.Substring(queryStart + 1) : null;
            var pathSegments = (queryStart >= 0 ? relativePath.Substring(0, queryStart) : relativePath).Split(new[] {'/'},
                StringSplitOptions.RemoveEmptyEntries).ToArray();

            // Decoding happens after splitting, so an encoded slash ("%2F") stays inside a single
            // segment instead of creating a new one.
            for (var index = 0; index < pathSegments.Length; index++)
                pathSegments[index] = Uri.UnescapeDataString(pathSegments[index]);

            return new WebPath(pathSegments, 0, query);
        }

        /// <summary>
        /// Initializes a new instance based on the path segments.
        /// </summary>
        /// <remarks>Provided path segments will not be processed in any way before being used.</remarks>
        /// <param name="pathSegments">Specified unprocessed path segments.</param>
        /// <returns>Path instance.</returns>
        [Pure, NotNull]
        public static WebPath FromPathSegments([NotNull, ItemNotNull] params string[] pathSegments)
        {
            return new WebPath(pathSegments);
        }


        /// <summary>
        /// The array is kept as given, not copied; instances made by SkipSegmentsAndClone share it
        /// and differ only in the skip count.
        /// </summary>
        private WebPath([NotNull, ItemNotNull] string[] pathSegments, int skip = 0, [CanBeNull] string query = null)
        {
            _segments = pathSegments;
            _skip = skip;

            Query = query ?? string.Empty;
        }


        /// <summary>
        /// Creates a new <see cref="Uri"/> instance based on this path.
        /// </summary>
        /// <remarks>All path segments will be URL ecoded.</remarks>
        /// <param name="baseUri">Base address.</param>
        /// <returns>Instance of the <see cref="Uri"/>.</returns>
        [Pure, NotNull]
        public Uri ComposeAbsoluteUri([NotNull] Uri baseUri)
        {
            // Each segment is encoded on its own, so a '/' in a segment becomes "%2F" and does not
            // add a level. The base address needs a trailing slash, or its last segment is
            // replaced.
            var relativePath = string.Join("/", PathSegments.Select(WebUtility.UrlEncode));
            var relativeUri = new Uri(baseUri, relativePath);

            return string.IsNullOrEmpty(Query) ? relativeUri : new UriBuilder(relativeUri) {Query = Query}.Uri;
        }

        /// <summary>
        /// Discards the reference and clones a new <see cref="WebPath"/> instance with a specified number of initial
        /// path segments skipped.
        /// </summary>
        /// <param name="skipPathSegmentCount">Number of path segments to skip when cloning.</param>
        /// <returns>New <see cref="WebPath"/> instance that doesn't hold a reference to this instance.</returns>
        [Pure, NotNull]
        public WebPath SkipSegmentsAndClone(int skipPathSegmentCount)
        {
            // Only the skip count changes; for "a/b/c" with skip 1 the result has Length 2 and
            // segments "b","c", and the query is kept. The count is not checked against Length.
            return new WebPath(_segments, _skip + skipPathSegmentCount, Query);
        }


        /// <summary>
        /// Compares this instance to another path.
        /// </summary>
        /// <param name="otherRelativePath">Instance to compare this one to.</param>
        /// <returns><c>true</c> if paths are equal, <c>false</c> otherwise.</returns>
        public bool Equals(WebPath otherRelativePath)
        {
            // The query is ignored, so "a?x=1" and "a" are equal. Segments are compared
            // case-sensitively.
            return Length == otherRelativePath.Length &&
                   PathSegments.SequenceEqual(otherRelativePath.PathSegments, StringComparer.Ordinal);
        }

        /// <summary>
        /// Checks if this path is equal to the specified path or is a parent of it.
        /// </summary>
        /// <param name="otherRelativePath">Path to check this one against.</param>
        /// <returns><c>true</c> if this path is equal to or a parent of the specified path, <c>false</c> otherwise.</returns>
        public bool IsEqualOrParentPath(WebPath otherRelativePath)
        {
            // Root (Length 0) is a parent of every path. "a/b" is a parent of "a/b/c" but not of
            // "a/bc", because whole segments are compared.
            return Length <= otherRelativePath.Length &&
                   PathSegments.SequenceEqual(otherRelativePath.PathSegments.Take(Length), StringComparer.Ordinal);
        }


        /// <summary>
        /// Returns a string representation of this instance.
        /// </summary>
        /// <returns>String that represents this instance.</returns>
        public override string ToString()
        {
            // No leading slash is added, so Root gives an empty string and "a/b" prints without a
            // '/' in front.
            var path = string.Join("/", PathSegments) ?? "";

            if (!string.IsNullOrEmpty(Query))
                path += "?" + Query;

            return path;
        }


        #region IEnumerable

        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/> instance to iterate through the path segments.
        /// </summary>
        /// <returns>String enumerator.</returns>
        [Pure, NotNull]
        public IEnumerator<string> GetEnumerator()
        {
            return PathSegments.GetEnumerator();
        }

        [Pure, NotNull]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
