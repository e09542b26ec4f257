using System;
using System.Reflection;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.CrossApplication;
using OlderCrossApp = DorvaLin.Core.CrossApplication.CrossApp;
using DorvaLin.Core.CrossApplication.PIA;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Server;
using LorleRix.Backend.Interface.Server.Provider;
using LorleRix.DomainEntity;
using VelreRa.Logging;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The older app shell (013 CrossApp) with the PIA product (014), as the older start joins them:
    /// the shell's shared registrations, then the platform's, then the product's.
    /// </summary>
    [Collection("IOC")]
    public class CrossAppOlderShellTests
    {
        [Fact]
        public void OlderShellRegistersThePiaProductOverItsSharedServices()
        {
            var theme = Theme.CurrentTheme;
            try
            {
                var platform = new TestPlatformApp();
                var crossApp = new OlderCrossApp(platform, new PIAApp());

                crossApp.RegisterComponents();

                // The shell's own assembly and the product's (the server app's) are handed on.
                var assemblies = IOC.Resolve<IAssemblyRepository>();
                Assert.Same(typeof(OlderCrossApp).Assembly, assemblies.CrossCoreAssembly);
                Assert.Same(typeof(PIAApp).Assembly, assemblies.CrossProductAssembly);
                Assert.Same(typeof(TestPlatformApp).Assembly, assemblies.PlatformCoreAssembly);
                Assert.Equal(new[] { "en", "de", "hu" }, IOC.Resolve<IAppLanguageRepository>().Languages);
                Assert.Same(crossApp.Session, IOC.Resolve<ISession>());
                Assert.True(platform.Registered);
                // The product's part ran: its static names and its server type.
                Assert.Equal("PIATheme", Theme.CurrentTheme.GetType().Name);
                Assert.Equal(ServerType.Open, IOC.Resolve<IServerTypeProvider>().ServerType);
            }
            finally
            {
                Theme.CurrentTheme = theme;
                // Back to the names the other tests use (PIA set the Open ones).
                var gwNames = new GwProductSpecificNamesRepository();
                ObjectTypeNames.ProductSpecificNamesRepository = gwNames;
                FieldNames.ProductSpecificNamesRepository = gwNames;
            }
        }

        /// <summary>
        /// The platform's part: a temporary storage, no logging, the managed HTTP executor.
        /// </summary>
        private sealed class TestPlatformApp : IPlatformApp
        {
            public bool Registered { get; private set; }

            public Assembly CoreAssembly => typeof(TestPlatformApp).Assembly;

            public Assembly ProductAssembly => typeof(TestPlatformApp).Assembly;

            public Type StorageProviderType => typeof(TempStorageProvider);

            public Type PlatformLogManagerType => typeof(NullPlatformLogManager);

            public Type HttpExecutorFactoryType => typeof(LorleRix.Backend.Interface.Http.ModernHttpExecutorFactory);

            public void RegisterComponents()
            {
                Registered = true;
            }
        }
    }
}
