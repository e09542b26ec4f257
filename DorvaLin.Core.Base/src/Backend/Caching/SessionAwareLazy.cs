/*
 * Synchronous counterpart of the async holder. It registers with the cache manager in the
 * constructor, and Clear swaps in a fresh Lazy. The next Value read then calls the stored factory
 * again, and the default Lazy mode lets one thread run it.
 */
using System;
using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareLazy<TValueType> : ICache
	{
		private readonly Func<TValueType> _valueFactory;
		private Lazy<TValueType> _lazy;
		public bool IsValueCreated => _lazy.IsValueCreated;

		public TValueType Value => _lazy.Value;
		public SessionAwareLazy(ISessionAwareCacheManager cacheManager, Func<TValueType> valueFactory)
		{
			_valueFactory = valueFactory;

			InitializeLazy();
			cacheManager.Register(this);
		}

		public void Clear()
		{
			InitializeLazy();
		}

		private void InitializeLazy()
		{
			_lazy = new Lazy<TValueType>(_valueFactory);
		}
	}
}
