/*
 * Runs a delegate inside a ReaderWriterLockSlim read or write lock, and the finally block releases
 * the lock even when the delegate throws.
 */
using System;
using System.Threading;

namespace VelreRa.Extensions {
	public static class LockExtensions {
		public static void ExecuteRead(this ReaderWriterLockSlim readerWriterLock, Action action) {
			readerWriterLock.EnterReadLock();
			try {
				// A null action is allowed here and only takes and releases the lock.
				action?.Invoke();
			} finally {
				readerWriterLock.ExitReadLock();
			}
		}

		/// <summary>
		/// The delegate's result is computed while the read lock is held and returned after the
		/// lock is released.
		/// </summary>
		public static T EvaluateRead<T>(this ReaderWriterLockSlim readerWriterLock, Func<T> action) {
			readerWriterLock.EnterReadLock();
			try {
				return action.Invoke();
			} finally {
				readerWriterLock.ExitReadLock();
			}
		}

		public static void ExecuteWrite(this ReaderWriterLockSlim readerWriterLock, Action action) {
			readerWriterLock.EnterWriteLock();
			try {
				action?.Invoke();
			} finally {
				readerWriterLock.ExitWriteLock();
			}
		}

		public static T EvaluateWrite<T>(this ReaderWriterLockSlim readerWriterLock, Func<T> action) {
			readerWriterLock.EnterWriteLock();
			try {
				return action.Invoke();
			} finally {
				readerWriterLock.ExitWriteLock();
			}
		}
	}
}
