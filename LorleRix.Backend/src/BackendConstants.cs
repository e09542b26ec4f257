/*
 * Sentinel page size of -1, meaning return every entry.
 */
namespace LorleRix.Backend
{
    public class BackendConstants
    {
        public const int EntriesPerPageReturnAllEntries = -1;
    }
}
