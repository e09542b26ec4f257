using System.Runtime.CompilerServices;

namespace ImTools
{
    /// <summary>Update values optionally using current value as provided by initial value and source value.</summary>
    public delegate V Update<V>(V oldValue, V newValue);

    /// <summary>Update value using its key, the old and the new value.</summary>
    public delegate V Update<K, V>(K key, V oldValue, V newValue);
}
