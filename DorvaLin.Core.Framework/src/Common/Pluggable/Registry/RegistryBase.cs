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
        private TRegistryData _initializingData;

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
                    if (_data != null || _initializingData != null)
                    {
                        return _data ?? _initializingData;
                    }
                    // Only the initializing thread (inside the lock) sees the data before InitializeData finishes.
                    try
                    {
                        _initializingData = CreateData();
                        InitializeData();
                        _data = _initializingData;
                    }
                    finally
                    {
                        _initializingData = null;
                    }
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
