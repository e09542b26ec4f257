using System;

namespace DorvaLin.Core.Framework.Common.Pluggable.Registry
{
    /// <summary>
    /// Lazily creates and initializes its data once, on the first read of Data.
    /// </summary>
    public abstract class RegistryBase<TRegistryData>
        where TRegistryData : class
    {
        private readonly object _dataLock = new object();
        private volatile TRegistryData _data;

        protected abstract void InitializeData();

        // Make available for inherited classes - a bit artificial
        protected internal TRegistryData Data
        {
            get
            {
                // Volatile instance field read/write + lock statement to avoid locking when accessing initialized instance
                if (_data != null)
                {
                    return _data;
                }

                lock (_dataLock)
                {
                    if (_data != null)
                    {
                        return _data;
                    }
                    // _data is published before InitializeData finishes, so another thread can see
                    // a partially filled instance without locking.
                    _data = CreateData();
                    InitializeData();
                }

                return _data;
            }
            // Assigning null makes the next read create and initialize fresh data.
            set { _data = value; }
        }

        protected virtual TRegistryData CreateData()
        {
            // Requires TRegistryData to have a public parameterless constructor, or this throws at
            // first access.
            return Activator.CreateInstance<TRegistryData>();
        }
    }
}
