using System;
using System.Reflection;

namespace DorvaLin.Core.CrossApplication
{
    /// <summary>
    /// The platform layer of the older app shell: its assemblies, the platform types CrossApp
    /// registers for storage, logging and HTTP, and its own registrations.
    /// </summary>
    public interface IPlatformApp
    {
        Assembly CoreAssembly { get; }

        Assembly ProductAssembly { get; }

        Type StorageProviderType { get; }

        Type PlatformLogManagerType { get; }

        Type HttpExecutorFactoryType { get; }

        void RegisterComponents();
    }
}
