/*
 * Groups the four data handlers behind named properties and lets callers enumerate them as a
 * sequence of the common base type.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Handler.DependentObject;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;
using DorvaLin.Core.Framework.Data.Handler.TypeStatus;

namespace DorvaLin.Core.Framework.Data.Handler
{
    internal class CoreDataHandlerCollection : IEnumerable<CoreDataHandlerBase>
    {
        public CoreDependentObjectHandler DependentObjectHandler { get; }
        public CoreLinkHandler LinkHandler { get; }
        public CorePrimaryLinkHandler PrimaryLinkHandler { get; }
        public CoreTypeStatusHandler TypeStatusHandler { get; }

        public CoreDataHandlerCollection(CoreDependentObjectHandler dependentObjectHandler,
                                         CoreLinkHandler linkHandler,
                                         CorePrimaryLinkHandler primaryLinkHandler,
                                         CoreTypeStatusHandler typeStatusHandler)
        {
            DependentObjectHandler = dependentObjectHandler;
            LinkHandler = linkHandler;
            PrimaryLinkHandler = primaryLinkHandler;
            TypeStatusHandler = typeStatusHandler;
        }

        /// <summary>
        /// Yields the handlers in a fixed order (dependent object, link, primary link, type
        /// status), so every loop over the collection visits them in that order.
        /// </summary>
        public IEnumerator<CoreDataHandlerBase> GetEnumerator()
        {
            yield return DependentObjectHandler;
            yield return LinkHandler;
            yield return PrimaryLinkHandler;
            yield return TypeStatusHandler;
        }

        /// <summary>
        /// The non-generic enumerator delegates to the generic one, so both give the same sequence.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
