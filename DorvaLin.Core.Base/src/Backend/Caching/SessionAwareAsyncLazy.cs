/*
 * Holds an asynchronously created value and registers itself with the given cache manager in the
 * constructor. Clear replaces the AsyncLazy with a new one built from the same factory, so a value
 * already created is dropped. Tasks already handed out by GetValueAsync are not affected.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Caching;
using VelreRa.Util;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareAsyncLazy<TValue> : ICache
	{
		private readonly Func<Task<TValue>> _valueFactory;
		private AsyncLazy<TValue> _lazy;
		public bool IsValueCreated => _lazy.IsValueCreated;

		public SessionAwareAsyncLazy(ISessionAwareCacheManager cacheManager, Func<Task<TValue>> valueFactory)
		{
			_valueFactory = valueFactory;

			InitializeLazy();
			cacheManager.Register(this);
		}

		public Task<TValue> GetValueAsync()
		{
			return _lazy.Value;
		}

		public void Clear()
		{
			InitializeLazy();
		}

		private void InitializeLazy()
		{
			_lazy = new AsyncLazy<TValue>(_valueFactory);
		}
	}
}
