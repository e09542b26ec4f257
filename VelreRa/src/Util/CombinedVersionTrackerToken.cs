/*
 * Combines several version tracker tokens into one, copying the given sequence into an array at
 * construction so later changes to that sequence have no effect.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Util
{
    /// <summary>
    /// Version tracker that can check for changes on an array of other version trackers.
    /// </summary>
    public class CombinedVersionTrackerToken : IVersionTrackerToken
    {
        private readonly IVersionTrackerToken[] _versionTrackerTokens;

        /// <summary>
        /// Constructs CombinedVersionTrackerToken
        /// </summary>
        public CombinedVersionTrackerToken(IEnumerable<IVersionTrackerToken> versionTrackerTokens)
        {
            _versionTrackerTokens = versionTrackerTokens.ToArray();
        }

        /// <inheritdoc/>
        public bool HasChanges(bool updateVersionAutomatically = true)
        {
            var hasChanges = false;

            foreach (var versionTrackerToken in _versionTrackerTokens)
            {
                // The non-short-circuiting |= makes every token run its check, so each one updates
                // its own version when asked, even after an earlier token has reported a change.
                hasChanges |= versionTrackerToken.HasChanges(updateVersionAutomatically);
            }

            return hasChanges;
        }

        /// <inheritdoc/>
        public void Update()
        {
            foreach (var versionTrackerToken in _versionTrackerTokens)
            {
                versionTrackerToken.Update();
            }
        }
    }
}
