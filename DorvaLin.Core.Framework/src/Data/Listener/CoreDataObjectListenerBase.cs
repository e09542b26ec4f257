/*
 * A base class whose hooks do nothing by default, so a listener overrides only the hooks it needs.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Listener
{
    public abstract class CoreDataObjectListenerBase : ICoreDataObjectListener
    {
        /// <summary>
        /// A wildcard name that ListenerDescriptor.AppliesToObject treats as matching every object
        /// type.
        /// </summary>
        internal const string AllObjectTypeNames = "*";

        public virtual void OnCreate(ICoreDataObject coreDataObject)
        {
        }

        public virtual void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
        }

        public virtual void OnParentSet(IDependentCoreDataObject dependentCoreDataObject)
        {
        }

        /// <summary>
        /// Returning true by default means a listener adds no restriction on writability.
        /// </summary>
        public virtual bool OnWritableQueried(ICoreDataObject coreDataObject)
        {
            return true;
        }

        public virtual Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            // Returns an already completed task, so the default hook does no asynchronous work.
            return Task.FromResult(true);
        }
    }
}
