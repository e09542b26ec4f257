/*
 * Holds one value and tracks whether it was explicitly stored, even when that value is the
 * default.
 */
namespace VelreRa.Caching
{
	public class SingleValueCache<TValueType> : CacheBase
	{
		TValueType _value;
		public TValueType Value
		{
			get { return _value; }
			set
			{
				_value = value;
				IsSet = true;
			}
		}

		public bool IsSet { get; private set; }

		public SingleValueCache(ICacheManager cacheManager) : base(cacheManager)
		{
		}

		public override void Clear()
		{
			// Assigning through the setter flags IsSet as true, so the flag must be reset after
			// it.
			Value = default(TValueType);
			IsSet = false;
		}
	}
}
