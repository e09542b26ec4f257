/*
 * Carries the data of a ParentsChanged event: the data object whose chain changed, the chain
 * before and after the change, and whether a batched change was in progress.
 */
#region references

using System;
using DorvaLin.Core.Framework.Data;

#endregion

namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
    #region PrimaryLinkParentsChangedEventArgs

    public class PrimaryLinkParentsChangedEventArgs : EventArgs
    {
        public ICoreDataObject CoreDataObject { get; }
        public ICorePrimaryLinkParents PreviousParents { get; }
        public ICorePrimaryLinkParents NewParents { get; }
        /// <summary>
        /// Settable, unlike the other properties, because the handler sets it with an object
        /// initializer after calling the constructor.
        /// </summary>
        public bool Batched { get; set; }

        public PrimaryLinkParentsChangedEventArgs(ICoreDataObject coreDataObject, ICorePrimaryLinkParents previousParents, ICorePrimaryLinkParents newParents)
        {
            CoreDataObject = coreDataObject;
            PreviousParents = previousParents;
            NewParents = newParents;
        }
    }

    #endregion
}
