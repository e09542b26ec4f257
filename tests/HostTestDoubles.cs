using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Threading;
using VelreRa.Storage;

namespace DorvaLin.Tests
{
    // The app's folders under a temporary root, for the tests that store files.
    internal class TempStorageProvider : StorageProviderBase
    {
        private readonly string _root;

        public TempStorageProvider(string root)
        {
            _root = root;
        }

        public override char DirectorySeparator => Path.DirectorySeparatorChar;
        protected override string DataFolderPath => Path.Combine(_root, "data");
        protected override string PublicFolderPath => Path.Combine(_root, "public");
        protected override string SharedFolderPath => Path.Combine(_root, "shared");
        protected override string CacheFolderPath => Path.Combine(_root, "cache");
        protected override string TempFolderPath => Path.Combine(_root, "temp");
        protected override IEnumerable<ICrossPlatformFolder> GetInternalFolders() => new[] { DataFolder, CacheFolder, TempFolder };
    }

    // Runs what is sent to the main thread at once, on the caller's thread.
    internal sealed class ImmediateDispatcher : IMainThreadDispatcher
    {
        public void Invoke(Action action) => action();

        public Task<T> InvokeAsync<T>(Func<T> func) => Task.FromResult(func());

        public void Post(Action action) => action();
    }
}
