/*
 * Base for change event args; handlers can register async deferrals keyed to this instance.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data
{
    public abstract class CoreDataChangedEventArgs : EventArgs
    {
        public ICoreDataObject CoreDataObject { get; }

        internal CoreDataChangedEventArgs(ICoreDataObject coreDataObject)
        {
            CoreDataObject = coreDataObject;
        }

        /// <summary>
        /// Forwards to the data object with this instance as the key.
        /// </summary>
        public void ExecuteDeferral(Func<Task> deferral)
        {
            CoreDataObject.ExecuteDeferral(this, deferral);
        }
    }
}
