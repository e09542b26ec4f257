/*
 * Holds an integer version that callers increment after each change; tokens created here remember
 * the version so they can spot later increments.
 */
namespace VelreRa.Util
{
    public partial class VersionTracker
    {
        private int _version;

        public IVersionTrackerToken CreateToken()
        {
            return new VersionTrackerToken(this);
        }

        public int GetCurrentVersion()
        {
            return _version;
        }

        public void IncrementVersion()
        {
            _version++;
        }
    }
}
