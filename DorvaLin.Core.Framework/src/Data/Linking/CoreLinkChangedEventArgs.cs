/*
 * Event data raised when a link is added to or removed from a data object. It also records whether
 * the change belongs to a batch.
 */
namespace DorvaLin.Core.Framework.Data.Linking
{
    public class CoreLinkChangedEventArgs : CoreDataChangedEventArgs
    {
        public ICoreLink Link { get; }

        public CoreLinkChange Change { get; }

        public bool Batched { get; }

        internal CoreLinkChangedEventArgs(
            ICoreDataObject coreDataObject,
            ICoreLink link,
            CoreLinkChange change,
            bool forceInBatch = false)
            : base(coreDataObject)
        {
            Link = link;
            Change = change;
            // The flag is true if the object reports a batched change in progress or if the caller
            // forces it. The coreDataObject argument is dereferenced here, so it must not be null.
            Batched = coreDataObject.IsBatchedChangeInProgress || forceInBatch;
        }
    }
}
